/*
 * Carries an alert text that is set once in the constructor; without a setter it cannot change
 * afterwards.
 */
using System;

namespace de.lorvetor.belvatra.events
{
	public class ProximityAlertEvent : IEventObject
	{
		private String eventMessage;

		public ProximityAlertEvent (String message)
		{
			eventMessage = message;
		}

		public String GetMessage ()
		{
			return eventMessage;
		}
	}
}
