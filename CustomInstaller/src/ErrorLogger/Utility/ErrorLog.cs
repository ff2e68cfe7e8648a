using System;
using System.IO;
using System.Reflection;
namespace ErrorLogger.Utility
{
    public class ErrorLog
    {
        /// <summary>
        /// Appends the application messages to the install log file in the
        /// directory of the executing assembly, for debugging purposes
        /// </summary>
        /// <param name="logMessage">The message to be logged to the logging file.</param>
        public static void Log(string logMessage)
        {

            // Any logging failure is swallowed, so writing the log can never throw into the
            // installer's handlers.
            try
            {
                StreamWriter w = File.AppendText(filePath(@"\TortavoInstallLog.log"));

                Log(logMessage, w);

                Console.WriteLine(logMessage);


                w.Close();
            }
            catch (System.Exception ex)
            {
              
            }
        }
        /// <summary>
        /// Writes the logging message to the specified TextWriter object
        /// </summary>
        /// <param name="logMessage">The message to be logged to the file specified by TextWriter.</param>
        /// <param name="w">The TextWriter object pointing to the logging file.</param>
        private static void Log(String logMessage, TextWriter w)
        {

            // Each line reads short time, short date, then the message, and is flushed before the
            // caller closes the stream.
            w.WriteLine("{0} {1} {2}", DateTime.Now.ToShortTimeString(),   DateTime.Now.ToShortDateString() ,logMessage);

            w.Flush();
        }
        /// <summary>
        /// Combines the path for the execution and the filename 
        /// of the logfile to create full path for the log file 
        /// </summary>
        /// <param name="filename">The file for the log</param>
        /// <returns>The full path for the logging file</returns>
        public static string filePath(string filename)
        {
            // Plain concatenation adds no separator, so filename must begin with one: a directory
            // of C:\App plus \x.log gives C:\App\x.log.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + filename;
        }

    }
}
