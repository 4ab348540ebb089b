using System;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for IEventObject.
	/// </summary>
	public interface IEventObject
	{
		/**
		 * Gets the message string of this event
		 */
		String GetMessage();
	}
}
