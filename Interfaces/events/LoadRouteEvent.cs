/*
 * Carries the path of a route to load. The path is fixed at construction and read back through
 * getPath, while the message starts empty and can be replaced.
 */
using System;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for LoadRouteEvent.
	/// </summary>
	public class LoadRouteEvent : IEventObject
	{
		private String m_message;
		private String path;

		public LoadRouteEvent(String pathName)
		{
			m_message = ""; path = pathName;
		}
		
		public String getPath() {
			return path;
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
