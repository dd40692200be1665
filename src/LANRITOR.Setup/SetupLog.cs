using System;
using System.IO;

namespace LANRITOR.Setup
{
    /// <summary>
    /// the setup log: every part of the installer appends its time-stamped lines to one file
    /// </summary>
    public static class SetupLog
    {
        private const string LogFileName = "LanritorSetup.log";
        private static readonly object _lock = new object();

        /// <summary>
        /// the folder of the setup logs; created when missing
        /// </summary>
        public static string GetLanritorSetupLogFileDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "LANRITOR");
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Warn(string message)
        {
            Write("WARN", message);
        }

        public static void Fatal(string message)
        {
            Write("FATAL", message);
        }

        private static void Write(string level, string message)
        {
            try
            {
                lock (_lock)
                {
                    File.AppendAllText(Path.Combine(GetLanritorSetupLogFileDir(), LogFileName),
                        string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, message, Environment.NewLine));
                }
            }
            catch (IOException)
            {
                // a log line that cannot be written must not stop the installation
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
