/*
 * Appends timestamped lines to a per-day text file in the Logs folder beside the running assembly.
 * The public method opens and closes the file on each call and catches any exception from opening
 * or writing it.
 */
using System;
using System.IO;
using System.Reflection;

namespace Dialogs
{
	public class Logger
	{
		public Logger()
		{
		}

		public static void WriteLog (string _toAdd)
		{
			
			StreamWriter _stwriter = null;
			try
			{
				// The year, then the month and day as two digits each, so each day has its own name.
				string _file = "\\Logs\\TortavoLog" + DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + "_PPC.txt";
				
				_stwriter = File.AppendText (ResolveAppPath (_file));
				WriteLog (_toAdd, _stwriter );
				

			}
			catch (Exception ) {}
			finally
			{
				if (_stwriter != null)
					_stwriter.Close();
			}
		}
		private static void WriteLog (string _toAdd, TextWriter _writetothisfile)
		{
			TextWriter _txtw = _writetothisfile;
			// The placeholders take the time, the date, the assembly version and then the message,
			// so {3} comes before {2}.
			_txtw.WriteLine("Remote {0} {1} {3} Message :{2}", DateTime.Now.ToShortTimeString(), DateTime.Now.ToShortDateString(), _toAdd, Assembly.GetExecutingAssembly().GetName().Version.ToString()); 
			_writetothisfile.Flush(); 
		}

		public static string ResolveAppPath (string _relativePath)
		{
			return Path.GetDirectoryName (Assembly.GetExecutingAssembly().Location) + _relativePath;
		}
	}
}
