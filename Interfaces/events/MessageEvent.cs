/*
 * Carries only a message string, which is set once in the constructor because the class has no
 * setter.
 */
using System;

namespace de.lorvetor.belvatra.events
{
	public class MessageEvent : IEventObject
	{
		private String eventMessage;

		public MessageEvent (String message)
		{
			eventMessage = message;
		}

		public String GetMessage ()
		{
			return eventMessage;
		}
	}
}
