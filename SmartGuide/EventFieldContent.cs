using System;
using System.Collections;

using de.lorvetor.belvatra.interfaces;

namespace de.lorvetor.belvatra.mediator
{
	/// <summary>
	/// Class for storage of one event handler together with the id of the module
	/// it belongs to.
	/// </summary>
	class EventFieldContent
	{
		/// <summary>
		/// Pairs a handler with its module id so a module's handlers can be removed by id.
		/// </summary>
		public EventFieldContent (ModuleEventHandler handler, int id)
		{
			eventHandler = handler;
			moduleId = id;
		}

		public ModuleEventHandler eventHandler;
		public int moduleId;
	}

	/// <summary>
	/// Holds all handlers for one event type. The constructor always adds an entry, so a new field
	/// never starts empty.
	/// </summary>
	class EventField
	{
		/// <summary>
		/// Konstruktor, der ein EventFeld mit einem Event und einem EventHandler erzeugt
		/// </summary>
		/// <param name="type"></param>
		/// <param name="handler"></param>
		public EventField (Type type, ModuleEventHandler handler, int id)
		{
			eventType = type;
			eventContent = new ArrayList ();
			eventContent.Add (new EventFieldContent (handler, id));
		}

		/// <summary>
		/// Entfernen des Eintrags in der eventContent-Liste für die angegebene Module-ID
		/// </summary>
		/// <param name="moduleId"></param>
		public void RemoveHandlerForModule (int moduleId)
		{
			// Only the first entry for the module is removed. A module added twice keeps its other
			// entry. An unknown id changes nothing.
			int deleteIndex = -1;

			for (int i = 0; i < eventContent.Count; ++i)
			{
				if (((EventFieldContent) eventContent[i]).moduleId == moduleId)
				{
					deleteIndex = i;
					break;
				}
			}

			if (deleteIndex > -1)
			{
				eventContent.RemoveAt (deleteIndex);
			}
		}

		public bool ContainsHandlerForModule (int moduleId)
		{
			bool contains = false;
			foreach (EventFieldContent content in eventContent)
			{
				if (content.moduleId == moduleId)
				{
					contains = true;
					break;
				}
			}
			return contains;
		}

		public Type eventType;
		public ArrayList eventContent;
	}
}
