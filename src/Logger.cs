using System;
using System.IO;

namespace WeakPasswords
{
    /// <summary>
    /// Writes the program's log to one file in the temp folder. The results zip carries that file
    /// under LogFileName.
    /// </summary>
    public static class Logger
    {
        private static readonly object logLock = new object();

        public static readonly string LogFileName = string.Format("deployment_planner_{0}.log",
            DateTime.UtcNow.ToString("yyyy-MM-dd_HH-mm-ss"));

        private static readonly string logFilePath = Path.Combine(Path.GetTempPath(), LogFileName);

        public static void WriteLine(object value)
        {
            WriteLine("{0}", value);
        }

        /// <summary>
        /// Without arguments the text is written as it is, so braces in it need no escaping.
        /// </summary>
        public static void WriteLine(string format, params object[] args)
        {
            string message = args.Length == 0 ? format : string.Format(format, args);
            lock (logLock)
            {
                File.AppendAllText(logFilePath, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}",
                    DateTime.Now, System.Threading.Thread.CurrentThread.ManagedThreadId, message, Environment.NewLine));
            }
        }

        public static string GetLogContent()
        {
            lock (logLock)
            {
                return File.Exists(logFilePath) ? File.ReadAllText(logFilePath) : string.Empty;
            }
        }
    }
}
