using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace de.lorvetor.belvatra.tests
{
	/// <summary>
	/// Reaches the private controls and fields of the forms and waits while the forms handle their messages.
	/// </summary>
	static class TestHelper
	{
		public static T Field<T>(object owner, string name)
		{
			return (T) owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
		}

		public static void Call(object owner, string name, params object[] args)
		{
			owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(owner, args);
		}

		/// <summary>
		/// Handles the window messages until the condition holds, at most for the given seconds
		/// </summary>
		public static bool WaitFor(Func<bool> condition, int seconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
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
