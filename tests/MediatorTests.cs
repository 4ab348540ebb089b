/*
 * Checks the main window and the mediator: the disclaimer gating Start, showing and hiding the
 * main module, exiting, event dispatch to listeners, and messages written from other threads.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using de.lorvetor.belvatra.events;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.mediator;
using de.lorvetor.belvatra.modules.map;
using Xunit;

namespace de.lorvetor.belvatra.tests
{
	public class MediatorTests
	{
		[Fact]
		public void StartShowsDisclaimerAndOnlyAcceptingRunsTheMediator()
		{
			MediatorView view = TestHelper.NewProgram();
			view.Show();
			// button1 starts the program and button2 exits it.
			Button start = TestHelper.Field<Button>(view, "button1");
			Form disclaimer = TestHelper.Field<Form>(view, "m_disclaimerView");
			Assert.Equal("Start", start.Text);
			Assert.Equal("Exit", TestHelper.Field<Button>(view, "button2").Text);

			TestHelper.Click(start);
			Assert.True(disclaimer.Visible);
			Assert.Contains("position", TestHelper.Field<Label>(disclaimer, "label1").Text);
			// without a language it keeps its own texts
			Form plain = new MediatorDisclaimerView(view, TestHelper.ModuleConfiguration(new Mediator(null), "test_module.xml"));
			Assert.Equal("Decline", TestHelper.Field<Button>(plain, "button2").Text);
			// Declining hides the disclaimer without starting the mediator.
			TestHelper.Click(TestHelper.Field<Button>(disclaimer, "button2"));
			Assert.False(disclaimer.Visible);
			Assert.False(TestHelper.Field<bool>(view, "m_running"));

			TestHelper.Click(start);
			// Only accepting sets m_running and starts the modules; the message log then shows
			// that Position has started.
			TestHelper.Click(TestHelper.Field<Button>(disclaimer, "button1"));
			Assert.False(disclaimer.Visible);
			Assert.True(TestHelper.Field<bool>(view, "m_running"));
			Assert.False(TestHelper.Field<Label>(view, "label3").Visible);
			Assert.Contains("Position started", TestHelper.Field<TextBox>(view, "textBox1").Text);

			// the main module is shown, its exit button hides it, Start shows it again
			IMediator mediator = TestHelper.Field<Mediator>(view, "m_mediator");
			Form map = TestHelper.Field<Form>(TestHelper.Module<MapModule>(mediator, "Map"), "m_view");
			Assert.True(map.Visible);
			// pictureBox1 on the map view acts as its exit button.
			TestHelper.Click(TestHelper.Field<Control>(map, "pictureBox1"));
			Assert.False(map.Visible);
			TestHelper.Click(start);
			Assert.True(map.Visible);

			// Exit quits: its windows close; the mediator's Exit stops the modules too
			TestHelper.Click(TestHelper.Field<Button>(view, "button2"));
			// The view may close only after a delay, so the test waits until it is disposed.
			Assert.True(TestHelper.WaitFor(delegate { return view.IsDisposed; }, 5));
			TestHelper.ExitProgram(mediator);
			Assert.Equal(LifeCycleState.Stopped, TestHelper.Module<IModule>(mediator, "Position").GetState());
		}

		[Fact]
		public void EventsReachListenersOfTheirTypeAndBaseTypesUntilRemoved()
		{
			MediatorView view = new MediatorView();
			IMediator mediator = TestHelper.Field<Mediator>(view, "m_mediator");
			ArrayList received = new ArrayList();
			mediator.AddEventListener(typeof(PositionEvent), delegate(object s, IEventObject e) { received.Add("position 1"); }, 1);
			mediator.AddEventListener(typeof(IPositionEvent), delegate(object s, IEventObject e) { received.Add("interface 2"); }, 2);
			mediator.AddEventListener(typeof(IEventObject), delegate(object s, IEventObject e) { received.Add("any 2"); }, 2);
			mediator.AddEventListener(typeof(PositionEvent), delegate(object s, IEventObject e) { received.Add("position 3"); }, 3);
			mediator.AddEventListener(typeof(RouteLoadedEvent), delegate(object s, IEventObject e) { received.Add("route 3"); }, 3);

			mediator.SendEvent(this, new PositionEvent(new helper.Position3D()));
			// Listeners for the exact type run first, in the order they were added; then the
			// interface listener runs, then the IEventObject listener. The RouteLoadedEvent
			// listener does not run.
			Assert.Equal(new string[] {"position 1", "position 3", "interface 2", "any 2"}, received.ToArray(typeof(string)));

			received.Clear();
			// This removes only the PositionEvent listener with id 1, while
			// RemoveAllEventListeners drops every listener with id 2.
			mediator.RemoveEventListener(typeof(PositionEvent), 1);
			mediator.RemoveAllEventListeners(2);
			mediator.SendEvent(this, new PositionEvent(new helper.Position3D()));
			mediator.SendEvent(this, new RouteLoadedEvent(""));
			Assert.Equal(new string[] {"position 3", "route 3"}, received.ToArray(typeof(string)));
		}

		[Fact]
		public void MessagesFromAnyThreadAppearInTheMediatorWindow()
		{
			MediatorView view = new MediatorView();
			view.Show();
			IMediator mediator = TestHelper.Field<Mediator>(view, "m_mediator");
			TextBox messages = TestHelper.Field<TextBox>(view, "textBox1");

			mediator.SendEvent(this, new MessageEvent("first"));
			// The message comes from a second thread and must still reach the window's text box.
			Thread thread = new Thread(delegate() { mediator.SendEvent(this, new MessageEvent("second")); });
			thread.Start();
			Assert.True(TestHelper.WaitFor(delegate { return !thread.IsAlive; }, 10));
			// Each message is placed before the earlier ones, so the newest comes first.
			Assert.Equal("second\r\nfirst\r\n", messages.Text);
			view.Close();
		}
	}
}
