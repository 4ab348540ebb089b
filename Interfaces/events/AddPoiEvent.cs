/*
 * Carries one map POI as the event payload, plus a message that starts empty and can be replaced
 * later through SetMessage.
 */
using System;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for AddPoiEvent.
	/// </summary>
	public class AddPoiEvent : IEventObject
	{
		private MapPoi m_poi;
		private String m_message;

		public AddPoiEvent(MapPoi poi)
		{
			m_poi = poi;
			m_message = "";
		}

		public void SetMessage(String msg) 
		{
			m_message = msg;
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
