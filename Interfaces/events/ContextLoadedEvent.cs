/*
 * Signals that a Context has been loaded. It has no SetMessage, and GetMessage always returns an
 * empty string, so the context is the only information it carries.
 */
using System;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for ContextLoadedEvent.
	/// </summary>
	public class ContextLoadedEvent : IEventObject
	{
		private Context m_context;

		public ContextLoadedEvent (Context c)
		{
			m_context = c;
		}

		public String GetMessage()
		{
			return "";
		}

		public Context GetContext() 
		{
			return m_context;
		}
	}
}
