/*
 * Announces a loaded list of routes with a message that starts empty. getShallowRoutes returns the
 * same List reference given to the constructor, so all receivers share it and can modify it.
 */
using System;
using System.Collections.Generic;
using de.lorvetor.belvatra.XMLImportBelmevia.Route;

namespace de.lorvetor.belvatra.events
{
	/// <summary>
	/// Summary description for RouteListLoadedEvent.
	/// </summary>
	public class RouteListLoadedEvent : IEventObject
	{
		private String m_message;
		private List<route> list;

		public RouteListLoadedEvent(List<route> routeList)
		{
			m_message = ""; list = routeList;
		}
		
		public List<route> getShallowRoutes() {
			return list;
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
