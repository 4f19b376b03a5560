using System;
using System.IO;

namespace LorroNia
{
    /// <summary>
    /// Appends errors, warnings and information lines to a daily log file in the logs folder.
    /// It shows no window, so it can be called from any thread and from code that runs before
    /// the first window opens; a failure to write is swallowed.
    /// </summary>
    public static class Log
    {
        private static readonly object writeLock = new object();

        public static void LogError(Exception ex)
        {
            Write("ERROR", ex == null ? "" : ex.ToString());
        }

        public static void LogWarning(string message)
        {
            Write("WARNING", message);
        }

        public static void LogInfo(string message)
        {
            Write("INFO", message);
        }

        private static void Write(string level, string message)
        {
            try
            {
                string file = Path.Combine(FilesAndFolders.GetLogsFolderPath(), "LOG_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
                lock (writeLock)
                {
                    File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + level + "] " + message + Environment.NewLine);
                }
            }
            catch { /* logging never breaks the caller */ }
        }
    }
}
