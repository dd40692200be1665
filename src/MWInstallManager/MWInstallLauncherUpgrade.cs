using System;
using System.IO;
using LANRITOR.Setup;
using Midalin.MW.Install.Business;

namespace MWInstallManager
{
    /// <summary>
    /// the MWInstallLauncher service (MWInstallLauncher.exe beside the installer) resumes an install after a reboot
    /// </summary>
    public static class MWInstallLauncherUpgrade
    {
        /// <summary>
        /// installs the service to start with Windows; true when it is there
        /// </summary>
        public static bool InstallMWInstallLauncher()
        {
            string name = CommonConst.ServiceNameMWInstallLauncher;
            // An existing service counts as installed as it is; its binary path and start type are
            // not checked or updated.
            if (SetupHelper.DoesWindowServiceExist(name))
            {
                SetupLog.Info(name + " is already installed.");
                return true;
            }

            string exe = Path.Combine(SetupHelper.GetCurrentDir(), CommonConst.ProcessNameMWInstallLauncher + ".exe");
            if (!File.Exists(exe))
            {
                SetupLog.Fatal("Could not find " + exe);
                return false;
            }
            try
            {
                // sc.exe needs the space after "binPath=" and "start="; the quotes keep an
                // installer folder containing spaces in one argument.
                SetupHelper.StartHiddenProcess("sc.exe", string.Format("create {0} binPath= \"{1}\" start= auto", name, exe), SetupHelper.GetCurrentDir());
            }
            catch (Exception ex)
            {
                SetupLog.Fatal("Failed to install " + name + ": " + ex.Message);
                return false;
            }
            // The exit code of sc.exe is not read, so the install counts as done only if the
            // service exists afterwards.
            return SetupHelper.DoesWindowServiceExist(name);
        }
    }
}
