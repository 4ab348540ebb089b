using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using de.lorvetor.belvatra.interfaces;
using de.lorvetor.belvatra.mediator;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace de.lorvetor.belvatra.tests
{
	/// <summary>
	/// Reaches the private controls and fields of the forms and waits while the forms handle their messages.
	/// </summary>
	static class TestHelper
	{
		/// <summary>
		/// Mediator of the last program NewProgram created that has not been exited yet, so the
		/// next NewProgram can exit it first.
		/// </summary>
		private static IMediator s_program;

		public static T Field<T>(object owner, string name)
		{
			// Looks only at the runtime type, so a private field declared in a base class is not
			// found. A wrong name throws NullReferenceException.
			return (T) owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
		}

		public static void Call(object owner, string name, params object[] args)
		{
			owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(owner, args);
		}

		/// <summary>
		/// Clicks a control as a user does
		/// </summary>
		public static void Click(Control control)
		{
			// OnClick is protected. Invoking it by reflection still dispatches virtually, so
			// overrides such as Button's run.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] {EventArgs.Empty});
		}

		/// <summary>
		/// Starts the program from the shipped system.xml as a user does: Start, then accept the disclaimer
		/// </summary>
		public static MediatorView StartProgram(out IMediator mediator, ModuleEventHandler listener = null)
		{
			MediatorView view = NewProgram();
			mediator = Field<Mediator>(view, "m_mediator");
			if (listener != null)
			{
				// Registered before Show, so the listener also sees the events sent while the
				// program starts.
				mediator.AddEventListener(typeof(de.lorvetor.belvatra.events.IEventObject), listener, 99);
			}
			view.Show();
			Click(Field<Button>(view, "button1"));
			// The disclaimer form exists only after the Start click, so this order is required.
			Click(Field<Button>(Field<Form>(view, "m_disclaimerView"), "button1"));
			return view;
		}

		/// <summary>
		/// The main window as Program creates it
		/// </summary>
		public static MediatorView NewProgram()
		{
			if (s_program != null)
			{
				// a test that failed left its program running
				ExitProgram(s_program);
			}
			MediatorView view = new MediatorView();
			s_program = Field<Mediator>(view, "m_mediator");
			return view;
		}

		/// <summary>
		/// Exits the program as Exit does and closes the log file the map module keeps open till the process ends
		/// </summary>
		public static void ExitProgram(IMediator mediator)
		{
			// Cleared before Exit, so a throwing Exit is not repeated by the next NewProgram.
			s_program = null;
			mediator.Exit();
			CloseLog(Module<de.lorvetor.belvatra.modules.map.MapModule>(mediator, "Map"));
		}

		public static void CloseLog(de.lorvetor.belvatra.modules.map.MapModule map)
		{
			Field<Log>(map, "log").Close();
		}

		/// <summary>
		/// The module of that name the mediator runs
		/// </summary>
		public static T Module<T>(IMediator mediator, string name)
		{
			foreach (IModule module in Field<System.Collections.ArrayList>(mediator, "m_modules"))
			{
				if (module.GetName() == name)
				{
					return (T) module;
				}
			}
			// Null for a reference type when no module has that name.
			return default(T);
		}

		/// <summary>
		/// The configuration of a module as the mediator gives it
		/// </summary>
		public static IConfiguration ModuleConfiguration(Mediator mediator, string fileName)
		{
			return new Configuration(fileName, Field<Configuration>(mediator, "m_baseConfiguration"));
		}

		/// <summary>
		/// Handles the window messages until the condition holds, at most for the given seconds
		/// </summary>
		public static bool WaitFor(Func<bool> condition, int seconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				// Only checked after the condition fails, so a condition already true returns at
				// once, even with zero seconds.
				if (watch.Elapsed.TotalSeconds > seconds)
				{
					return false;
				}
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}
	}
}
