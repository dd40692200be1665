/*
 * Installs the Group Policy Management Console as one MWComponent. Download fetches the package
 * only on a workstation. Install picks the installer program by OS kind and version and records
 * any error text in LastError. IsInstallOK asks DetectGpmcInstallationStatus whether the console
 * is present. RequireReboot reports the flag set by the chosen program, so it means something only
 * after Install has run. Disk space, time and the download key come from the install-support
 * settings, and the key and package path are built on first use and then kept.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using LANRITOR.Common;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;

namespace Midalin.MW.Install.Business.Component
{
    /// <summary>
    /// the Group Policy Management Console the Onsite Manager uses on a domain: a Windows feature on a server
    /// (dism from Windows Server 2012, ServerManagerCmd before), the Remote Server Administration Tools package on a workstation
    /// </summary>
    public class ComponentGpmc : MWComponent
    {
        private string productName = "Group Policy Management Console";
        /// <summary>
        /// Set by WindowsSetupProgram.Run during Install; false before that.
        /// </summary>
        private bool requireReboot;
        private string downloadUrlKey;
        /// <summary>
        /// Cached path of the .msu package, built from PackageRoot and the processor width.
        /// </summary>
        private string _packageFilePath;

        public ComponentGpmc(InstallPreferenceXmlProvider preferenceProvider, InstallSupportXmlProvider installSupportProvider)
            : base(preferenceProvider, installSupportProvider)
        {
        }

        /// <summary>
        /// the computer is a member of a domain (WMI Win32_ComputerSystem.PartOfDomain); false, logged, when WMI can't tell
        /// </summary>
        public static bool IsPartOfDomain()
        {
            try
            {
                // The flag of the first returned computer object is used, and an empty result set
                // falls through to false.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT PartOfDomain FROM Win32_ComputerSystem"))
                {
                    foreach (ManagementBaseObject computer in searcher.Get())
                    {
                        return (bool)computer["PartOfDomain"];
                    }
                }
            }
            catch (Exception e)
            {
                SetupLog.Warn("IsPartOfDomain() failed: " + e.Message);
            }
            return false;
        }

        public override void Install(Process installProcess)
        {
            string error;
            string strError;
            // strError is not used here; only the return value of IsWorkStation picks the branch.
            if (OSVersionHelper.IsWorkStation(out strError))
            {
                // wusa installs the .msu at PackageFilePath quietly and without restarting. The
                // path is quoted so that a path with spaces stays one argument.
                error = WindowsSetupProgram.Run(installProcess, WindowsSetupProgram.SystemPath("wusa.exe"),
                    string.Format("\"{0}\" /quiet /norestart", PackageFilePath), productName, out requireReboot);
            }
            else if (RequiredComponentsCommon.IsOSVersionAbove62())
            {
                // /All also enables the parent features the console depends on, and /NoRestart
                // leaves the reboot to the caller through requireReboot.
                error = WindowsSetupProgram.Run(installProcess, WindowsSetupProgram.SystemPath("dism.exe"),
                    "/Online /Enable-Feature /FeatureName:GroupPolicy-ServerManagement-Tools-UI /All /Quiet /NoRestart", productName, out requireReboot);
            }
            else
            {
                error = WindowsSetupProgram.Run(installProcess, WindowsSetupProgram.SystemPath("ServerManagerCmd.exe"),
                    "-install GPMC", productName, out requireReboot);
            }
            // A null error means success, and LastError then keeps whatever it held before.
            if (error != null)
            {
                LastError = error;
            }
        }

        public override bool IsInstallOK()
        {
            return DetectGpmcInstallationStatus.IsGpmcOK();
        }

        public override bool Configure()
        {
            // Nothing is set up after the install, so this step always succeeds.
            return true;
        }

        /// <summary>
        /// a workstation gets the console with the Remote Server Administration Tools package; a server has it as a feature
        /// </summary>
        public override bool Download()
        {
            string strError;
            if (!OSVersionHelper.IsWorkStation(out strError))
            {
                return true;
            }
            // The package is saved at PackageFilePath, the same path Install later hands to wusa.
            return DownloadPackage(PackageFilePath, DownloadUrlKey);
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
            // Null, because the console is a Windows component with no install folder of its own.
            return null;
        }

        public override string GetRequiredDiskSpace()
        {
            return SupportProvider.GetSettingValue(EInstallSupportGroupName.WindowsFeatureComponent, EInstallSupportProductName.Gpmc, EInstallSupportSettingName.RequiredDiskSpaceInKB);
        }

        public override int GetRequiredTimeInSeconds()
        {
            // Convert.ToInt32 gives 0 for a null setting and throws on a non-numeric one.
            return Convert.ToInt32(SupportProvider.GetSettingValue(EInstallSupportGroupName.WindowsFeatureComponent, EInstallSupportProductName.Gpmc, EInstallSupportSettingName.RequiredTimeInSeconds));
        }

        public override bool RequireReboot()
        {
            return requireReboot;
        }

        private string DownloadUrlKey
        {
            get
            {
                // The lookup repeats while the value is empty, since only a non-empty value is
                // kept.
                if (string.IsNullOrEmpty(downloadUrlKey))
                {
                    // The key depends on the processor width; for example, a 64-bit Windows reads
                    // the x64 key.
                    EInstallSupportSettingName eSettingName = Utils.Is64Bit() ? EInstallSupportSettingName.x64DownloadUrlKey : EInstallSupportSettingName.x86DownloadUrlKey;
                    downloadUrlKey = SupportProvider.GetSettingValue(EInstallSupportGroupName.WindowsFeatureComponent, EInstallSupportProductName.Gpmc, eSettingName);
                }
                return downloadUrlKey;
            }
        }

        private string PackageFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_packageFilePath))
                {
                    _packageFilePath = Utils.Is64Bit()
                        ? Path.Combine(Path.Combine(PackageRoot, "x64"), "Windows6.1-KB958830-x64-RefreshPkg.msu")
                        : Path.Combine(Path.Combine(PackageRoot, "x86"), "Windows6.1-KB958830-x86-RefreshPkg.msu");
                }
                // CreatePath is called on every read, not only when the path is first built.
                CreatePath(_packageFilePath);
                return _packageFilePath;
            }
        }
    }
}
