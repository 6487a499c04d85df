/*
 * Appends one line per call, stamped with time and level, to a log file named for the current date
 * under App_Data/Logs in the application's base directory. LogError, LogInfo and Debug differ only
 * in the level tag they pass to Write. Write holds one static lock while it writes.
 */
using System;
using System.IO;

namespace Common.Loggers
{
    /// <summary>
    /// 日志：每天一个文件，写在应用根目录的 App_Data/Logs 下
    /// </summary>
    public static class Logger
    {
        private static readonly object o = new object();

        public static void LogError(string message)
        {
            Write("ERROR", message);
        }

        public static void LogInfo(string message)
        {
            Write("INFO", message);
        }

        public static void Debug(string message)
        {
            Write("DEBUG", message);
        }

        private static void Write(string level, string message)
        {
            // In a web application the domain's base directory is the web root.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Logs");
            // The shared lock stops lines from concurrent callers in this process from
            // interleaving in the same file. Creating the directory on every call means a deleted
            // Logs folder is recreated.
            lock (o)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine);
            }
        }
    }
}
