using System;
using LANRITOR.Setup;
using MWInstallManager.OMInstall;
using MWInstallManager.OMInstallUI;

namespace MWInstallManager
{
    /// <summary>
    /// the OM starts of Program.Main: the setup wizard in its three modes, and the OM install manager's work without a window
    /// </summary>
    public class LaunchOMInstall
    {
        /// <summary>
        /// the wizard: an upgrade when an older OM is installed, the appliance install on an OM appliance, else a new install
        /// </summary>
        public static void OMNewInstallUI()
        {
            OMInstallManagerType type = OMInstallManagerType.OMNewInstall;
            if (OmInstallManager.IsOMUpgrade)
            {
                type = OMInstallManagerType.OMManualUpgrade;
            }
            else if (OmInstallManager.IsOMAppliance)
            {
                type = OMInstallManagerType.OMApplianceInstall;
            }

            RunWizard(type);
        }

        public static void OMConfigurationUI()
        {
            RunWizard(OMInstallManagerType.OMConfiguration);
        }

        public static void OMRegistrationUI()
        {
            RunWizard(OMInstallManagerType.OMRegistration);
        }

        /// <summary>
        /// a new install with the settings of InstallPreference.xml, after the wizard's fatal start-up checks
        /// </summary>
        public static void OMSilentNewInstall()
        {
            OmInstallManager installManager = new OmInstallManager(OMInstallManagerType.OMNewInstall);
            installManager.IsSilentOMNewInstall = true;

            string notOkError;
            if (!installManager.OnStartupValidationFatal(out notOkError))
            {
                SetupLog.Fatal("OM silent new install - system requirements not met: " + notOkError);
                return;
            }

            installManager.Install();
            LogResult("OM silent new install", installManager);
        }

        /// <summary>
        /// registers the installed OM again with the Service Center of its configuration
        /// </summary>
        public static void OMSilentRegistration()
        {
            OmInstallManager installManager = new OmInstallManager(OMInstallManagerType.OMRegistration);
            installManager.IsOMSilentRegistration = true;
            installManager.SilentRegisterOM();
            LogResult("OM silent registration", installManager);
        }

        /// <summary>
        /// started by the RunOnce value OMNewInstallAfterReboot: the new install that needed a reboot registers again,
        /// now reporting its install result to the Service Center after the reboot
        /// </summary>
        public static void OMNewInstallAfterReboot()
        {
            OmInstallManager installManager = new OmInstallManager(OMInstallManagerType.OMRegistration);
            installManager.SilentRegisterOM();
            LogResult("OM new install after reboot", installManager);
        }

        private static void RunWizard(OMInstallManagerType type)
        {
            System.Windows.Application application = new System.Windows.Application();
            OmInstallManager installManager = new OmInstallManager(type);
            OMInstallUIViewModel viewModel = new OMInstallUIViewModel(installManager);
            MasterPage mainWindow = new MasterPage();
            mainWindow.DataContext = viewModel;
            application.Run(mainWindow);
        }

        private static void LogResult(string operation, OmInstallManager installManager)
        {
            if (installManager.Succeeded)
            {
                SetupLog.Info(operation + " succeeded.");
                if (installManager.NeedToReboot)
                {
                    SetupLog.Info(operation + " - a reboot is required.");
                }
            }
            else
            {
                SetupLog.Fatal(operation + " failed. " + installManager.FriendlyError);
            }
        }
    }
}
