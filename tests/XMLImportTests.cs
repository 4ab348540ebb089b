/*
 * Drives the XML import module through mediator events and checks its answers. The first test
 * starts the whole program from system.xml, collects the events raised on the test thread, then
 * sends map-rectangle, track and poi-selection requests and reads the first matching answer from
 * that list. The second test runs the module alone on a route with a broken poi and no track.
 * Because First returns the earliest event of a type, the order of the list and when it is cleared
 * decide which answer a test reads.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Threading;
using de.lorvetor.belvatra.events;
using de.lorvetor.belvatra.helper;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.mediator;
using de.lorvetor.belvatra.modules.XMLImport;
using de.lorvetor.belvatra.XMLImportBelmevia.Content;
using de.lorvetor.belvatra.XMLImportBelmevia.Content.Audio;
using de.lorvetor.belvatra.XMLImportBelmevia.Content.Image;
using de.lorvetor.belvatra.XMLImportBelmevia.Content.Text;
using de.lorvetor.belvatra.XMLImportBelmevia.Poi;
using Xunit;

namespace de.lorvetor.belvatra.tests
{
	public class XMLImportTests
	{
		private ArrayList m_events = new ArrayList();
		/// <summary>
		/// Taken when the test object is built, so CollectEvent keeps only events raised on that
		/// same thread.
		/// </summary>
		private int m_testThread = Thread.CurrentThread.ManagedThreadId;

		/// <summary>
		/// collects the events sent on the test's thread, not those the position timer causes
		/// </summary>
		private void CollectEvent(object sender, IEventObject eventObject)
		{
			if (Thread.CurrentThread.ManagedThreadId == m_testThread)
			{
				m_events.Add(eventObject);
			}
		}

		/// <summary>
		/// Gives the earliest collected event of type T, or null when none arrived, so a missing
		/// answer shows up as a NullReferenceException in the caller.
		/// </summary>
		private T First<T>()
		{
			foreach (object eventObject in m_events)
			{
				if (eventObject is T)
				{
					return (T) eventObject;
				}
			}
			return default(T);
		}

		/// <summary>
		/// Names each content by its runtime class, in the order getContentObjects returns them.
		/// </summary>
		private static string[] ContentTypes(poi shownPoi)
		{
			return Array.ConvertAll(shownPoi.getContentObjects(), delegate(Icontent c) { return c.GetType().Name; });
		}

		[Fact]
		public void ModuleLoadsTheSampleRouteAndAnswersTheOtherModules()
		{
			IMediator mediator;
			// The listener is registered before the window is shown and Start is clicked, so the
			// events raised while loading, such as ContextLoadedEvent and RouteLoadedEvent, are
			// collected.
			TestHelper.StartProgram(out mediator, new ModuleEventHandler(CollectEvent));
			ContextLoadedEvent contextLoaded = First<ContextLoadedEvent>();
			RouteLoadedEvent routeLoaded = First<RouteLoadedEvent>();
			Assert.True(m_events.IndexOf(contextLoaded) < m_events.IndexOf(routeLoaded));
			Assert.Equal("From Marienplatz to the Isartor", routeLoaded.GetMessage());
			string[] uids = Array.ConvertAll(contextLoaded.GetContext().GetAllContextEntries(), delegate(ContextEntry e) { return e.GetUid(); });
			Assert.Equal(new string[] {null, "cat_square", "cat_building", "cat_gate", null, "ctx_history", "ctx_architecture", "ctx_kids"}, uids);

			// Marienplatz and the Altes Rathaus lie in the rectangle, the Isartor does not
			m_events.Clear();
			// The list was just cleared, so First finds the answer to this rectangle. In cm it
			// spans x 446840000 to 446870000 and y 533320000 to 533340000: Marienplatz at x
			// 446851221 lies inside, while the Isartor at x 446897305 does not.
			mediator.SendEvent(this, new MapRectChangedEvent(new Rectangle(446840000, 533320000, 30000, 20000)));
			MapPoi[] pois = First<AddPoisEvent>().GetPois();
			Assert.Equal(new int[] {0, 1}, Array.ConvertAll(pois, delegate(MapPoi p) { return p.GetId(); }));
			// echo "48.13743 11.57549 0" | cs2cs -f %.3f EPSG:4326 EPSG:31468, in cm
			Assert.InRange(pois[0].GetPosition().GetX(), 446851221 - 300, 446851221 + 300);
			Assert.InRange(pois[0].GetPosition().GetY(), 533335284 - 300, 533335284 + 300);

			mediator.SendEvent(this, new AskForTrackEvent());
			ArrayList track = First<SendTrackEvent>().track;
			Assert.Equal(7, track.Count);
			// echo "48.13520 11.58170 0" | cs2cs -f %.3f EPSG:4326 EPSG:31468, in cm
			Assert.InRange(((Position3D) track[6]).GetX(), 446897305 - 300, 446897305 + 300);
			Assert.InRange(((Position3D) track[6]).GetY(), 533310235 - 300, 533310235 + 300);

			mediator.SendEvent(this, new SelectedPoiEvent(new MapPoi(2, null, null)));
			poi shown = First<ShowPoiEvent>().GetPoi();
			// The program is exited before the assertions, so a failing check does not leave it
			// running; shown is still read afterwards.
			TestHelper.ExitProgram(mediator);
			Assert.Equal("Isartor", shown.title);
			Assert.Equal(new string[] {"image", "text", "audio"}, ContentTypes(shown));
			string bin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "route", "bin");
			Assert.Equal(Path.Combine(bin, "image_isartor.jpg"), ((image) shown.getContentObjects()[0]).fileName);
			Assert.Equal(Path.Combine(bin, "audio_isartor.mp3"), ((audio) shown.getContentObjects()[2]).fileName);
		}

		[Fact]
		public void RouteWithABrokenPoiAndNoTrackLoadsTheRest()
		{
			// The listener is added only after Init and Start, so events raised while the module
			// sets up are not collected.
			Mediator mediator = new Mediator(null);
			XMLImportModule module = new XMLImportModule();
			module.Init(mediator, 3, "XMLImport", "XMLImportModule", TestHelper.ModuleConfiguration(mediator, "xmlimport.xml"));
			module.Start();
			mediator.AddEventListener(typeof(IEventObject), new ModuleEventHandler(CollectEvent), 99);

			mediator.SendEvent(this, new LoadRouteEvent(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "routes", "broken")));
			Assert.Equal("Broken route", First<RouteLoadedEvent>().GetMessage());
			Assert.Null(First<ContextLoadedEvent>().GetContext());

			// This rectangle covers every non-negative coordinate, so the single poi returned is
			// the only one that loaded.
			mediator.SendEvent(this, new MapRectChangedEvent(new Rectangle(0, 0, int.MaxValue, int.MaxValue)));
			Assert.Equal(0, Assert.Single(First<AddPoisEvent>().GetPois()).GetId());
			mediator.SendEvent(this, new AskForTrackEvent());
			// A route without a track answers with a null track rather than an empty list.
			Assert.Null(First<SendTrackEvent>().track);

			// each content is told from its root element, whatever its place in the poi and the declaration before it
			mediator.SendEvent(this, new SelectedPoiEvent(new MapPoi(0, null, null)));
			Assert.Equal(new string[] {"audio", "text", "image"}, ContentTypes(First<ShowPoiEvent>().GetPoi()));
		}
	}
}
