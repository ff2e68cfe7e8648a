/*
 * Appends lines stamped with the time, the date and the assembly version to a daily text file in a
 * Logs folder beside the executing assembly. Log opens the file and passes it to the private
 * overload that writes the line. It closes the file afterwards and swallows every exception, so
 * logging never throws back to the caller.
 */
using System;
using System.IO;
using System.Reflection;

namespace ErrorLogger.Utility
{
    public class ErrorLog
    {

        public static void Log(string logMessage)
        {
            StreamWriter w = null;

            try
            {
                // The name is the year followed by a two-digit month and day, so month 3 becomes
                // 03 and each day gets its own file. filePath joins by plain concatenation, so the
                // argument must start with a backslash.
                w = File.AppendText(filePath(@"\Logs\TortavoLog" + DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00") + @".txt"));
                Log(logMessage, w);
            }
           catch(Exception)
            {
            }
            finally 
           {
                if(w!=null)
                    w.Close();
            }
        }

        private static void Log(string logMessage, TextWriter w)
        {
            // The placeholders are out of argument order: time, date, then version ({3}), and the
            // message ({2}) last.
            w.WriteLine("{0} {1} {3} Message :{2}", DateTime.Now.ToShortTimeString(),
            DateTime.Now.ToShortDateString(), logMessage, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
            w.Flush();
        }

        public static string filePath(string filename)
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + filename;

        }


    }

}
