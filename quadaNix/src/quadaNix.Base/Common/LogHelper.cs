using System;
using System.IO;

namespace quadaNix.Common
{
    /// <summary>
    /// 日志: appends lines to Log\yyyy-MM-dd.log beside the program.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object locker = new object();

        /// <summary>
        /// Writes one time-stamped line to today's log file.
        /// </summary>
        public static void WriteLog(string text)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            lock (locker)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), DateTime.Now.ToString("HH:mm:ss.fff ") + text + Environment.NewLine);
            }
        }
    }
}
