/*
 * Installs .NET Framework 3.5 SP1 through the MWComponent steps. Where it is a Windows feature,
 * Install runs dism and Download does nothing; on older systems, Download fetches dotnetfx35.exe
 * into the package folder and Install runs it quietly. Install keeps any error for GetLastError
 * and the reboot flag for RequireReboot. IsInstallOK picks its check by OS version, and disk space
 * and install time come from the install support settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using Midalin.MW.Install.Business;
using Midalin.MW.Install.Business.Component;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;

namespace Midalin.MW.OMInstall.Business35.Component
{
    /// <summary>
    /// .NET Framework 3.5 SP1, which SQL Server Management Studio needs: the Windows feature NetFx3 (dism) from Windows 7 /
    /// Server 2008 R2 on, the dotnetfx35.exe package before
    /// </summary>
    public class ComponentDotNet35 : MWComponent
    {
        private string productName = "Microsoft .NET Framework 3.5 SP1";
        private bool requireReboot;
        private string _packageFilePath;

        public ComponentDotNet35(InstallPreferenceXmlProvider preferenceProvider, InstallSupportXmlProvider installSupportProvider)
            : base(preferenceProvider, installSupportProvider)
        {
        }

        public override void Install(Process installProcess)
        {
            string error;
            if (IsWindowsFeature)
            {
                // dism knows /All (enable the parent features too) from Windows 8 / Server 2012 on
                string arguments = "/Online /Enable-Feature /FeatureName:NetFx3 " + (RequiredComponentsCommon.IsOSVersionAbove62() ? "/All " : "") + "/Quiet /NoRestart";
                // Run returns null on success. A non-null string is kept as LastError, and
                // requireReboot, being an out argument, is assigned either way.
                error = WindowsSetupProgram.Run(installProcess, WindowsSetupProgram.SystemPath("dism.exe"), arguments, productName, out requireReboot);
            }
            else
            {
                // Runs the same package path that Download filled, so on this branch Download must
                // run first.
                error = WindowsSetupProgram.Run(installProcess, PackageFilePath, "/q /norestart", productName, out requireReboot);
            }
            if (error != null)
            {
                LastError = error;
            }
        }

        public override bool IsInstallOK()
        {
            // Windows 8 / Server 2012 and later use a different check from earlier systems.
            if (RequiredComponentsCommon.IsOSVersionAbove62())
            {
                return CheckDotNetVersion.IsDotNet35P1OKOnOSVersionAbove62();
            }
            return CheckDotNetVersion.IsDotNet35P1OK();
        }

        public override bool Configure()
        {
            return true;
        }

        public override bool Download()
        {
            if (IsWindowsFeature)
            {
                return true;
            }
            // The download URL is read from the install support settings. The file is saved at
            // PackageFilePath, which Install then runs.
            return DownloadPackage(PackageFilePath, SupportProvider.GetSettingValue(EInstallSupportGroupName.DOT_NET, EInstallSupportProductName.DOT_NET_35, EInstallSupportSettingName.DownloadUrl));
        }

        public override string GetLastError()
        {
            return LastError;
        }

        /// <summary>
        /// Stays null until an Install fails, so GetLastError returns null after a clean run.
        /// </summary>
        private string LastError { get; set; }

        public override string GetProductName()
        {
            return productName;
        }

        public override string GetDestinationFolder()
        {
            // Nothing is installed into a chosen folder, so there is no folder to report.
            return null;
        }

        public override string GetRequiredDiskSpace()
        {
            return SupportProvider.GetSettingValue(EInstallSupportGroupName.DOT_NET, EInstallSupportProductName.DOT_NET_35, EInstallSupportSettingName.DISK_SPACE);
        }

        public override int GetRequiredTimeInSeconds()
        {
            // Convert.ToInt32 gives 0 for a null setting and throws on non-numeric text.
            return Convert.ToInt32(SupportProvider.GetSettingValue(EInstallSupportGroupName.DOT_NET, EInstallSupportProductName.DOT_NET_35, EInstallSupportSettingName.AVERAGE_INSTALL_TIME));
        }

        public override bool RequireReboot()
        {
            return requireReboot;
        }

        // Windows 7 / Server 2008 R2 (6.1) and later carry .NET 3.5 as a feature
        private static bool IsWindowsFeature
        {
            get { return RequiredComponentsCommon.IsOSVersionAbove6() && !RequiredComponentsCommon.IsWindows2008OrVista(); }
        }

        private string PackageFilePath
        {
            get
            {
                // The path is built once and cached, but CreatePath is still called on every read.
                if (string.IsNullOrEmpty(_packageFilePath))
                {
                    _packageFilePath = Path.Combine(PackageRoot, "dotnetfx35.exe");
                }
                CreatePath(_packageFilePath);
                return _packageFilePath;
            }
        }
    }
}
