using System;
using System.IO;
using System.Reflection;

namespace TortavoUtils.Log
{
	/// <summary>
	/// The server's log, TortavoServer.log, and its data paths, both in the folder of the running
	/// exe.
	/// </summary>
	public class Logger
	{
		private static readonly object sync = new object();

		/// <summary>Appends a line; a failure to write is swallowed, so logging never throws.</summary>
		public static void Log(string logMessage)
		{
			try
			{
				lock (sync)
				{
					using (StreamWriter w = File.AppendText(FilePath(@"\TortavoServer.log")))
						w.WriteLine("{0} {1} {2}", DateTime.Now.ToShortTimeString(), DateTime.Now.ToShortDateString(), logMessage);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>The folder of the running exe joined with name, which begins with a backslash.</summary>
		public static string FilePath(string name)
		{
			Assembly exe = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
			return Path.GetDirectoryName(exe.Location) + name;
		}
	}
}
