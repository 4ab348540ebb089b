/*
 * Checks the position module and its parts: NMEA sentence parsing, the file component cycling
 * through its lines, the view and its method and recording switches, validity and GK offsets in
 * sent events, and recording to .gps files. Some tests run the whole program. InitModule instead
 * builds a module whose file component is driven by calling its private UpdatePosition, so each
 * read line is a deliberate step. Sent PositionEvents are collected in m_events under a lock.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using de.lorvetor.belvatra.events;
using de.lorvetor.belvatra.helper;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.mediator;
using de.lorvetor.belvatra.modules.position;
using Xunit;

namespace de.lorvetor.belvatra.tests
{
	public class PositionTests
	{
		/// <summary>
		/// A lock guards this list because the listener can add to it on another thread while the
		/// test reads it.
		/// </summary>
		private ArrayList m_events = new ArrayList();

		private void CollectEvent(object sender, IEventObject eventObject)
		{
			lock (m_events)
			{
				m_events.Add(eventObject);
			}
		}

		private PositionEvent FirstValidEvent()
		{
			lock (m_events)
			{
				// The cast is safe, because CollectEvent is registered only for PositionEvent.
				foreach (PositionEvent positionEvent in m_events)
				{
					if (positionEvent.GetPosition().IsValid())
					{
						return positionEvent;
					}
				}
			}
			return null;
		}

		[Fact]
		public void ProgramSendsTheSampleWalkAsGaussKruegerPositions()
		{
			IMediator mediator;
			TestHelper.StartProgram(out mediator);
			mediator.AddEventListener(typeof(PositionEvent), new ModuleEventHandler(CollectEvent), 99);
			Assert.True(TestHelper.WaitFor(delegate { return FirstValidEvent() != null; }, 10));
			TestHelper.ExitProgram(mediator);

			// the walk stands at Marienplatz for its first 20 s:
			// echo "48.13743 11.57549 0" | cs2cs -f %.3f EPSG:4326 EPSG:31468
			PositionEvent received = FirstValidEvent();
			Position3D position = received.GetPosition();
			Assert.Equal(CoordinateType.GK, position.GetCoordinateType());
			Assert.InRange(position.GetX(), 4468512.208 - 3, 4468512.208 + 3);
			Assert.InRange(position.GetY(), 5333352.836 - 3, 5333352.836 + 3);
			// The walk stands still for its first 20 s, so the first valid event carries one of
			// the times 0, 5, 10 or 15 s after 10:00.
			Assert.Matches(@"^File: Position Event \(Time: 10:0:(0|5|10|15)\)$", received.GetMessage());
		}

		[Fact]
		public void ViewShowsThePositionAndSwitchesMethodAndRecording()
		{
			IMediator mediator;
			TestHelper.StartProgram(out mediator);
			mediator.SendEvent(this, new ShowModuleEvent("Position"));
			PositionModule module = TestHelper.Module<PositionModule>(mediator, "Position");
			PositionModuleView view = TestHelper.Field<PositionModuleView>(module, "m_view");
			Assert.True(view.Visible);
			// The labels fill only once a position has come, so the test waits for the details
			// text.
			Assert.True(TestHelper.WaitFor(delegate { return TestHelper.Field<Label>(view, "labelDetails").Text != ""; }, 10));
			Assert.StartsWith("GK x: 44685", TestHelper.Field<Label>(view, "labelPositionGK").Text);
			Assert.StartsWith("$GP", TestHelper.Field<Label>(view, "labelInfo").Text);
			Assert.Contains("Quality: 1  Satellites: 8", TestHelper.Field<Label>(view, "labelDetails").Text);

			TestHelper.Click(TestHelper.Field<RadioButton>(view, "radioButtonGPS"));
			Assert.Equal(PositioningMethod.GPS, module.GetPosComponent().GetPositioningMethod());
			// no serial GPS here: its port does not open
			Assert.False(module.GetPosComponent().IsActive());
			TestHelper.Click(TestHelper.Field<RadioButton>(view, "radioButtonFile"));
			Assert.Equal(PositioningMethod.File, module.GetPosComponent().GetPositioningMethod());
			CheckBox recording = TestHelper.Field<CheckBox>(view, "checkBoxRecording");
			TestHelper.Click(recording);
			// Each click on the recording box turns m_isRecording on or off.
			Assert.True(TestHelper.Field<bool>(module, "m_isRecording"));
			TestHelper.Click(recording);
			Assert.False(TestHelper.Field<bool>(module, "m_isRecording"));

			// The module number 0 addresses Position here, as its Paused state below shows.
			mediator.ChangeModuleState(0, LifeCycleState.Paused, -1);
			Assert.Equal(LifeCycleState.Paused, module.GetState());
			TestHelper.Click(TestHelper.Field<Button>(view, "buttonClose"));
			Assert.False(view.Visible);
			TestHelper.ExitProgram(mediator);
		}

		[Fact]
		public void ParserReadsEachSentenceKind()
		{
			GPPosition gga = NMEAParser.ParseGPGGA("$GPGGA,100005.250,4808.2458,N,01134.5294,E,1,08,1.2,519.5,M,47.0,M,,*58");
			// The time 100005.250 splits into hours, minutes, seconds and milliseconds.
			Assert.Equal(new int[] {10, 0, 5, 250}, new int[] {gga.GetHour(), gga.GetMinute(), gga.GetSecond(), gga.GetMillisecond()});
			// Latitude 4808.2458 is in degrees and minutes: 48 + 8.2458 / 60.
			Assert.Equal(48 + 8.2458 / 60, gga.GetY(), 9);
			Assert.Equal(11 + 34.5294 / 60, gga.GetX(), 9);
			// The fields give the fix quality, the satellite count, the HDOP as precision and the
			// altitude as Z.
			Assert.Equal(new double[] {1, 8, 1.2, 519.5}, new double[] {gga.GetQuality(), gga.GetSatellites(), gga.GetPrecision(), gga.GetZ()});

			GPPosition rmc = NMEAParser.ParseGPRMC("$GPRMC,100010.500,A,4808.2000,N,01134.6000,E,2.7,115.0,100526,,*00");
			// RMC gives the speed in knots and the course, and the date field is not read.
			Assert.Equal(new double[] {10, 0, 10, 500, 2.7, 115}, new double[] {rmc.GetHour(), rmc.GetMinute(), rmc.GetSecond(), rmc.GetMillisecond(), rmc.GetSpeedN(), rmc.GetDirection()});
			Assert.Equal(48 + 8.2 / 60, rmc.GetY(), 9);

			// six-digit times, and no fix that gives no altitude
			GPPosition noFix = NMEAParser.ParseGPGGA("$GPGGA,100005,4808.2458,N,01134.5294,E,0,00,99.9,,M,,M,,*58");
			// A time without a fraction gives 0 ms, and an empty altitude gives a Z of 0.
			Assert.Equal(new double[] {5, 0, 0}, new double[] {noFix.GetSecond(), noFix.GetMillisecond(), noFix.GetZ()});
			Assert.Equal(10, NMEAParser.ParseGPRMC("$GPRMC,100010,A,4808.2000,N,01134.6000,E,2.7,115.0,100526,,*00").GetSecond());

			GPPosition gsa = NMEAParser.ParseGPGSA("$GPGSA,A,3,04,05,09,12,17,24,25,29,,,,,1.8,1.0,1.5*39");
			// The three values after the twelve satellite slots are PDOP, HDOP and VDOP.
			Assert.Equal(new double[] {1.8, 1.0, 1.5}, new double[] {gsa.GetPrecision(), gsa.GetPrecisionHorizontal(), gsa.GetPrecisionVertical()});

			GPPosition vtg = NMEAParser.ParseGPVTG("$GPVTG,115.0,T,,M,2.7,N,5.0,K*60");
			Assert.Equal(new double[] {2.7, 5.0}, new double[] {vtg.GetSpeedN(), vtg.GetSpeedKmh()});
		}

		[Fact]
		public void FileIsReadAgainFromItsStartAtItsEnd()
		{
			string fileName = Path.GetTempFileName();
			File.WriteAllText(fileName, "$GPGSA,A,3,,,,,,,,,,,,,2.0,1.1,1.6*00\n$GPVTG,90.0,T,,M,1.0,N,1.9,K*00\n");
			FilePosComponent component = new FilePosComponent(fileName);
			// Only the listed sentence is parsed, yet every line is still read.
			component.SetNMEADataSets(new string[] {"$GPGSA"});
			ArrayList sentences = new ArrayList();
			for (int i = 0; i < 3; i++)
			{
				// UpdatePosition is private and takes a state argument, for which null is passed.
				TestHelper.Call(component, "UpdatePosition", new object[] {null});
				sentences.Add(component.GetLastNMEAString());
			}
			// The third read starts again at the file's first line.
			Assert.Equal(new string[] {"$GPGSA", "$GPVTG", "$GPGSA"}, ((string[]) sentences.ToArray(typeof(string))).SentenceNames());
			Assert.Equal(2.0, component.GetPosition().GetPrecision());
			// The VTG line was read but not parsed, so its 1.9 km/h does not appear.
			Assert.Equal(0, component.GetPosition().GetSpeedKmh());
		}

		/// <summary>
		/// The module as the mediator inits it, its file component active but reading lines only when the test says
		/// </summary>
		private PositionModule InitModule(out FilePosComponent component)
		{
			Mediator mediator = new Mediator(null);
			// The listener is registered before Init, so every event the module sends is caught.
			mediator.AddEventListener(typeof(PositionEvent), new ModuleEventHandler(CollectEvent), 99);
			PositionModule module = new PositionModule();
			module.Init(mediator, 0, "Position", "PositionModule", TestHelper.ModuleConfiguration(mediator, "position.xml"));
			component = (FilePosComponent) module.GetPosComponent();
			// The long update interval keeps the component's own timer from reading lines during
			// the test.
			component.SetUpdateTime(600000);
			component.Start();
			return module;
		}

		private void ReadLines(FilePosComponent component, int count)
		{
			for (int i = 0; i < count; i++)
			{
				TestHelper.Call(component, "UpdatePosition", new object[] {null});
			}
		}

		[Fact]
		public void NoFixIsSentAsNotValidAndGaussKruegerOffsetsAreAdded()
		{
			FilePosComponent component;
			PositionModule module = InitModule(out component);
			// No line has been read yet, so this first event holds a position that is not valid.
			TestHelper.Call(module, "SendPositionEvent", new object[] {null});
			ReadLines(component, 1);
			TestHelper.Call(module, "SendPositionEvent", new object[] {null});
			// The offsets are added to X and Y of each position sent afterwards.
			module.SetOffsetGK(100, -200);
			TestHelper.Call(module, "SendPositionEvent", new object[] {null});

			// Exactly three events show that nothing else sent a position in between.
			Assert.Equal(3, m_events.Count);
			Assert.False(((PositionEvent) m_events[0]).GetPosition().IsValid());
			Position3D plain = ((PositionEvent) m_events[1]).GetPosition();
			Position3D shifted = ((PositionEvent) m_events[2]).GetPosition();
			Assert.True(plain.IsValid());
			Assert.Equal(plain.GetX() + 100, shifted.GetX(), 6);
			Assert.Equal(plain.GetY() - 200, shifted.GetY(), 6);
		}

		private string[] Record(PositionModule module, FilePosComponent component, string recordingPath)
		{
			module.StartRecording();
			// Four lines are read, one for each of the four sample sentences.
			ReadLines(component, 4);
			TestHelper.Call(module, "SendPositionEvent", new object[] {null});
			module.StopRecording();
			string[] files = Directory.GetFiles(recordingPath, "*.gps");
			// The file is deleted after reading, so the next Record call finds only its own file.
			Assert.Single(files);
			string[] lines = File.ReadAllLines(files[0]);
			File.Delete(files[0]);
			return lines;
		}

		[Fact]
		public void RecordingWritesAllOrTheListedSentences()
		{
			FilePosComponent component;
			PositionModule module = InitModule(out component);
			string recordingPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "recordings");
			if (Directory.Exists(recordingPath))
			{
				// Files left by earlier runs would break the single-file check in Record.
				Directory.Delete(recordingPath, true);
			}

			string[] all = Record(module, component, recordingPath);
			// With position.xml's settings, all four sentences read are written.
			Assert.Equal(new string[] {"$GPGGA", "$GPRMC", "$GPGSA", "$GPVTG"}, all.SentenceNames());

			ArrayList recordSets = TestHelper.Field<ArrayList>(module, "m_recordNMEASets");
			// Changing the private list limits recording to the sentences it names.
			recordSets.Clear();
			recordSets.Add("$GPGGA");
			recordSets.Add("$GPVTG");
			Assert.Equal(new string[] {"$GPGGA", "$GPVTG"}, Record(module, component, recordingPath).SentenceNames());
		}

		[Fact]
		public void RecordingStopsWhenTheMethodChangesAndStartsAgainAfter()
		{
			FilePosComponent component;
			PositionModule module = InitModule(out component);
			module.StartRecording();
			TextWriter firstWriter = TestHelper.Field<TextWriter>(module, "m_recordWriter");

			// Selecting a method, even the current one, replaces the component and reopens the
			// recording with a new writer.
			module.SelectPositioningMethod(PositioningMethod.File);
			Assert.NotSame(component, module.GetPosComponent());
			// The old writer is disposed, so writing to it throws.
			Assert.Throws<ObjectDisposedException>(delegate { firstWriter.WriteLine(); firstWriter.Flush(); });
			Assert.NotSame(firstWriter, TestHelper.Field<TextWriter>(module, "m_recordWriter"));
			// The new component has m_saveOldBlocks set, as recording needs.
			Assert.True(TestHelper.Field<bool>(module.GetPosComponent(), "m_saveOldBlocks"));
			module.Stop();
		}
	}

	static class SentenceExtensions
	{
		/// <summary>
		/// the sentence names ($GPGGA ...) of NMEA lines
		/// </summary>
		public static string[] SentenceNames(this string[] lines)
		{
			string[] names = new string[lines.Length];
			for (int i = 0; i < lines.Length; i++)
			{
				// The first six characters hold the sentence name, so a line shorter than six
				// throws ArgumentOutOfRangeException.
				names[i] = lines[i].Substring(0, 6);
			}
			return names;
		}
	}
}
