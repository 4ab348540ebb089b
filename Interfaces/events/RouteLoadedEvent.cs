/*
 * Signals a loaded route with only a message. The constructor takes the message directly instead
 * of defaulting it to empty, and SetMessage can replace it.
 */
using System;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for RouteLoadedEvent.
	/// </summary>
	public class RouteLoadedEvent : IEventObject
	{
		private String m_message;

		public RouteLoadedEvent (String message)
		{
			m_message = message;
		}

		public void SetMessage(String msg) 
		{
			m_message = msg;
		}

		public String GetMessage()
		{
			return m_message;
		}
	}
}
