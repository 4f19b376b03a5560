// Stand-in for the SimpleLogger library (static SimpleLog file logger), which the NuGet mirror does
// not serve. Only what the project calls: SetLogFile and Info. Lines are appended to one file per
// day in the folder given to SetLogFile.
using System;
using System.IO;
using System.Text;

namespace SimpleLogger
{
    public static class SimpleLog
    {
        private static readonly object FileLock = new object();

        private static string logFolder = AppDomain.CurrentDomain.BaseDirectory;
        private static string filePrefix = "";
        private static string fileSuffix = "";
        private static string fileExtension = "log";
        private static string fileDateFormat = "yyyy_MM_dd";
        private static string lineTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private static Encoding fileEncoding = Encoding.UTF8;
        private static bool createFolder = true;
        private static bool echoToConsole = false;

        /// <summary>
        /// Sets where and how lines are written. Every null argument keeps its default: file name
        /// prefix + date (yyyy_MM_dd) + suffix + ".log", lines stamped yyyy-MM-dd HH:mm:ss.fff,
        /// UTF-8. createDirectory makes the folder when missing; echoToConsole also writes each
        /// line to the console.
        /// </summary>
        public static void SetLogFile(string logDir, string prefix, string suffix, string extension, string dateFormat, string timeFormat, Encoding encoding, bool createDirectory, bool echoToConsole)
        {
            lock (FileLock)
            {
                logFolder = string.IsNullOrEmpty(logDir) ? AppDomain.CurrentDomain.BaseDirectory : logDir;
                filePrefix = prefix ?? "";
                fileSuffix = suffix ?? "";
                fileExtension = string.IsNullOrEmpty(extension) ? "log" : extension.TrimStart('.');
                fileDateFormat = string.IsNullOrEmpty(dateFormat) ? "yyyy_MM_dd" : dateFormat;
                lineTimeFormat = string.IsNullOrEmpty(timeFormat) ? "yyyy-MM-dd HH:mm:ss.fff" : timeFormat;
                fileEncoding = encoding ?? Encoding.UTF8;
                createFolder = createDirectory;
                SimpleLog.echoToConsole = echoToConsole;
            }
        }

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        private static void Write(string level, string message)
        {
            lock (FileLock)
            {
                string line = DateTime.Now.ToString(lineTimeFormat) + " " + level + " " + (message ?? "") + Environment.NewLine;
                try
                {
                    if (createFolder && !Directory.Exists(logFolder))
                    {
                        Directory.CreateDirectory(logFolder);
                    }
                    File.AppendAllText(Path.Combine(logFolder, filePrefix + DateTime.Now.ToString(fileDateFormat) + fileSuffix + "." + fileExtension), line, fileEncoding);
                }
                catch (IOException)
                {
                    // A failed log write never breaks the caller.
                }
                catch (UnauthorizedAccessException)
                {
                }

                if (echoToConsole)
                {
                    Console.Write(line);
                }
            }
        }
    }
}
