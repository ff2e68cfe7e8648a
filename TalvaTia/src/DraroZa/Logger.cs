/*
 * Appends timestamped, version-tagged lines to a log file beside the executing assembly, and
 * resolves other file names against that folder. Log opens, writes and closes the file on every
 * call and swallows any failure, so logging never throws to callers.
 */
using System;
using System.IO;
using System.Reflection;
namespace DraroZa
{
	public class Logger
	{
		public static void Log ( string logMessage )
		{
			StreamWriter w = null;
			try
			{
				w = File.AppendText(filePath("\\TortavoLog.log"));  
				Log(logMessage, w);
			}
			catch (Exception ex)
			{
			}
			finally
			{
				if (w!=null)
					w.Close();
			}

		}
		public static string GetDotNetVersion () 
		{ 
			string dotNetVersion = "";
			// Maps known runtime versions to release names; any other version returns an empty
			// string.
			switch( Environment.Version.ToString() )
			{
				case "1.0.2268.0":
					dotNetVersion="RTM";
					break;
				case "1.0.3111.0":
					dotNetVersion="SP1";
					break;
				case "1.0.3226.0":
					dotNetVersion="SP2 Recall";
					break;
				case "1.0.3227.0":
					dotNetVersion="SP2 Beta";
					break;
				case "1.0.3316.0":
					dotNetVersion="SP2";
					break;
			}
		      
			return dotNetVersion;
		}
		private static void Log(string logMessage, TextWriter w)
		{
			// The version, {3}, comes before the message, {2}, in the line.
			w.WriteLine("Remote {0} {1} {3} Message :{2}", DateTime.Now.ToShortTimeString(), DateTime.Now.ToShortDateString(),logMessage,Assembly.GetExecutingAssembly().GetName().Version.ToString());
			w.Flush();
		}
		public static bool findLocalfile (string filename )
		{
			return File.Exists(filePath(filename));	
		}
		public static string filePath ( string filename )
		{
			string sPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			// Plain concatenation, so the name must begin with a backslash.
			return sPath+filename;
		}
	}
}
