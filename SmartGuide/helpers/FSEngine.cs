using System;
using System.Runtime.InteropServices;

namespace de.lorvetor.belvatra.helpers
{
	/// <summary>
	/// Switches the full screen mode by hiding or showing the task bar of the device.
	/// </summary>
	public class FSEngine
	{
		/// <summary>
		/// These are the Win32 ShowWindow command values.
		/// </summary>
		private const int SW_HIDE = 0;
		private const int SW_SHOW = 5;

		[DllImport("coredll", CharSet = CharSet.Unicode)]
		private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("coredll")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// Hides the task bar for full screen or shows it again
		/// </summary>
		/// <param name="fullScreen">true to hide the task bar, false to show it</param>
		public void DoFullScreen(bool fullScreen)
		{
			// "HHTaskBar" is the window class of the Windows CE task bar. If it is not found,
			// nothing changes.
			IntPtr taskBar = FindWindow("HHTaskBar", null);
			if(taskBar != IntPtr.Zero)
			{
				ShowWindow(taskBar, fullScreen ? SW_HIDE : SW_SHOW);
			}
		}
	}
}
