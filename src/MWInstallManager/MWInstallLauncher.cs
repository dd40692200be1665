using System;
using Microsoft.Win32;
using LANRITOR.Common;
using LANRITOR.Setup;

namespace MWInstallManager
{
    /// <summary>
    /// the registry marks of a DM manual new install that a .NET Framework installation interrupted with a reboot:
    /// the MWInstallLauncher service resumes the install after the reboot, and the Run value starts
    /// "MWInstallManager.exe ShowDmManualInstallResultAfterReboot" at the next logon to show its result
    /// </summary>
    public class MWInstallLauncher
    {
        private const string RunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
        private const string RunValueShowDmManualInstallResultAfterReboot = "ShowDmManualInstallResultAfterReboot";

        /// <summary>
        /// true while the install key still holds the pending reboot (OMNewInstallUI_RebootPending = 1)
        /// </summary>
        public static bool IsRebootPendingFromDotNetInstallation()
        {
            string isRebootNecessary = Utils.ReadRegistryValue(Utils.RegistryRedirectionFor64bitMode(MWProductKey.RegRootKeyInstall), CommonConst.OMNewInstallUI_RebootPending);
            return isRebootNecessary == "1";
        }

        /// <summary>
        /// removes the Run value ShowDmManualInstallResultAfterReboot so that the result is shown only once
        /// </summary>
        public static void DeleteeRunKeyForShowDmManualInstallResultAfterReboot()
        {
            try
            {
                using (RegistryKey regKeyRun = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode(RunKey), true))
                {
                    if (regKeyRun == null)
                    {
                        SetupLog.Warn("DeleteeRunKeyForShowDmManualInstallResultAfterReboot() - Could not find key " + RunKey);
                        return;
                    }

                    if (regKeyRun.GetValue(RunValueShowDmManualInstallResultAfterReboot) != null)
                    {
                        regKeyRun.DeleteValue(RunValueShowDmManualInstallResultAfterReboot);
                        SetupLog.Info("Deleted Run key " + RunValueShowDmManualInstallResultAfterReboot + ".");
                    }
                }
            }
            catch (Exception ex)
            {
                SetupLog.Warn("DeleteeRunKeyForShowDmManualInstallResultAfterReboot() Exception: " + ex);
            }
        }
    }
}
