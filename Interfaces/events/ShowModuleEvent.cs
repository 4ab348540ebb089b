/*
 * Requests that a module be shown, naming it by the string passed at construction. The name cannot
 * change afterwards, while the message starts empty and can be set.
 */
using System;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for ShowModuleEvent.
	/// </summary>
	public class ShowModuleEvent : IEventObject
	{
		private String m_message;
		private String m_moduleName;

		public ShowModuleEvent(String moduleName)
		{
			m_moduleName = moduleName;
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

		public String GetModuleName() 
		{
			return m_moduleName;
		}

	}
}
