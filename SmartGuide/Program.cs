/*
 * Entry point that runs MediatorView in the application's message loop.
 */
using System;
using System.Windows.Forms;

namespace de.lorvetor.belvatra.mediator
{	
	static class Program
	{
		[MTAThread]
		static void Main()
		{
			Application.Run(new MediatorView());
		}
	}
}
