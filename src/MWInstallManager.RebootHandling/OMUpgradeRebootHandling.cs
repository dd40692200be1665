using System.IO;
using Microsoft.Win32;
using LANRITOR.Common;
using LANRITOR.Setup;
using Midalin.MW.Install.Business;

namespace MWInstallManager.RebootHandling
{
    /// <summary>
    /// An OM upgrade whose GPMC install needs a reboot keeps the MWInstallLauncher service until then: the install key
    /// marks it, and Windows runs "MWInstallManager.exe RemoveMWInstallLauncherRebootPending" once after the reboot.
    /// </summary>
    public static class OMUpgradeRebootHandling
    {
        /// <summary>
        /// The same value name marks the install key and names the RunOnce entry, and AfterReboot
        /// deletes both by this name.
        /// </summary>
        public const string RegKeyRebootPending = "MWInstallLauncherRebootPending";
        public const string RunOnceKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce";

        public static void BeforeReboot()
        {
            SetupHelper.WriteRegistryValue(MWProductKey.RegRootKeyInstall, RegKeyRebootPending, "true");
            using (RegistryKey runOnce = Registry.LocalMachine.CreateSubKey(RunOnceKey))
            {
                // The path is quoted so a space in the install directory doesn't split the command
                // line. The argument is the verb that leads to AfterReboot.
                runOnce.SetValue(RegKeyRebootPending, "\"" + Path.Combine(SetupHelper.GetCurrentDir(), "MWInstallManager.exe") + "\" RemoveMWInstallLauncherRebootPending");
            }
            SetupLog.Info("MWInstallLauncher is removed after the reboot.");
        }

        /// <returns>the exit status: 0 when the pending removal is done or none was pending, 1 when the service stays</returns>
        public static int AfterReboot()
        {
            // Anything but exactly "true", including a missing value, means nothing is pending, so
            // running the command again exits with 0.
            if (SetupHelper.ReadRegistryValue(MWProductKey.RegRootKeyInstall, RegKeyRebootPending) != "true")
            {
                SetupLog.Info("No MWInstallLauncher removal is pending.");
                return 0;
            }

            string strError;
            // A service that no longer exists counts as removed. The uninstall runs only when the
            // service is present, and strError is read only in that case.
            if (SetupHelper.DoesWindowServiceExist(CommonConst.ServiceNameMWInstallLauncher) && !Uninstall.UninstallMWInstallLauncher(out strError))
            {
                SetupLog.Fatal(strError);
                // The marker is left in place, so a later run of the command tries the removal
                // again.
                return 1;
            }

            using (RegistryKey install = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode(MWProductKey.RegRootKeyInstall), true))
            {
                // false: a value that is already gone is not an error.
                install.DeleteValue(RegKeyRebootPending, false);
            }
            using (RegistryKey runOnce = Registry.LocalMachine.OpenSubKey(RunOnceKey, true))
            {
                if (runOnce != null)
                {
                    runOnce.DeleteValue(RegKeyRebootPending, false);
                }
            }
            SetupLog.Info("Removed the pending MWInstallLauncher removal.");
            return 0;
        }
    }
}
