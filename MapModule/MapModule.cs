using System;
using System.Drawing;
using System.IO;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.events;
using de.lorvetor.belvatra.helper;

namespace de.lorvetor.belvatra.modules.map
{
	/// <summary>
	/// The MapModule to work with maps
	/// </summary>
	public class MapModule : IModule, ILifeCycle
	{
		// mediator instance
		private IMediator m_mediator;
		// the view
		private MapModuleView m_view;
		// the name of the module
		private string m_moduleName;
		// the name of the dll
		private string m_dllName;
		// the id of the module
		private int m_moduleId;
		// state of the module
		private LifeCycleState m_state;
		// configuration access
		private IConfiguration m_configuration;
		// the log file
		private Log log;
		// number of position events
		private long m_nr_of_events;

		// the center position of the map in GK Coordinates (in cm)
		private Position3D m_mapCenterPosition;
		// the user position in GK Coordinates (in cm)
		private Position3D m_userPosition;

		// the rectangle of the screen
		private Rectangle m_screenRect;
		// the rectangle of the screen in GK-Coordinates (in cm)
		private Rectangle m_screenRectGK;

		// current cm per pixel
		private double m_CMPP;

		// the image factory
		IImageFactory m_imageFactory;
		// the current map
		private Map m_currentMap;
		// the available scales as texts
		private string[] m_scales;
		// the current scale index
		private int m_currentScale;

		// should we follow the user position in the center of the map?
		private bool m_followUserInCenter;

		// has the view been shown?
		private bool m_viewShowed;

		// state of the track
		private bool m_trackingWay;

		// the tracking object
		private Track m_track;
		// the route object
		private Track m_route;

		// the statis object manager
		private StaticObjectManager m_staticObjectManager;

		// the maximum time (sec) between GPS signals
		private int m_max_time_s;
		// the maximum distance between two GPS signals
		private double m_max_diff_m;
		// the last GPS signal
		private long m_lastPos_tick;

		// for the context module
		private string m_contextModuleName;

		/// <summary>
		/// default constructor
		/// </summary>
		public MapModule()
		{
			// init variables
			this.log = null;
			m_nr_of_events = 0;

			m_mediator = null;
			m_view = null;
			m_moduleName = null;
			m_dllName = null;
			m_moduleId = -1;
			m_state = LifeCycleState.Created;
			m_configuration = null;

			m_mapCenterPosition = new Position3D();
			m_userPosition = new Position3D();

			m_screenRect = new Rectangle();
			m_screenRectGK = new Rectangle();

			// -1 marks no scale yet. Init replaces it from the image factory.
			m_CMPP = -1;

			m_currentMap = null;

			m_followUserInCenter = true;

			m_viewShowed = false;

			m_route = null;
			m_track = null;
			m_trackingWay = false;

			m_staticObjectManager = null;

			m_max_time_s = 0;
			m_max_diff_m = 0;

			m_lastPos_tick = 0;

			m_contextModuleName = null;
		}
		#region Implementation of the ILifeCycle interface
		/// <summary>
		/// Initializes the module
		/// </summary>
		/// <param name="mediator">the mediator to work with</param>
		/// <param name="id">the id of the module</param>
		/// <param name="moduleName">the shown name of the module</param>
		/// <param name="dllName">the name of the dll where the module is included in</param>
		/// <param name="configuration">the configuration class</param>
		public void Init(IMediator mediator, int id, string moduleName, string dllName, IConfiguration configuration)
		{
			// shorter access to configuration
			m_configuration = configuration;
			m_contextModuleName = m_configuration.GetValueAsString("modules", "context");

			// generate log file
			this.log = new Log(Path.Combine(m_configuration.GetValueAsString("log", "logPath"), "mapmodule.txt"));
			// create objects and initalize attributes
			m_screenRect.X = 0;
			m_screenRect.Y = 0;

			// create tracking and route objects
			m_route = new Track();
			m_route.SetMaxWaypoints(m_configuration.GetValueAsInt32("route", "max_waypoints"));
			m_route.SetMinDifferenceRadius(m_configuration.GetValueAsDouble("route", "min_difference_radius"));

			m_track = new Track();
			m_track.SetMaxWaypoints(m_configuration.GetValueAsInt32("tracking", "max_waypoints"));
			m_track.SetMinDifferenceRadius(m_configuration.GetValueAsDouble("tracking", "min_difference_radius"));

			// check if tracking should be enabled
			if(m_configuration.GetValueAsString("tracking", "active") == "1")
				m_trackingWay = true;
			else
				m_trackingWay = false;

			// init position correction values
			m_max_diff_m = m_configuration.GetValueAsDouble("correction", "max_diff");
			m_max_time_s = m_configuration.GetValueAsInt32("correction", "max_time");
			m_lastPos_tick = 0;

			// now actually init attributes
			m_mediator = mediator;
			m_moduleId = id;
			m_moduleName = moduleName;
			m_dllName = dllName;

			// create image factory
			m_scales = m_configuration.GetValuesAsString("maps", "scale");
			m_currentScale = m_configuration.GetValueAsInt32("maps", "defaultScale");
			m_imageFactory = new LocalImageFactory(m_configuration);
			// defaultScale indexes m_scales and must lie within it. The order of m_scales defines
			// zooming: a higher index is ZoomIn, a lower one ZoomOut.
			m_imageFactory.SetScale(m_scales[m_currentScale]);
			m_CMPP = m_imageFactory.GetCMPP();

			// generate view
			m_state = LifeCycleState.Initiated;
			// m_currentMap must exist before MatchNewParameters below, which reads its rect.
			// m_staticObjectManager is created only after that call, which is why
			// MatchNewParameters checks it for null.
			m_currentMap = new Map();
			m_view = new MapModuleView(this, m_configuration);
			m_view.SetLanguage(m_configuration.GetValueAsString("general", "language"));

			// match initial position to screen
			this.MatchNewParameters();

			// All configuration values this module reads are read before this call.
			m_configuration.ClearDocument();

			// create static object manager
			m_staticObjectManager = new StaticObjectManager();
		}

		/// <summary>
		/// Starts the module and all included functionality
		/// </summary>
		public void Start()
		{
			// The state check keeps a repeated Start from registering the listeners again.
			if(m_state != LifeCycleState.Started)
			{
				// add some event listener
				m_mediator.AddEventListener(typeof(PositionEvent), new ModuleEventHandler(this.HandlePositionEvent), m_moduleId);
				m_mediator.AddEventListener(typeof(AddPoiEvent), new ModuleEventHandler(this.HandleAddPoiEvent), m_moduleId);
				m_mediator.AddEventListener(typeof(AddPoisEvent), new ModuleEventHandler(this.HandleAddPoisEvent), m_moduleId);
				m_mediator.AddEventListener(typeof(InvalidatePoiEvent), new ModuleEventHandler(this.HandleInvalidatePoiEvent), m_moduleId);
				m_mediator.AddEventListener(typeof(RouteLoadedEvent), new ModuleEventHandler(this.HandleRouteLoadedEvent), m_moduleId);
				m_mediator.AddEventListener(typeof(SendTrackEvent), new ModuleEventHandler(this.HandleSendTrackEvent), m_moduleId);

				m_state = LifeCycleState.Started;
			}
		}

		/// <summary>
		/// Pauses the module
		/// </summary>
		public void Pause()
		{
			// Only the position listener is removed. POI, route and track events are still handled
			// while paused.
			if(m_state != LifeCycleState.Paused)
			{
				// remove some event listener
				m_mediator.RemoveEventListener(typeof(PositionEvent), m_moduleId);
				
				m_state = LifeCycleState.Paused;
			}
		}

		/// <summary>
		/// Stops the module and all included functionality, frees resources
		/// </summary>
		public void Stop()
		{
			if(m_state != LifeCycleState.Stopped)
			{
				m_mediator.RemoveAllEventListeners(m_moduleId);
				
				m_state = LifeCycleState.Stopped;
			}
		}

		/// <summary>
		/// gets the current state
		/// </summary>
		/// <returns>the state of the module</returns>
		public LifeCycleState GetState()
		{
			return m_state;
		}
		#endregion

		#region Implementation of the IModule interface
		/// <summary>
		/// Shows the view of this module
		/// </summary>
		public void ShowView()
		{
			if(m_view != null)
			{
				m_view.Show();
				m_viewShowed = true;

				if(m_viewShowed)
				{
					MapModuleUpdateStaticContent ums = new MapModuleUpdateStaticContent(m_view.UpdateStaticContent);
					m_view.Invoke(ums);
				}
			}
		}

		/// <summary>
		/// Gets the id of the module
		/// </summary>
		/// <returns>the id of the module</returns>
		public int GetId()
		{
			return m_moduleId;
		}

		/// <summary>
		/// Gets the module name that must be displayed in the options dialog
		/// </summary>
		/// <returns>the name</returns>
		public string GetName()
		{
			return m_moduleName;
		}

		/// <summary>
		/// Gets the name of the DLL the module is included in
		/// </summary>
		/// <returns>the dll file name (without path)</returns>
		public string GetDllName()
		{
			return m_dllName;
		}
		#endregion

		#region public methodes to work with objects
		public void SendSelectedPoiEvent(MapPoi poi)
		{
			m_mediator.SendEvent(this, new SelectedPoiEvent(poi));
		}
		#endregion

		#region handling methodes for different events
		/// <summary>
		/// Listener for a RouteLoadedEvent
		/// </summary>
		/// <param name="sender">the sender object</param>
		/// <param name="eventObject">the event object</param>
		public void HandleRouteLoadedEvent(object sender, IEventObject eventObject)
		{
			// invoke MapRectChangedEvent
			MapRectChangedEvent mrce = new MapRectChangedEvent(m_currentMap.GetRect());
			m_mediator.SendEvent(this, mrce);
			// after this, the current map has changed, so we ask for the track on the new map
			AskForTrackEvent aee = new AskForTrackEvent();
			m_mediator.SendEvent(this, aee);
		}

		/// <summary>
		/// Listener for a InvalidatePoiEvent
		/// </summary>
		/// <param name="sender">the sender object</param>
		/// <param name="eventObject">the event object</param>
		public void HandleInvalidatePoiEvent(object sender, IEventObject eventObject)
		{
			// invoke MapRectChangedEvent
			MapRectChangedEvent mrce = new MapRectChangedEvent(m_currentMap.GetRect());
			m_mediator.SendEvent(this, mrce);
		}

		/// <summary>
		/// Listener for a SendTrackEvent
		/// </summary>
		/// <param name="sender">the sender object</param>
		/// <param name="eventObject">the event object</param>
		public void HandleSendTrackEvent(object sender, IEventObject eventObject)
		{
			// remove old track
			m_route.Clear();

			// copy track
			SendTrackEvent ste = (SendTrackEvent)eventObject;
			// With a null track the route stays empty after the Clear above.
			if(ste.track != null)
			{
				Position3D[] positions = (Position3D[])ste.track.ToArray(typeof(Position3D));
				for(int i = 0; i < positions.Length; i++)
				{
					// add waypoint
					m_route.AddWaypoint(new Waypoint(new Point(Convert.ToInt32(positions[i].GetX()), Convert.ToInt32(positions[i].GetY()))));
				}
				// match track to current map
				if(m_route.GetWaypoints().Length > 0)
				{
					int x, y;
					Waypoint[] points = m_route.GetWaypoints();
					for(int i = 0; i < points.Length; i++)
					{
						// Same conversion as for map objects. For example, map X 100000, Bottom
						// 500000, CMPP 250 and waypoint (110000, 490000) give pixel (40, 40).
						x = Convert.ToInt32((points[i].GetPoint().X - m_currentMap.GetRect().X) / m_CMPP);
						y = Convert.ToInt32((m_currentMap.GetRect().Bottom - (points[i].GetPoint().Y)) / m_CMPP);
						points[i].SetPixelPoint(new Point(x, y));
					}
				}

				// match other parameters
				this.MatchNewParameters();
			}

			if(m_viewShowed)
			{
				MapModuleUpdateStaticContent umc = new MapModuleUpdateStaticContent(m_view.UpdateStaticContent);
				m_view.Invoke(umc);

				MapModuleUpdateView umv = new MapModuleUpdateView(m_view.UpdateView);
				m_view.Invoke(umv);
			}
		}

		/// <summary>
		/// Listener for a AddPoiEvent
		/// </summary>
		/// <param name="sender">the sender object</param>
		/// <param name="eventObject">the event object</param>
		public void HandleAddPoiEvent(object sender, IEventObject eventObject)
		{
			// get event and poi object
			AddPoiEvent ape = (AddPoiEvent)eventObject;
			MapPoi poi = ape.GetPoi();

			// match poi position
			Position3D pos = poi.GetPosition();
			// POI positions are used without the factor 100, unlike positions from PositionEvent.
			// The Y axis is flipped against the map Bottom as for map objects.
			int x = Convert.ToInt32((pos.GetX() - m_currentMap.GetRect().X) / m_CMPP);
			int y = Convert.ToInt32((m_currentMap.GetRect().Bottom - pos.GetY()) / m_CMPP);
			poi.SetPixelPoint(new Point(x, y));

			// add poi to view
			m_staticObjectManager.AddPoi(poi);
			if(m_viewShowed)
			{
				MapModuleAddStaticPoi amp = new MapModuleAddStaticPoi(m_view.AddStaticPoi);
				m_view.Invoke(amp, new object[]{poi});
			}
		}
		
		/// <summary>
		/// Listener for a AddPoisEvent
		/// </summary>
		/// <param name="sender">the sender object</param>
		/// <param name="eventObject">the event object</param>
		public void HandleAddPoisEvent(object sender, IEventObject eventObject)
		{
			// The event replaces all POIs rather than adding to them.
			m_staticObjectManager.ClearPois();

			// get event and poi object
			AddPoisEvent ape = (AddPoisEvent)eventObject;
			MapPoi[] pois = ape.GetPois();

			// match poi position
			for(int i = 0; i < pois.Length; i++)
			{
				Position3D pos = pois[i].GetPosition();
				int x = Convert.ToInt32((pos.GetX() - m_currentMap.GetRect().X) / m_CMPP);
				int y = Convert.ToInt32((m_currentMap.GetRect().Bottom - pos.GetY()) / m_CMPP);
				pois[i].SetPixelPoint(new Point(x, y));

				// add poi to view
				m_staticObjectManager.AddPoi(pois[i]);
				if(m_viewShowed)
				{
					MapModuleAddStaticPoi amp = new MapModuleAddStaticPoi(m_view.AddStaticPoi);
					m_view.Invoke(amp, new object[]{pois[i]});
				}
			}

			if(m_viewShowed)
			{
				MapModuleUpdateStaticContent umc = new MapModuleUpdateStaticContent(m_view.UpdateStaticContent);
				m_view.Invoke(umc);

				MapModuleUpdateView umv = new MapModuleUpdateView(m_view.UpdateView);
				m_view.Invoke(umv);
			}
		}
		/// <summary>
		/// checks for a jump in the GPS data
		/// </summary>
		/// <param name="gkPos">the new GPS position</param>
		/// <returns>if a jump has been detected</returns>
		private bool PositionJump(Position3D gkPos)
		{
			bool returnValue = false;

			// m_lastPos_tick is set only in SetUserPosition, so it marks the last accepted
			// position. While it is 0, before any accepted position, diffSecs is huge and no jump
			// is reported. A rejected position does not reset the timer, so once m_max_time_s
			// seconds pass without an accepted fix, any distance is accepted again.
			long diffTicks = DateTime.Now.Ticks - m_lastPos_tick;
			long diffSecs = diffTicks/TimeSpan.TicksPerSecond;

			// The incoming position is scaled by 100 to match m_userPosition, which is stored in
			// cm. The limit is scaled the same way: max_diff = 50 gives 5000 cm.
			double exp1 = Math.Pow((gkPos.GetX() * 100) - m_userPosition.GetX(), 2);
			double exp2 = Math.Pow((gkPos.GetY() * 100) - m_userPosition.GetY(), 2);
			double diffMeters = Math.Sqrt(exp1 + exp2);

			// explanation diffMeters is the euclidian distance between two point which have been created by
			// square the differences of the two coordinates x and y

			if(diffSecs < m_max_time_s)
			{
				// only if there was a change in position above the limit, this can be true
				if(diffMeters > (m_max_diff_m * 100))
				{
					// there was a jump
					returnValue = true;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Listener for a PositionEvent
		/// </summary>
		/// <param name="sender">the sender object</param>
		/// <param name="eventObject">the event object</param>
		public void HandlePositionEvent(object sender, IEventObject eventObject)
		{
			m_nr_of_events++;
			// parameter for process
			PositionEvent pe = (PositionEvent)eventObject;
			Position3D pos = new Position3D(pe.GetPosition());
			// Invalid or non-GK positions are dropped silently but still counted in
			// m_nr_of_events.
			if(pos.IsValid() && ((pos.GetCoordinateType()) == CoordinateType.GK))
			{
				// check for position jump
				if(!PositionJump(pos))
				{
					// no jump was found
					// update user position
					SetUserPosition(pos);
					if(m_followUserInCenter)
						SetMapCenterPosition(pos);
					if(m_viewShowed)
					{
						MapModuleShowPosition smp = new MapModuleShowPosition(m_view.ShowPosition);
						m_view.Invoke(smp, new object[]{pe.GetMessage(), pos.GetX(), pos.GetY()});

						MapModuleUpdateView umv = new MapModuleUpdateView(m_view.UpdateView);
						m_view.Invoke(umv);

						MapModuleUpdatePrecision ump = new MapModuleUpdatePrecision(m_view.UpdatePrecision);
						m_view.Invoke(ump, new object[]{pos.GetPrecision()});
					}
				}
			}
		}

		#region MapCenterPosition
		/// <summary>
		/// Sets a new map center position
		/// </summary>
		/// <param name="newCenterPos">the new center position</param>
		private void SetMapCenterPosition(Position3D newCenterPos)
		{
			m_mapCenterPosition.SetX(newCenterPos.GetX()*100);
			m_mapCenterPosition.SetY(newCenterPos.GetY()*100);

			this.MatchNewParameters();
		}

		/// <summary>
		/// Gets the position of the screen center in GK coordinates.
		/// </summary>
		/// <returns>position of map center</returns>
		public Position3D GetMapCenterPosition()
		{
			return this.m_mapCenterPosition;
		}

		/// <summary>
		/// Gets the position of the screen center in pixel coordinates to display.
		/// </summary>
		/// <returns>position of map center (in pixel coordinates)</returns>
		public Point GetMapCenterPositionPixel()
		{
			int posX = Convert.ToInt32((Convert.ToInt32(this.m_mapCenterPosition.GetX()) - this.m_screenRectGK.X) / this.m_CMPP);
			int posY = Convert.ToInt32((Convert.ToInt32(this.m_mapCenterPosition.GetY()) - this.m_screenRectGK.Y) / this.m_CMPP);

			return new Point(posX, posY);
		}
		#endregion

		#region UserPosition
		/// <summary>
		/// Sets a new user position
		/// </summary>
		/// <param name="newUserPos"></param>
		private void SetUserPosition(Position3D newUserPos)
		{
			this.m_userPosition.SetX(newUserPos.GetX()*100);
			this.m_userPosition.SetY(newUserPos.GetY()*100);

			// update position timer
			m_lastPos_tick = DateTime.Now.Ticks;

			// update the track
			if(m_trackingWay)
			{
				this.AddWayPoint(this.m_userPosition);
				log.Out(m_nr_of_events + ". Event - Number of Waypoints: " + m_track.GetWaypoints().Length);
			}
		}

		/// <summary>
		/// Gets the current user position.
		/// </summary>
		/// <returns>user position</returns>
		public Position3D GetUserPosition()
		{
			return this.m_userPosition;
		}

		/// <summary>
		/// Gets the current user position as a point in pixel
		/// </summary>
		/// <returns>user position</returns>
		public Point GetUserPositionPixel()
		{
			// Uses the screen rect, not the map rect, so the result is relative to the visible
			// area. For example, screen X 970000, Bottom 1030000, CMPP 250 and user (1000000,
			// 1000000) give (120, 120).
			int posX = Convert.ToInt32((Convert.ToInt32(this.m_userPosition.GetX()) - this.m_screenRectGK.X) / this.m_CMPP);
			int posY = Convert.ToInt32((this.m_screenRectGK.Bottom - Convert.ToInt32(this.m_userPosition.GetY())) / this.m_CMPP);
			
			return new Point(posX, posY);
		}
		#endregion

		/// <summary>
		/// Moves the position of the map center position by a delta in pixel.
		/// </summary>
		/// <param name="deltaPixelX">the delta in x direction</param>
		/// <param name="deltaPixelY">the delta in y direction</param>
		public void MoveMapCenterPositionPixel(int deltaPixelX, int deltaPixelY)
		{
			// correct direction of y, we're restricted to two axes
			deltaPixelY = deltaPixelY * -1;

			// One pixel moves the center by CMPP cm. With CMPP 250, deltaPixelX = 10 moves it 2500
			// cm.
			this.m_mapCenterPosition.SetX(this.m_mapCenterPosition.GetX() + (deltaPixelX*this.m_CMPP));
			this.m_mapCenterPosition.SetY(this.m_mapCenterPosition.GetY() + (deltaPixelY*this.m_CMPP));

			this.MatchNewParameters();

			if(this.m_viewShowed)
			{
				MapModuleUpdateView umv = new MapModuleUpdateView(this.m_view.UpdateView);
				this.m_view.Invoke(umv);
			}
		}

		/// <summary>
		/// Moves the position of the map center position by a delta in GK coordinates.
		/// </summary>
		/// <param name="deltaX">the delta in x direction</param>
		/// <param name="deltaY">the delta in y direction</param>
		private void MoveMapCenterPosition(int deltaX, int deltaY)
		{
			// The deltas are scaled by 100, the same factor applied to incoming positions, not
			// taken as cm.
			this.m_mapCenterPosition.SetX(this.m_mapCenterPosition.GetX() + (deltaX * 100));
			this.m_mapCenterPosition.SetY(this.m_mapCenterPosition.GetY() + (deltaY * 100));

			this.MatchNewParameters();

			if(this.m_viewShowed)
			{
				MapModuleUpdateView umv = new MapModuleUpdateView(this.m_view.UpdateView);
				this.m_view.Invoke(umv);
			}
		}

		/// <summary>
		/// Sets if the user position is followed by the map.
		/// </summary>
		/// <param name="followUser">follow yes/no</param>
		public void SetFollowUserInCenter(bool followUser)
		{
			this.m_followUserInCenter = followUser;
		}

		/// <summary>
		/// Gets if the user position is followed by the map.
		/// </summary>
		/// <returns>yes/no</returns>
		public bool GetFollowUserInCenter()
		{
			return this.m_followUserInCenter;
		}

		/// <summary>
		/// Add a waypoint to the tracking
		/// </summary>
		/// <param name="pos">the new waypoint</param>
		public void AddWayPoint(Position3D pos)
		{
			Waypoint waypoint = new Waypoint(new Point(Convert.ToInt32(pos.GetX()), Convert.ToInt32(pos.GetY())));
			int x, y;
			MapModuleAddStaticWaypoint amw;
			// An empty track has no last waypoint to compare against, so the first one is always
			// offered.
			if(this.m_track.GetWaypoints().Length > 0)
			{
				// add the waypoint only if it differs from the last one
				if(!waypoint.Equals(this.m_track.GetLastWaypoint()))
				{
					// add pixel point
					x = Convert.ToInt32((waypoint.GetPoint().X - this.m_currentMap.GetRect().X) / this.m_CMPP);
					y = Convert.ToInt32((this.m_currentMap.GetRect().Bottom - (waypoint.GetPoint().Y)) / this.m_CMPP);
					waypoint.SetPixelPoint(new Point(x, y));

					// Track may refuse the waypoint. Only an accepted one is drawn.
					bool result = this.m_track.AddWaypoint(waypoint);
					if(result)
					{
						if(this.m_viewShowed)
						{
							amw = new MapModuleAddStaticWaypoint(this.m_view.AddStaticWaypoint);
							this.m_view.Invoke(amw, new object[]{waypoint});
						}
					}
				}
			}
			else
			{
				// add pixel point
				x = Convert.ToInt32((waypoint.GetPoint().X - this.m_currentMap.GetRect().X) / this.m_CMPP);
				y = Convert.ToInt32((this.m_currentMap.GetRect().Bottom - (waypoint.GetPoint().Y)) / this.m_CMPP);
				waypoint.SetPixelPoint(new Point(x, y));

				bool result = this.m_track.AddWaypoint(waypoint);
				if(result)
				{
					if(this.m_viewShowed)
					{
						amw = new MapModuleAddStaticWaypoint(this.m_view.AddStaticWaypoint);
						this.m_view.Invoke(amw, new object[]{waypoint});
					}
				}
			}
		}
		#endregion

		#region other private methodes
		/// <summary>
		/// Matches the current map to the screen size
		/// </summary>
		private void MatchNewParameters()
		{
			// Recomputes the visible area in GK cm. A new map is queried only when that area no
			// longer lies fully inside the current map's bounds. Any exception ends the method
			// silently, and fields assigned before it keep their new values.
			try
			{
				// get cmpp from image factory
				m_CMPP = m_imageFactory.GetCMPP();

				// create new screen rect in GK format
				m_screenRectGK = new Rectangle();
				// Half the screen in pixels times cm per pixel, taken from the center. For
				// example, center X = 1000000, width 240 and CMPP 250 give X = 1000000 - 120*250 =
				// 970000 and Width = 60000. Width/2 is integer division, so an odd width loses
				// half a pixel.
				m_screenRectGK.X = Convert.ToInt32(this.m_mapCenterPosition.GetX() - (((m_screenRect.Width/2) * m_CMPP)));
				m_screenRectGK.Y = Convert.ToInt32(this.m_mapCenterPosition.GetY() - (((m_screenRect.Height/2)  * m_CMPP)));
				m_screenRectGK.Width = Convert.ToInt32(m_screenRect.Width * m_CMPP);
				m_screenRectGK.Height = Convert.ToInt32(m_screenRect.Height * m_CMPP);
			
				// check if actual map is still very similar to the new parameter
				if(!m_currentMap.GetRect().Contains(m_screenRectGK))
				{
				
					// query the new image
					Map queriedMap = m_imageFactory.Query(m_screenRectGK);
				
					// check if map returned a different map
					if(queriedMap.GetRect() != m_currentMap.GetRect())
					{
						// the map has been changed, so invoke MapRectChangedEvent
						MapRectChangedEvent mrce = new MapRectChangedEvent(queriedMap.GetRect());
						// Listeners are told only when the bounds really differ. A query returning
						// the same bounds still replaces the map below.
						m_mediator.SendEvent(this, mrce);

						// ask for the new route, if there is no one
						if(m_route.GetWaypoints().Length <= 0)
						{
							// AskForTrackEvent to load a new route, the old one was only on the old map
							AskForTrackEvent aee = new AskForTrackEvent();
							// A new route is requested only when none is loaded. An existing route
							// is kept and only re-projected.
							m_mediator.SendEvent(this, aee);
						}
					}

					{
						// match old parameters with new ones
						m_currentMap.Clear();
						// Clear disposes the old map's objects before the reference is replaced.
						m_currentMap = queriedMap;

						// prepare map
						MapObject[] newMapObjects = m_currentMap.GetMapObjects();
						// Track, route and POI pixel points are recomputed only inside this check.
						// A queried map without objects leaves them relative to the previous map.
						if(newMapObjects != null)
						{
							for(int i = 0; i < newMapObjects.Length; i++)
							{
								// get the Map Rectangle
								System.Drawing.Rectangle mapRect = newMapObjects[i].GetRect();

								// set screen Rectangle
								System.Drawing.Rectangle screenRectPixels = new System.Drawing.Rectangle();
								screenRectPixels.Width = newMapObjects[i].GetBitmap().Width;
								screenRectPixels.Height = newMapObjects[i].GetBitmap().Height;
								// Pixel offsets are measured from the map's left edge and its
								// Bottom, because GK values grow upward while pixel rows grow
								// downward. For example, map X 100000, Bottom 500000, object X
								// 125000, Bottom 450000 and CMPP 250 give pixel X 100, Y 200.
								screenRectPixels.X = Convert.ToInt32((mapRect.X - m_currentMap.GetRect().X) / this.m_CMPP);
								screenRectPixels.Y = Convert.ToInt32((m_currentMap.GetRect().Bottom - mapRect.Bottom) / this.m_CMPP);

								// add rectangle to map object
								newMapObjects[i].SetPixelRect(screenRectPixels);
							}

							// match old parameters with new ones
							if(m_trackingWay)
							{
								// Track pixel points are updated only while tracking is on.
								// Waypoints collected earlier keep their old pixel points when
								// tracking is off.
								Waypoint[] points = m_track.GetWaypoints();
								for(int i = 0; i < points.Length; i++)
								{
									int x = Convert.ToInt32((points[i].GetPoint().X - m_currentMap.GetRect().X) / m_CMPP);
									int y = Convert.ToInt32((m_currentMap.GetRect().Bottom - points[i].GetPoint().Y) / m_CMPP);
									points[i].SetPixelPoint(new Point(x, y));
								}
							}

							// match old parameters with new ones
							if(m_route.GetWaypoints().Length > 0)
							{
								Waypoint[] points = m_route.GetWaypoints();
								for(int i = 0; i < points.Length; i++)
								{
									int x = Convert.ToInt32((points[i].GetPoint().X - m_currentMap.GetRect().X) / m_CMPP);
									int y = Convert.ToInt32((m_currentMap.GetRect().Bottom - points[i].GetPoint().Y) / m_CMPP);
									points[i].SetPixelPoint(new Point(x, y));
								}
							}

							// match static objects
							if(m_staticObjectManager != null)
							{
								MapPoi[] pois = m_staticObjectManager.GetPois();
								for(int i = 0; i < pois.Length; i++)
								{
									int x = Convert.ToInt32((pois[i].GetPosition().GetX() - m_currentMap.GetRect().X) / m_CMPP);
									int y = Convert.ToInt32((m_currentMap.GetRect().Bottom - pois[i].GetPosition().GetY()) / m_CMPP);
									pois[i].SetPixelPoint(new Point(x, y));
								}
							}
						}
					}

					if(m_viewShowed)
					{
						MapModuleUpdateStaticContent amsc = new MapModuleUpdateStaticContent(m_view.UpdateStaticContent);
						m_view.Invoke(amsc);
					}
				}
			} catch{}
		}

		/// <summary>
		/// Gets the map
		/// </summary>
		/// <returns>the current map</returns>
		public Map GetCurrentMap()
		{
			return m_currentMap;
		}

		/// <summary>
		/// Gets the current route
		/// </summary>
		/// <returns>the object which contains the route</returns>
		public Track GetCurrentRoute()
		{
			return this.m_route;
		}

		/// <summary>
		/// Gets the current track
		/// </summary>
		/// <returns>the object which contains the track</returns>
		public Track GetCurrentTrack()
		{
			return this.m_track;
		}

		/// <summary>
		/// Gets the object manager of static objects
		/// </summary>
		/// <returns>the static object manager</returns>
		public StaticObjectManager GetStaticObjectManager()
		{
			return m_staticObjectManager;
		}

		/// <summary>
		/// Gets the current size of the visible screen
		/// </summary>
		/// <returns>the rect of the screen</returns>
		public Rectangle GetScreenRect()
		{
			return this.m_screenRect;
		}

		/// <summary>
		/// Gets the rect of the screen in GK Coordinates
		/// </summary>
		/// <returns>the rect of the screen</returns>
		public Rectangle GetScreenRectGK()
		{
			return this.m_screenRectGK;
		}

		/// <summary>
		/// Zooms in
		/// </summary>
		public void ZoomIn()
		{
			if(m_currentScale < m_scales.Length-1)
			{
				m_currentScale++;
				m_imageFactory.SetScale(m_scales[m_currentScale]);
				// Replacing the map with an empty one makes the Contains check in
				// MatchNewParameters fail, so a map at the new scale is always queried.
				m_currentMap.Clear();
				m_currentMap = new Map();
				MatchNewParameters();

				if(m_viewShowed)
				{
					MapModuleUpdateView umv = new MapModuleUpdateView(m_view.UpdateView);
					m_view.Invoke(umv);
				}
			}
		}

		/// <summary>
		/// Zooms out
		/// </summary>
		public void ZoomOut()
		{
			if(m_currentScale > 0)
			{
				m_currentScale--;
				m_imageFactory.SetScale(m_scales[m_currentScale]);
				m_currentMap.Clear();
				m_currentMap = new Map();
				MatchNewParameters();

				if(m_viewShowed)
				{
					MapModuleUpdateView umv = new MapModuleUpdateView(m_view.UpdateView);
					m_view.Invoke(umv);
				}
			}
		}

		/// <summary>
		/// Gets the current cm per pixel
		/// </summary>
		/// <returns>the cmpp</returns>
		public double GetCMPP()
		{
			return m_CMPP;
		}

		/// <summary>
		/// (De)activates the tracking mode
		/// </summary>
		/// <param name="trackOn">value indicates if activate or disable</param>
		public void SetTracking(bool trackOn)
		{
			this.m_trackingWay = trackOn;
		}

		/// <summary>
		/// Returns current tracking status
		/// </summary>
		/// <returns>true if active, false if disabled</returns>
		public bool TrackingActive()
		{
			return m_trackingWay;
		}

		/// <summary>
		/// Sets the screen size
		/// </summary>
		/// <param name="newSize">the new screen size</param>
		public void SetScreenRectSize(Size newSize)
		{
			// Only the size is kept. X and Y of m_screenRect stay 0.
			this.m_screenRect.Width = newSize.Width;
			this.m_screenRect.Height = newSize.Height;

			this.MatchNewParameters();
		}

		/// <summary>
		/// sends the event to show the context module
		/// </summary>
		public void SendShowContextModuleEvent()
		{
			// Without a configured context module no event is sent.
			if(m_contextModuleName != null)
			{
				m_mediator.SendEvent(this, new ShowModuleEvent(m_contextModuleName));
			}
		}
		#endregion
	}
}
