using System;
using System.IO;
using System.Text;

namespace BELMEVEL.Analytics.Logging
{
    /// <summary>
    /// Writes the timed method entries of the server classes. Each entry is one line appended to
    /// LogFileName, or to standard output while no LogFileName is set.
    /// </summary>
    public static class LogClass
    {
        /// <summary>
        /// Set by EnableLogging (AnalyticsDb, UtilitiesClass, MasterDb); read by nearly every method.
        /// </summary>
        public static bool ServerLogRequired;

        /// <summary>
        /// A separate flag: the methods that read it log only when it is set.
        /// </summary>
        public static bool LogRequired;

        public static string LogFileName;

        private static readonly object LockObject = new object();

        public static DateTime WriteMethodStart(string className, string methodName, params object[] args)
        {
            DateTime start = DateTime.Now;
            StringBuilder parameters = new StringBuilder();
            if (args != null)
            {
                foreach (object arg in args)
                {
                    if (parameters.Length > 0) { parameters.Append(", "); }
                    parameters.Append(arg == null ? "null" : arg.ToString());
                }
            }
            WriteLine(start, className, methodName, "Start (" + parameters + ")");
            return start;
        }

        public static void WriteMethodEnd(string className, string methodName, DateTime start)
        {
            DateTime now = DateTime.Now;
            WriteLine(now, className, methodName, string.Format("End after {0} ms", (now - start).TotalMilliseconds));
        }

        public static void WriteMethodException(string className, string methodName, string message, DateTime start)
        {
            DateTime now = DateTime.Now;
            WriteLine(now, className, methodName, string.Format("Exception after {0} ms: {1}", (now - start).TotalMilliseconds, message));
        }

        public static void WriteMethodMessage(string className, string methodName, string message)
        {
            WriteLine(DateTime.Now, className, methodName, message);
        }

        private static void WriteLine(DateTime time, string className, string methodName, string text)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}.{2}\t{3}", time, className, methodName, text);
            lock (LockObject)
            {
                if (string.IsNullOrEmpty(LogFileName))
                {
                    Console.WriteLine(line);
                }
                else
                {
                    File.AppendAllText(LogFileName, line + Environment.NewLine);
                }
            }
        }
    }
}
