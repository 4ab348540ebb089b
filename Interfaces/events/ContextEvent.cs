/*
 * Wraps a Context as an event payload, with a settable message that defaults to empty. GetContext
 * returns the same reference that was passed to the constructor.
 */
using System;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for ContextEvent.
	/// </summary>
	public class ContextEvent : IEventObject
	{
		private Context m_context;
		private String m_message;

		public ContextEvent(Context context)
		{
			m_context = context;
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

		public Context GetContext() 
		{
			return m_context;
		}
	}
}
