/*
 * Sets up Windows Remote Management through the MWComponent steps. Download has nothing to fetch,
 * Install enables the WinRM IIS extension feature with dism, and Configure runs winrm quickconfig
 * in its own process. IsInstallOK only checks that the WinRM service exists. Errors from Install
 * or Configure are kept for GetLastError.
 */
using System;
using System.Diagnostics;
using Midalin.MW.Install.Business;
using Midalin.MW.Install.Business.Component;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;

namespace Midalin.MW.OMInstall.Business35.Component
{
    /// <summary>
    /// Windows Remote Management (WS-Management), which the Onsite Manager uses to reach the devices: enabled as a Windows
    /// feature by dism (nothing to download) and configured by winrm quickconfig
    /// </summary>
    public class ComponentWSMan : MWComponent
    {
        /// <summary>
        /// IsInstallOK takes the presence of this Windows service as proof that the install worked.
        /// </summary>
        private const string WinRMServiceName = "WinRM";

        private string productName = "Windows Remote Management";
        private bool requireReboot;

        public ComponentWSMan(InstallPreferenceXmlProvider preferenceProvider, InstallSupportXmlProvider installSupportProvider)
            : base(preferenceProvider, installSupportProvider)
        {
        }

        public override void Install(Process installProcess)
        {
            // Install's dism run sets requireReboot. Configure's run writes its reboot flag to a
            // local that is discarded, so only Install can make RequireReboot true.
            string error = WindowsSetupProgram.Run(installProcess, WindowsSetupProgram.SystemPath("dism.exe"),
                "/Online /Enable-Feature /FeatureName:WinRM-IIS-Ext /Quiet /NoRestart", productName, out requireReboot);
            if (error != null)
            {
                LastError = error;
            }
        }

        public override bool IsInstallOK()
        {
            // Only existence is checked; the service is not required to be running.
            return SetupHelper.DoesWindowServiceExist(WinRMServiceName);
        }

        /// <summary>
        /// starts the WinRM service and opens its listener and firewall exception (winrm quickconfig)
        /// </summary>
        public override bool Configure()
        {
            bool reboot;
            string error;
            // Unlike Install, which uses the process the caller passes in, Configure creates its
            // own process and disposes of it here.
            using (Process process = new Process())
            {
                // -quiet suppresses quickconfig's confirmation prompt, so the run needs no user
                // input.
                error = WindowsSetupProgram.Run(process, WindowsSetupProgram.SystemPath("winrm.cmd"), "quickconfig -quiet", productName, out reboot);
            }
            if (error != null)
            {
                LastError = error;
                return false;
            }
            return true;
        }

        public override bool Download()
        {
            return true;
        }

        public override string GetLastError()
        {
            return LastError;
        }

        private string LastError { get; set; }

        public override string GetProductName()
        {
            return productName;
        }

        public override string GetDestinationFolder()
        {
            return null;
        }

        public override string GetRequiredDiskSpace()
        {
            return SupportProvider.GetSettingValue(EInstallSupportGroupName.WindowsFeatureComponent, EInstallSupportProductName.WSMan, EInstallSupportSettingName.RequiredDiskSpaceInKB);
        }

        public override int GetRequiredTimeInSeconds()
        {
            // Convert.ToInt32 gives 0 for a null setting and throws on non-numeric text.
            return Convert.ToInt32(SupportProvider.GetSettingValue(EInstallSupportGroupName.WindowsFeatureComponent, EInstallSupportProductName.WSMan, EInstallSupportSettingName.RequiredTimeInSeconds));
        }

        public override bool RequireReboot()
        {
            return requireReboot;
        }
    }
}
