/*
 * Carries a track as an untyped ArrayList, with a message that defaults to empty. The track
 * property lets the list be read or replaced after construction.
 */
using System;
using System.Collections;
using de.lorvetor.belvatra.XMLImportBelmevia;

namespace de.lorvetor.belvatra.events {

	/// <summary>
	/// SendTrackEvent
	/// </summary>
	public class SendTrackEvent : IEventObject
	{
		private ArrayList m_track;
		private String m_message = "";

		/// <summary>
		/// The list is kept by reference, so changes the sender makes to it later are visible to
		/// every receiver.
		/// </summary>
		public SendTrackEvent(ArrayList t)
		{
			this.m_track = t;
		}

		/// <summary>
		/// Wieder so ein Accessor
		/// </summary>
		public ArrayList track
		{
			get 
			{
				return m_track;
			}
			set 
			{
				m_track = value;
			}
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
