/*
 * Carries the MapPoi that was selected, with a message that defaults to empty. The POI reference
 * is fixed at construction and GetPoi returns it unchanged.
 */
using System;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for SelectedPoiEvent.
	/// </summary>
	public class SelectedPoiEvent : IEventObject
	{
		private MapPoi m_poi;
		private String m_message;

		public SelectedPoiEvent(MapPoi poi)
		{
			m_poi=poi;
			m_message = "";
		}

		public void SetMessage(String msg) 
		{
			m_message=msg;
		}

		public String GetMessage() 
		{
			return m_message;
		}

		public MapPoi GetPoi() 
		{
			return m_poi;
		}
	}
}
