/*
 * Implements IPositionEvent around a single Position3D. GetX and GetY read through the stored
 * position, and GetPosition returns it whole; the message starts empty.
 */
using System;
using de.lorvetor.belvatra.XMLImportBelmevia;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for PositionEvent.
	/// </summary>
	public class PositionEvent : IPositionEvent
	{
		private Position3D m_position;
		private String m_message;

		public PositionEvent (Position3D newPosition) 
		{
			m_position = newPosition;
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

		/// <summary>
		/// This reads through m_position, so a null position given to the constructor fails here
		/// with a NullReferenceException, not at construction.
		/// </summary>
		public double GetX() 
		{
			return m_position.GetX();
		}

		public double GetY() 
		{
			return m_position.GetY();
		}

		public Position3D GetPosition() 
		{
			return m_position;
		}
	}
}
