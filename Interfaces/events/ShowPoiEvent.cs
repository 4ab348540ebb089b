/*
 * Carries a poi from the XMLImportBelmevia.Poi namespace, unlike the MapPoi used by AddPoiEvent
 * and SelectedPoiEvent, together with a settable message that starts empty.
 */
using System;
using de.lorvetor.belvatra.XMLImportBelmevia.Poi;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for ShowPoiEvent.
	/// </summary>
	public class ShowPoiEvent : IEventObject
	{
		private String m_message;
		private poi m_poi;

		public ShowPoiEvent(poi p)
		{
			m_poi = p; m_message = "";
		}

		public void SetMessage(String msg) 
		{
			m_message = msg;
		}

		public String GetMessage() 
		{
			return m_message;
		}

		public poi GetPoi()
		{
			return m_poi;
		}
	}
}
