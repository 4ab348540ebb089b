/*
 * Event with no payload beyond a message. The message is initialised to an empty string, so
 * GetMessage returns null only if SetMessage was given null.
 */
using System;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for AskForTrackEvent.
	/// </summary>
	public class AskForTrackEvent : IEventObject
	{
		private String m_message = "";

		public AskForTrackEvent()
		{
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
