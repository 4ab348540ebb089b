/*
 * Checks the multimedia module with the whole program running. Selecting a sample poi, as a map
 * click does, fills the view's title, text, image and audio lists. Choosing from the lists
 * switches between text, image and the audio player. A context event then decides which contents
 * of a poi are listed. The test reads private fields of the view and the module through
 * TestHelper, and StartProgram must run first to set m_mediator, m_module and m_view.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using de.lorvetor.belvatra.events;
using de.lorvetor.belvatra.helper;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.mediator;
using de.lorvetor.belvatra.modules.multimedia;
using de.lorvetor.belvatra.XMLImportBelmevia.Content;
using de.lorvetor.belvatra.XMLImportBelmevia.Poi;
using Xunit;

namespace de.lorvetor.belvatra.tests
{
	public class MultimediaTests
	{
		private IMediator m_mediator;
		private MultimediaModule m_module;
		private MultimediaModuleView m_view;

		private MediatorView StartProgram()
		{
			MediatorView mediatorView = TestHelper.StartProgram(out m_mediator);
			m_module = TestHelper.Module<MultimediaModule>(m_mediator, "Multimedia");
			m_view = TestHelper.Field<MultimediaModuleView>(m_module, "m_view");
			return mediatorView;
		}

		/// <summary>
		/// Starts the program and selects a poi of the sample route as a click on the map does
		/// </summary>
		private MediatorView ShowSamplePoi(int id)
		{
			MediatorView mediatorView = StartProgram();
			// Only the id counts here, so no position or icon is given.
			m_mediator.SendEvent(this, new SelectedPoiEvent(new MapPoi(id, null, null)));
			return mediatorView;
		}

		private string[] Items(string listName)
		{
			ListBox list = TestHelper.Field<ListBox>(m_view, listName);
			string[] items = new string[list.Items.Count];
			list.Items.CopyTo(items, 0);
			return items;
		}

		[Fact]
		public void SelectedPoiIsShownWithItsFirstTextAndItsContentLists()
		{
			MediatorView mediatorView = ShowSamplePoi(0);
			Assert.True(m_view.Visible);
			Assert.Equal("Marienplatz", TestHelper.Field<Label>(m_view, "topLabel").Text);
			// initialContent holds the content shown first, and createHTML wraps its text in a
			// body with the title as h1.
			Icontent shown = TestHelper.Field<Icontent>(m_module, "initialContent");
			Assert.Equal("text_marienplatz", shown.uid);
			Assert.Contains("<body><h1>Marienplatz</h1>The central square", m_module.createHTML(shown));
			// While a text is shown, the image box stays hidden.
			Assert.False(TestHelper.Field<PictureBox>(m_view, "ImagePictureBox").Visible);
			Assert.Equal(new string[] {"Marienplatz", "The dancing figures"}, Items("textListBox"));
			Assert.Equal(new string[] {"Glockenspiel"}, Items("audioListBox"));
			Assert.Equal(new string[] {"Column of Mary"}, Items("imageListBox"));
			Assert.Contains("Content displayed", TestHelper.Field<TextBox>(mediatorView, "textBox1").Text);
			Assert.Contains("POI displayed: Marienplatz", TestHelper.Field<TextBox>(mediatorView, "textBox1").Text);
			TestHelper.ExitProgram(m_mediator);
		}

		/// <summary>
		/// These libc calls let the test redirect the process's standard output file descriptor,
		/// and they resolve only where a C library named libc exists.
		/// </summary>
		[DllImport("libc")]
		private static extern int dup(int fd);
		[DllImport("libc")]
		private static extern int dup2(int fd, int fd2);
		[DllImport("libc")]
		private static extern int open(string path, int flags);
		[DllImport("libc")]
		private static extern int close(int fd);

		[Fact]
		public void ChoosingFromTheListsShowsTheImageOrTheTextAndTheAudioStartsThePlayer()
		{
			ShowSamplePoi(0);
			TestHelper.Field<ListBox>(m_view, "imageListBox").SelectedIndex = 0;
			Assert.True(TestHelper.Field<PictureBox>(m_view, "ImagePictureBox").Visible);
			Assert.Equal("Column of Mary", TestHelper.Field<Label>(m_view, "ImageTitle").Text);
			TestHelper.Field<ListBox>(m_view, "textListBox").SelectedIndex = 1;
			Assert.False(TestHelper.Field<PictureBox>(m_view, "ImagePictureBox").Visible);

			// the stand-in of the device's CreateProcess writes to standard output: catch it in a file
			string output = Path.GetTempFileName();
			// Descriptor 1 is standard output; it is saved here so the finally block can restore
			// it.
			int savedOutput = dup(1);
			// Flag 1 opens the file write-only on Linux.
			int file = open(output, 1);
			dup2(file, 1);
			// The file now lives on as descriptor 1, so its own descriptor is closed.
			close(file);
			try
			{
				TestHelper.Field<ListBox>(m_view, "audioListBox").SelectedIndex = 0;
			}
			finally
			{
				// Restoring output in finally keeps later test output from going into the file,
				// even if the selection throws.
				dup2(savedOutput, 1);
				close(savedOutput);
			}
			TestHelper.ExitProgram(m_mediator);
			string audio = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "route", "bin", "audio_glockenspiel.mp3");
			// The player command names the audio file's full path under the data folder.
			Assert.Contains("CreateProcess: wmplayer.exe " + audio, File.ReadAllText(output));
		}

		[Fact]
		public void ContextDropsContentsOfSwitchedOffContextsButNotTheFirstWhichIsShownAsImage()
		{
			StartProgram();
			Context context = new Context();
			// Content is switched on, with only Children turned on beneath it; History and
			// Architecture are off.
			ContextEntry contents = new ContextEntry("Content", "1");
			contents.AddSubEntry(new ContextEntry("History", "0", "ctx_history"));
			contents.AddSubEntry(new ContextEntry("Architecture", "0", "ctx_architecture"));
			contents.AddSubEntry(new ContextEntry("Children", "1", "ctx_kids"));
			context.AddContextEntry(contents);
			m_mediator.SendEvent(this, new ContextEvent(context));

			// the Isartor: its image (architecture) comes first, its text is history only, its audio names no context
			m_mediator.SendEvent(this, new SelectedPoiEvent(new MapPoi(2, null, null)));
			// The Isartor's only text is tied to History, which is off, so the text list is empty.
			Assert.Empty(Items("textListBox"));
			Assert.Equal(new string[] {"Isartor"}, Items("imageListBox"));
			Assert.Equal(new string[] {"The walk to the gate"}, Items("audioListBox"));
			// The architecture image stays, although Architecture is off, because it is the poi's
			// first content and is shown.
			Assert.True(TestHelper.Field<PictureBox>(m_view, "ImagePictureBox").Visible);
			Assert.Equal("Isartor", TestHelper.Field<Label>(m_view, "ImageTitle").Text);

			poi empty = new poi();
			// A poi with no content objects makes the view show No Data and empty lists.
			empty.setContentObjects(new Icontent[0]);
			m_mediator.SendEvent(this, new ShowPoiEvent(empty));
			TestHelper.ExitProgram(m_mediator);
			Assert.Equal("No Data", TestHelper.Field<Label>(m_view, "topLabel").Text);
			Assert.Empty(Items("imageListBox"));
		}
	}
}
