/*
 * Event with no payload whose message can be given at construction or later through SetMessage.
 */
using System;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for InvalidatePoiEvent.
	/// </summary>
	public class InvalidatePoiEvent : IEventObject
	{
		private String m_message;

		/// <summary>
		/// The parameterless constructor sets the message to empty rather than leaving it null.
		/// </summary>
		public InvalidatePoiEvent()
		{
			m_message = "";
		}

		public InvalidatePoiEvent(String msg)
		{
			// The message is stored as passed, so a null argument makes GetMessage return null.
			m_message = msg;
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
