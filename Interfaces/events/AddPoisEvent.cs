/*
 * Carries an array of map POIs as one event, with a message that starts empty. The array is stored
 * and returned by reference, so sender and receivers share the same array.
 */
using System;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for AddPoisEvent.
	/// </summary>
	public class AddPoisEvent : IEventObject
	{
		private MapPoi[] m_pois;
		private String m_message;

		public AddPoisEvent(MapPoi[] pois)
		{
			m_pois = pois;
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

		public MapPoi[] GetPois() 
		{
			return m_pois;
		}
	}
}
