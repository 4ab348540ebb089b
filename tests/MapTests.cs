/*
 * Checks the map module: following the user's position, choosing tiles, keeping a track, zooming
 * and panning, placing pois, and drawing a loaded route. Some tests run the whole program; others
 * use StartMap, which builds a module on its own Mediator and sends it one start position.
 * Positions go in as Gauss-Krüger metres, while the map works in centimetres, so 4468512.208 m
 * becomes 446851221 after rounding. Private view fields and handlers are reached through
 * TestHelper reflection, and events the module sends are collected in m_events to check their
 * order.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using de.lorvetor.belvatra.events;
using de.lorvetor.belvatra.helper;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.mediator;
using de.lorvetor.belvatra.modules.map;
using Xunit;

namespace de.lorvetor.belvatra.tests
{
	public class MapTests : IDisposable
	{
		/// <summary>
		/// Filled by CollectEvent with every event the mediator passes on once StartMap has
		/// registered it.
		/// </summary>
		private ArrayList m_events = new ArrayList();
		private Mediator m_mediator;
		private MapModule m_map;

		/// <summary>
		/// Runs after each test and closes the log only of a map made by StartMap.
		/// </summary>
		public void Dispose()
		{
			if (m_map != null)
			{
				TestHelper.CloseLog(m_map);
			}
		}

		private void CollectEvent(object sender, IEventObject eventObject)
		{
			m_events.Add(eventObject);
		}

		[Fact]
		public void MapFollowsTheWalkLoadsItsTilesAndDrawsTheWayWalked()
		{
			IMediator mediator;
			TestHelper.StartProgram(out mediator);
			MapModule map = TestHelper.Module<MapModule>(mediator, "Map");
			// Waits, up to the given limit, until the sample walk has given the track at least
			// three waypoints.
			Assert.True(TestHelper.WaitFor(delegate { return map.GetCurrentTrack().GetWaypoints().Length >= 3; }, 20));
			// Pausing Position stops new positions, so the asserts below read a map that no longer
			// moves.
			mediator.ChangeModuleState("Position", LifeCycleState.Paused, -1);
			// let a position event still on its way end
			TestHelper.WaitFor(delegate { return false; }, 1);
			TestHelper.ExitProgram(mediator);

			// the walk from Marienplatz (4468512 5333352) to the Isartor (4468973 5333102), GK cm
			Position3D user = map.GetUserPosition();
			// The bounds are the walk's end points in centimetres, plus or minus 300 cm.
			Assert.InRange(user.GetX(), 446851200 - 300, 446897300 + 300);
			Assert.InRange(user.GetY(), 533310200 - 300, 533335300 + 300);
			// The map centre equals the user position, which shows that the map follows the user.
			Assert.Equal(user.GetX(), map.GetMapCenterPosition().GetX());
			Assert.Equal(user.GetY(), map.GetMapCenterPosition().GetY());
			Assert.True(map.GetCurrentMap().GetRect().Contains(map.GetScreenRectGK()));
			Assert.NotEmpty(map.GetCurrentMap().GetMapObjects());
			Assert.Equal(100, map.GetCMPP());
			Waypoint[] track = map.GetCurrentTrack().GetWaypoints();
			// The walk runs east, so the last waypoint lies at a greater X than the first.
			Assert.True(track[track.Length - 1].GetPoint().X > track[0].GetPoint().X);
		}

		private LocalImageFactory ImageFactory(string scale)
		{
			LocalImageFactory factory = new LocalImageFactory(TestHelper.ModuleConfiguration(new Mediator(null), "map.xml"));
			factory.SetScale(scale);
			return factory;
		}

		[Fact]
		public void TileNamesGiveRectanglesCentimetresPerPixelAndTheMapRectangle()
		{
			// The scale name gives the centimetres per pixel: 500 gives 50 and 1000 gives 100.
			Assert.Equal(50, ImageFactory("500").GetCMPP());
			LocalImageFactory factory = ImageFactory("1000");
			Assert.Equal(100, factory.GetCMPP());

			// a row and a column of four tiles give the map of all four, whatever order the files come in
			Map row = factory.Query(new Rectangle(446830000, 533305000, 90000, 10000));
			Assert.Equal(4, row.GetMapObjects().Length);
			Assert.Equal(new Rectangle(446825000, 533300000, 100000, 25000), row.GetRect());
			Assert.Contains(new Rectangle(446875000, 533300000, 25000, 25000), Array.ConvertAll(row.GetMapObjects(), delegate(MapObject o) { return o.GetRect(); }));
			Assert.Equal(new Rectangle(446850000, 533275000, 25000, 100000), factory.Query(new Rectangle(446855000, 533280000, 10000, 90000)).GetRect());

			// Where no tile lies, the map holds null, not an empty array.
			Assert.Null(factory.Query(new Rectangle(0, 0, 10, 10)).GetMapObjects());

			// tiles apart and out of order give the map of all of them
			Map map = new Map();
			map.AddMapObject(new MapObject(0, new Bitmap(1, 1), new Rectangle(100, 100, 50, 50)));
			map.AddMapObject(new MapObject(1, new Bitmap(1, 1), new Rectangle(0, 0, 50, 50)));
			map.AddMapObject(new MapObject(2, new Bitmap(1, 1), new Rectangle(200, 250, 50, 50)));
			// The bounding box runs from 0,0 to x 250 (200 + 50) and y 300 (250 + 50).
			Assert.Equal(new Rectangle(0, 0, 250, 300), map.GetRect());
		}

		[Fact]
		public void TreeQueryGivesTheIntersectingEntries()
		{
			Tree tree = new Tree("1000");
			tree.AddEntry(new TreeEntry(0, new Rectangle(0, 0, 100, 100), "a"));
			tree.AddEntry(new TreeEntry(1, new Rectangle(100, 0, 100, 100), "b"));
			tree.AddEntry(new TreeEntry(2, new Rectangle(0, 100, 100, 100), "c"));
			// The query covers x 50 to 150 and y 20 to 50, so it meets a and b but not c, which
			// starts at y 100.
			TreeEntry[] found = tree.Query(new Rectangle(50, 20, 100, 30));
			Assert.Equal(new int[] {0, 1}, Array.ConvertAll(found, delegate(TreeEntry e) { return e.GetId(); }));
			// The tree gives an empty array when nothing intersects.
			Assert.Empty(tree.Query(new Rectangle(300, 300, 10, 10)));
		}

		[Fact]
		public void TrackKeepsItsLimitAndMinimumDistance()
		{
			Track track = new Track();
			track.SetMaxWaypoints(3);
			track.SetMinDifferenceRadius(10);
			Assert.True(track.AddWaypoint(new Waypoint(new Point(0, 0))));
			// (6,8) lies exactly 10 from (0,0) and is refused, so a point must lie farther away
			// than the minimum radius.
			Assert.False(track.AddWaypoint(new Waypoint(new Point(6, 8))));
			for (int i = 1; i <= 4; i++)
			{
				Assert.True(track.AddWaypoint(new Waypoint(new Point(0, 11 * i))));
			}
			// Five points were accepted against a limit of three, so the oldest two, at 0 and 11,
			// were dropped.
			Assert.Equal(new int[] {22, 33, 44}, Array.ConvertAll(track.GetWaypoints(), delegate(Waypoint w) { return w.GetPoint().Y; }));
		}

		/// <summary>
		/// The map module as the mediator inits, starts and shows it, at the walk's start
		/// </summary>
		private MapModule StartMap()
		{
			m_mediator = new Mediator(null);
			MapModule map = new MapModule();
			m_map = map;
			map.Init(m_mediator, 1, "Map", "MapModule", TestHelper.ModuleConfiguration(m_mediator, "map.xml"));
			map.Start();
			map.ShowView();
			// The listener is added after start-up, so the start's own events are not collected.
			m_mediator.AddEventListener(typeof(IEventObject), new ModuleEventHandler(CollectEvent), 99);
			Position3D start = new Position3D(CoordinateType.GK, 4468512.208, 5333352.836, 0);
			m_mediator.SendEvent(this, new PositionEvent(start));
			return map;
		}

		[Fact]
		public void PositionJumpIsIgnored()
		{
			MapModule map = StartMap();
			// A 100 m jump east is refused and the user stays at 446851221 cm.
			m_mediator.SendEvent(this, new PositionEvent(new Position3D(CoordinateType.GK, 4468612.208, 5333352.836, 0)));
			Assert.Equal(446851221, map.GetUserPosition().GetX(), 0);
			// A 10 m step is taken, which gives the track its second waypoint.
			m_mediator.SendEvent(this, new PositionEvent(new Position3D(CoordinateType.GK, 4468522.208, 5333352.836, 0)));
			Assert.Equal(446852221, map.GetUserPosition().GetX(), 0);
			Assert.Equal(2, map.GetCurrentTrack().GetWaypoints().Length);
		}

		[Fact]
		public void ZoomStaysWithinTheScalesAndPanMovesByPixels()
		{
			MapModule map = StartMap();
			map.ZoomOut();
			Assert.Equal(100, map.GetCMPP());
			// without a new position the zoom draws the screen again
			Bitmap screen = TestHelper.Field<Bitmap>(TestHelper.Field<Form>(map, "m_view"), "m_screenBitmap");
			// The screen is painted red so that the next assert can see whether the zoom redrew
			// it.
			Graphics.FromImage(screen).Clear(Color.Red);
			Bitmap oldMap = TestHelper.Field<Bitmap>(TestHelper.Field<Form>(map, "m_view"), "m_mapBitmap");
			map.ZoomIn();
			Assert.Equal(50, map.GetCMPP());
			Assert.NotEqual(Color.Red.ToArgb(), screen.GetPixel(0, 0).ToArgb());
			// the map drawn at the old scale is given back
			Assert.Throws<ArgumentException>(delegate { return oldMap.Width; });
			// A further ZoomIn leaves 50, so 50 is the finest scale.
			map.ZoomIn();
			Assert.Equal(50, map.GetCMPP());

			double x = map.GetMapCenterPosition().GetX();
			double y = map.GetMapCenterPosition().GetY();
			// At 50 cm per pixel, 10 pixels right adds 500 cm. 20 pixels down takes 1000 cm off Y,
			// because GK Y grows north while screen Y grows down.
			map.MoveMapCenterPositionPixel(10, 20);
			Assert.Equal(x + 500, map.GetMapCenterPosition().GetX(), 3);
			Assert.Equal(y - 1000, map.GetMapCenterPosition().GetY(), 3);
		}

		[Fact]
		public void PoisArePlacedInPixelsAndAClickSelectsOne()
		{
			MapModule map = StartMap();
			Form view = TestHelper.Field<Form>(map, "m_view");
			MapPoi poi = new MapPoi(7, new Position3D(CoordinateType.GK, 446856200, 533331300, 0), new MapIcon(new Bitmap(10, 10)));
			m_mediator.SendEvent(this, new AddPoisEvent(new MapPoi[] {poi}));

			Rectangle mapRect = map.GetCurrentMap().GetRect();
			// The pixel point is measured from the map's left edge and its bottom edge, divided by
			// 100 cm per pixel.
			Assert.Equal(new Point((446856200 - mapRect.X) / 100, (mapRect.Bottom - 533331300) / 100), poi.GetPixelPoint());

			// the click on the screen, where the map's corner lies off the screen's corner
			Rectangle screenRect = map.GetScreenRectGK();
			// This adds the pixel offset between the map's corner and the screen's corner, plus 5
			// to land inside the 10 by 10 icon.
			int clickX = poi.GetPixelPoint().X + (mapRect.X - screenRect.X) / 100 + 5;
			int clickY = poi.GetPixelPoint().Y + (screenRect.Bottom - mapRect.Bottom) / 100 + 5;
			m_events.Clear();
			// This calls the view's private mouse handler directly, as a left click would.
			TestHelper.Call(view, "panel1_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, clickX, clickY, 0));
			Assert.Same(poi, ((SelectedPoiEvent) m_events[0]).GetPoi());

			// without a context module the context button sends nothing, with one it shows it
			m_events.Clear();
			TestHelper.Click(TestHelper.Field<Control>(view, "pictureBox5"));
			Assert.Empty(m_events);
			// Sets the private context module name, which the button checks before it sends
			// anything.
			typeof(MapModule).GetField("m_contextModuleName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(map, "Multimedia");
			TestHelper.Click(TestHelper.Field<Control>(view, "pictureBox5"));
			Assert.Equal("Multimedia", ((ShowModuleEvent) m_events[0]).GetModuleName());
		}

		[Fact]
		public void RouteLoadedAsksForTheTrackWhichBecomesTheRoute()
		{
			MapModule map = StartMap();
			m_events.Clear();
			m_mediator.SendEvent(this, new RouteLoadedEvent(""));
			// The route event first sends the current map rectangle, then asks for the track.
			Assert.Equal(map.GetCurrentMap().GetRect(), ((MapRectChangedEvent) m_events[0]).GetMapRect());
			Assert.IsType<AskForTrackEvent>(m_events[1]);

			ArrayList track = new ArrayList();
			track.Add(new Position3D(CoordinateType.GK, 446851200, 533335300, 0));
			track.Add(new Position3D(CoordinateType.GK, 446897300, 533310200, 0));
			m_mediator.SendEvent(this, new SendTrackEvent(track));
			Waypoint[] route = map.GetCurrentRoute().GetWaypoints();
			Assert.Equal(new Point(446897300, 533310200), route[1].GetPoint());
			Rectangle mapRect = map.GetCurrentMap().GetRect();
			// The route's pixel points use the same conversion as poi pixel points.
			Assert.Equal(new Point((446897300 - mapRect.X) / 100, (mapRect.Bottom - 533310200) / 100), route[1].GetPixelPoint());

			// the view draws the new route at once: a tenth of its way on the screen
			Rectangle screenRect = map.GetScreenRectGK();
			// A weight of 9 to 1 gives the point a tenth of the way from route[0] to route[1],
			// then moves it into screen pixels.
			int x = (route[0].GetPixelPoint().X * 9 + route[1].GetPixelPoint().X) / 10 + (mapRect.X - screenRect.X) / 100;
			int y = (route[0].GetPixelPoint().Y * 9 + route[1].GetPixelPoint().Y) / 10 + (screenRect.Bottom - mapRect.Bottom) / 100;
			Bitmap screen = TestHelper.Field<Bitmap>(TestHelper.Field<Form>(map, "m_view"), "m_screenBitmap");
			Assert.Equal(Color.DarkRed.ToArgb(), screen.GetPixel(x, y).ToArgb());
		}
	}
}
