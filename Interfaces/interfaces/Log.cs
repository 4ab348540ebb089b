using System;
using System.IO;

namespace de.lorvetor.belvatra.interfaces
{
	/// <summary>
	/// This class writes log output via a FileStream
	/// </summary>
	public class Log
	{
		private Stream filestream = null;
		#region std filenames
		private string defaultFilename = "logdefault.txt";
		private string filename = "logdefault.txt";
		#endregion

		#region constructor with choosable filenames and paths
		/// <summary>
		/// Constructor that initialize log file with default name to default position
		/// Default name:  logdefault.txt
		/// Default path: Personal
		/// </summary>
		public Log()
		{
			// create name
			filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), this.defaultFilename);
			// File.Create truncates an existing file with this name, so each run starts an empty
			// log; the file stays open until Close.
			filestream = File.Create(filename);
		}

		/// <summary>
		/// Constructor that initialize log file with given name to default position
		/// Default path: Personal
		/// </summary>
		/// <param name="newFilename">new filename</param>
		public Log(string newFilename)
		{
			// create new name
			filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), newFilename);
			filestream = File.Create(filename);
		}

		/// <summary>
		/// Constructor that initialize log file with given name and path
		/// </summary>
		/// <param name="newPath">path of log file</param>
		/// <param name="newFilename">name of log file</param>
		public Log(string newPath, string newFilename)
		{
			// create new name
			filename = Path.Combine(newPath, newFilename);
			filestream = File.Create(filename);
		}
		#endregion

		/// <summary>
		/// Write line with text
		/// </summary>
		/// <param name="text">String to write in file</param>
		public void Out(string text)
		{
			// Lines end with a bare \n on every platform, not Environment.NewLine.
			text += "\n"; // next line after text please
			byte[] bytes = new System.Text.UTF8Encoding().GetBytes(text);
			// Writes are buffered by the FileStream and may only reach disk when Close is called.
			filestream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Close FileStream - have to be called on exit from program
		/// </summary>
		public void Close()
		{
			// Out after Close throws ObjectDisposedException.
			if(filestream != null)
			    filestream.Close();
		}
	}
}
