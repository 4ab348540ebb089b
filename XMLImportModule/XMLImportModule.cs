using System;
using System.Collections;
using System.Drawing;
using de.lorvetor.belvatra.events;
using de.lorvetor.belvatra.helper;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.XMLImportBelmevia;
using de.lorvetor.belvatra.XMLImportBelmevia.Route;

namespace de.lorvetor.belvatra.modules.XMLImport
{
	/// <summary>
	/// The module that loads a route with the XMLImporter and answers the events of the map
	/// and the multimedia module. It has no view.
	/// </summary>
	public class XMLImportModule : IModule, ILifeCycle
	{
		private IMediator m_mediator = null;
		private String m_moduleName = null;
		private String m_dllName = null;
		private int m_moduleId = -1;
		private LifeCycleState m_state = LifeCycleState.Created;
		private IConfiguration m_configuration = null;
		private XMLImporter m_importer = null;
		private route m_route = null;
		private MapIcon m_poiIcon = null;

		public XMLImportModule()
		{
		}

		#region IModule Member

		public void Init(IMediator mediator, int id, String moduleName, String dllName, IConfiguration configuration)
		{
			m_mediator = mediator;
			m_moduleId = id;
			m_moduleName = moduleName;
			m_dllName = dllName;
			m_configuration = configuration;

			m_importer = new XMLImporter(m_configuration.GetValueAsString("route", "path"));
			m_poiIcon = new MapIcon(new Bitmap(m_configuration.GetValueAsString("icons", "poi")));
			m_configuration.ClearDocument();
			m_state = LifeCycleState.Initiated;
		}

		/// <summary>
		/// Loads the configured route, then listens for the events of the other modules
		/// </summary>
		public void Start()
		{
			// Starting again after Pause or Stop reloads the route. The listeners are not
			// duplicated, since AddEventListener keeps one handler per module and type.
			if (m_state != LifeCycleState.Started)
			{
				LoadRoute();
				m_mediator.AddEventListener(typeof(LoadRouteEvent), new ModuleEventHandler(this.HandleLoadRouteEvent), m_moduleId);
				m_mediator.AddEventListener(typeof(MapRectChangedEvent), new ModuleEventHandler(this.HandleMapRectChangedEvent), m_moduleId);
				m_mediator.AddEventListener(typeof(AskForTrackEvent), new ModuleEventHandler(this.HandleAskForTrackEvent), m_moduleId);
				m_mediator.AddEventListener(typeof(SelectedPoiEvent), new ModuleEventHandler(this.HandleSelectedPoiEvent), m_moduleId);
				m_state = LifeCycleState.Started;
				// Modules that are started later have not registered yet and miss these events.
				// The module order in system.xml decides who receives them.
				SendRouteLoaded();
			}
		}

		public void Pause()
		{
			// Pausing only changes the state. The listeners stay, so events are still answered.
			if (m_state != LifeCycleState.Paused)
			{
				m_state = LifeCycleState.Paused;
			}
		}

		public void Stop()
		{
			if (m_state != LifeCycleState.Stopped)
			{
				m_mediator.RemoveAllEventListeners(m_moduleId);
				m_state = LifeCycleState.Stopped;
			}
		}

		public LifeCycleState GetState()
		{
			return m_state;
		}

		public void ShowView()
		{
		}

		public int GetId()
		{
			return m_moduleId;
		}

		public String GetName()
		{
			return m_moduleName;
		}

		public String GetDllName()
		{
			return m_dllName;
		}

		#endregion

		private void LoadRoute()
		{
			m_route = m_importer.loadRoute(m_configuration, false);
			m_configuration.ClearDocument();
		}

		private void SendRouteLoaded()
		{
			// The context may be null if the vocabularies could not be read.
			m_mediator.SendEvent(this, new ContextLoadedEvent(m_route.context));
			m_mediator.SendEvent(this, new RouteLoadedEvent(m_route.title));
		}

		/// <summary>
		/// Loads the route of the event's path instead
		/// </summary>
		public void HandleLoadRouteEvent(Object sender, IEventObject eventObject)
		{
			m_importer.setPathToXMLStorage(((LoadRouteEvent)eventObject).getPath());
			LoadRoute();
			SendRouteLoaded();
		}

		/// <summary>
		/// Sends the pois that lie in the map's rectangle, their ids the indices in the route
		/// </summary>
		public void HandleMapRectChangedEvent(Object sender, IEventObject eventObject)
		{
			Rectangle rect = ((MapRectChangedEvent)eventObject).GetMapRect();
			ArrayList pois = new ArrayList();
			// Each poi's id is its index in poiObjects. Null entries are skipped, so every sent id
			// indexes a loaded POI.
			for (int i = 0; i < m_route.poiObjects.Length; i++)
			{
				Position3D pos = (m_route.poiObjects[i] == null) ? null : m_route.poiObjects[i].posGK;
				// Convert.ToInt32 rounds, and it throws OverflowException above 2147483647 cm
				// (about 21474 km). A northing of 580000025 fits.
				if (pos != null && rect.Contains(Convert.ToInt32(pos.GetX()), Convert.ToInt32(pos.GetY())))
				{
					pois.Add(new MapPoi(i, pos, m_poiIcon));
				}
			}
			m_mediator.SendEvent(this, new AddPoisEvent((MapPoi[])pois.ToArray(typeof(MapPoi))));
		}

		/// <summary>
		/// Sends the track points of the route (GK, cm)
		/// </summary>
		public void HandleAskForTrackEvent(Object sender, IEventObject eventObject)
		{
			// trackPoints is null if the track could not be read.
			m_mediator.SendEvent(this, new SendTrackEvent(m_route.trackPoints));
		}

		/// <summary>
		/// Sends the poi of the selected map poi to be shown
		/// </summary>
		public void HandleSelectedPoiEvent(Object sender, IEventObject eventObject)
		{
			// The id is the index given in HandleMapRectChangedEvent. It only refers to the same
			// POI while no other route has been loaded.
			m_mediator.SendEvent(this, new ShowPoiEvent(m_route.poiObjects[((SelectedPoiEvent)eventObject).GetPoi().GetId()]));
		}
	}
}
