/*
 * Reports a new map rectangle with a settable message that starts empty. Rectangle is a value
 * type, so the constructor and GetMapRect copy it, and changing a returned value does not alter
 * the event.
 */
using System;
using de.lorvetor.belvatra.helper;
using System.Drawing;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for MapRectChangedEvent.
	/// </summary>
	public class MapRectChangedEvent : IEventObject
	{
		private Rectangle m_rect;
		private String m_message;

		public MapRectChangedEvent(Rectangle rect)
		{
			m_rect = rect;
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

		public Rectangle GetMapRect() 
		{
			return m_rect;
		}
	}
}
