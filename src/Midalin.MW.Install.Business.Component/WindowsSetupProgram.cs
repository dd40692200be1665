using System;
using System.Diagnostics;
using System.IO;
using LANRITOR.Setup;

namespace Midalin.MW.Install.Business.Component
{
    /// <summary>
    /// starts the Windows programs that add a feature or a package (dism, ServerManagerCmd, wusa, winrm, setup exes)
    /// </summary>
    internal static class WindowsSetupProgram
    {
        public const int ExitCodeRebootRequired = 3010;

        private const int InstallTimeout = 2700000; // 45 minutes

        /// <summary>
        /// the path of a program of Windows' System32 folder; a 32-bit process on 64-bit Windows reaches it through Sysnative
        /// </summary>
        public static string SystemPath(string fileName)
        {
            string system = Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess ? "Sysnative" : "System32";
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), system), fileName);
        }

        /// <summary>
        /// runs the program in installProcess and waits for it; returns the error (null when it succeeded), requireReboot
        /// when it exited with 3010
        /// </summary>
        public static string Run(Process installProcess, string fileName, string arguments, string productName, out bool requireReboot)
        {
            requireReboot = false;
            SetupLog.Info(string.Format("{0}: {1} {2}", productName, fileName, arguments));

            ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            installProcess.StartInfo = startInfo;

            string error = null;
            try
            {
                installProcess.Start();
                if (!installProcess.WaitForExit(InstallTimeout))
                {
                    error = string.Format("The installation of {0} timed out: {1} did not finish.", productName, fileName);
                }
                else if (installProcess.ExitCode == ExitCodeRebootRequired)
                {
                    SetupLog.Info(string.Format("Require a reboot for {0} installation.", productName));
                    requireReboot = true;
                }
                else if (installProcess.ExitCode != 0)
                {
                    error = string.Format("Failed to install {0}: {1} exited with {2}.", productName, Path.GetFileName(fileName), installProcess.ExitCode);
                }
            }
            catch (Exception e)
            {
                error = string.Format("Failed to install {0}: {1} could not be started - {2}", productName, fileName, e.Message);
            }

            if (error != null)
            {
                SetupLog.Fatal(error);
            }
            return error;
        }
    }
}
