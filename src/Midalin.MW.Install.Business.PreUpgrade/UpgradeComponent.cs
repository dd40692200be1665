using System;
using System.Diagnostics;
using Midalin.MW.Install.Business.Component;
using Midalin.MW.OMInstall.Business35.Component;
using MWInstallManager.OMInstall;
using LANRITOR.Setup;

namespace Midalin.MW.Install.Business.PreUpgrade
{
    /// <summary>
    /// the components an upgrade brings up to date: WinRM and the Group Policy Management Console for an Onsite Manager,
    /// UltraVNC
    /// </summary>
    public class UpgradeComponent
    {
        private readonly string productVersionBeforeUpgrade;
        private readonly bool isDM;

        public UpgradeComponent(string productVersionBeforeUpgrade, bool isDM)
        {
            this.productVersionBeforeUpgrade = productVersionBeforeUpgrade;
            this.isDM = isDM;
        }

        public bool RequireRebootByGpmc { get; private set; }

        public bool GpmcInstallFailed { get; private set; }

        public string FriendlyError { get; private set; }

        /// <summary>
        /// enables WinRM when it is missing and configures it; a Device Manager upgrade has no use for it
        /// </summary>
        public void HandleWSMan()
        {
            // The DM upgrade leaves WinRM alone.
            if (isDM)
            {
                SetupLog.Info("WSMan is not handled in a DM upgrade.");
                return;
            }
            try
            {
                ComponentWSMan wsMan = new ComponentWSMan(MWComponent.CreatePreferenceProvider(), MWComponent.CreateSupportProvider());
                // WinRM is installed only when missing, but Configure runs in both cases.
                if (!wsMan.IsInstallOK())
                {
                    SetupLog.Info(string.Format("Installing WSMan, upgrading from {0}", productVersionBeforeUpgrade));
                    using (Process process = new Process())
                    {
                        wsMan.Install(process);
                    }
                }
                wsMan.Configure();
                if (wsMan.RequireReboot())
                {
                    SetupLog.Info("WSMan requires a reboot.");
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged, so the upgrade carries on without WinRM.
                SetupLog.Fatal("HandleWSMan() exception: " + e.ToString());
            }
        }

        /// <summary>
        /// installs the Group Policy Management Console; when it is no integral part of the upgrade, its failure only
        /// asks for a manual installation (Bug #37179)
        /// </summary>
        public void InstallGpmc(bool isIntegral)
        {
            if (isDM)
            {
                SetupLog.Info("GPMC is not installed in a DM upgrade.");
                return;
            }
            // This is created outside the try, so its state can still be read after a failed
            // download or install.
            ComponentGpmc gpmc = new ComponentGpmc(MWComponent.CreatePreferenceProvider(), MWComponent.CreateSupportProvider());
            try
            {
                if (gpmc.Download())
                {
                    using (Process process = new Process())
                    {
                        gpmc.Install(process);
                    }
                }
            }
            catch (Exception e)
            {
                SetupLog.Fatal("InstallGpmc() exception: " + e.ToString());
            }

            // This is read even after an exception. A pending reboot counts as no failure, since
            // IsInstallOK can be false until Windows restarts.
            RequireRebootByGpmc = gpmc.RequireReboot();
            if (RequireRebootByGpmc || gpmc.IsInstallOK())
            {
                return;
            }

            // This is set whether or not GPMC is integral; isIntegral only picks Fatal or Warn and
            // the wording of FriendlyError.
            GpmcInstallFailed = true;
            string error = gpmc.GetLastError() ?? "";
            if (isIntegral)
            {
                FriendlyError = string.Format("Failed to install {0}. {1}", gpmc.GetProductName(), error);
                SetupLog.Fatal(FriendlyError);
            }
            else
            {
                FriendlyError = string.Format("{0} could not be installed; please install it manually. {1}", gpmc.GetProductName(), error);
                SetupLog.Warn(FriendlyError);
            }
        }

        /// <summary>
        /// installs UltraVNC again when the one installed is not the version this release needs
        /// </summary>
        public void HandleUltraVnc()
        {
            try
            {
                if (ComponentUltraVnc.IsUltraVncOK())
                {
                    SetupLog.Info("UltraVNC is up to date.");
                    return;
                }
                // Reached when UltraVNC is missing as well as when it has another version;
                // exceptions are only logged.
                ComponentUltraVnc.DownloadAndInstall();
            }
            catch (Exception e)
            {
                SetupLog.Fatal("HandleUltraVnc() exception: " + e.ToString());
            }
        }
    }
}
