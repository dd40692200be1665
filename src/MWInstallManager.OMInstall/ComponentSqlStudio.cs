/*
 * Installs SQL Server Management Studio without user interaction from a downloaded setup package
 * chosen for the platform. Download places the package at PackageFilePath using the key from
 * DownloadUrlKey. Install runs the package with fixed arguments, waits up to 45 minutes, and then
 * either sets the reboot flag read by RequireReboot or stores a timeout message for GetLastError.
 * This component installs no instance, so GetDestinationFolder returns null.
 */
using System;
using System.Text;

using Midalin.MW.Install.Business.Component;
using LANRITOR.Common.OMInstall;
using System.Diagnostics;
using LANRITOR.Setup;
using System.IO;
using LANRITOR.Common;
using Midalin.MW.Install.Business;
using System.Security.Principal;
using Microsoft.Win32;

namespace MWInstallManager.OMInstall
{
    public class ComponentSqlStudio : OMComponent
    {
        bool requireReboot = false;
        string downloadUrlKey;
        string _packagefilePath;
        string productName = "Microsoft SQL Server 2014 Management Studio Express";

        public ComponentSqlStudio(InstallPreferenceXmlProvider preferenceProvider, InstallSupportXmlProvider installSupportProvider)
            : base(preferenceProvider, installSupportProvider)
        {
        }

        public override void Install(Process installProcess)
        {
            // Only the SSMS feature is requested, so no instance, account or folder values are
            // passed, and the arguments carry no password to mask in the log line below.
            string arguments = "/Q /ACTION=Install /FEATURES=SSMS /IAcceptSQLServerLicenseTerms=true /HIDECONSOLE=true /ENU";
            SetupLog.Info(string.Format("Arguments= {0} ", arguments));
            installProcess.StartInfo.FileName = PackageFilePath;
            installProcess.StartInfo.Arguments = arguments;

            installProcess.Start();

            // Wait for it to exit, and if it doesn't respond in 45 minutes, move on. 
            bool bExited = installProcess.WaitForExit(2700000);

            // Exit codes other than the reboot one are only logged, so a failed setup that exits
            // normally leaves LastError unset.
            if (bExited)
            {
                SetupLog.Info(string.Format("{0} installation ExitCode = {1} ", productName, installProcess.ExitCode.ToString()));

                //Reboot pending 
                if (installProcess.ExitCode == -2067919934) //0xC1110002
                {
                    SetupLog.Info(string.Format("Require a reboot for {0} installation.", productName));
                    requireReboot = true;
                }
            }
            else
            {
                // Reached when 2,700,000 ms pass without the process exiting; ExitCode is not read
                // because it is unavailable while the process is still running.
                LastError = string.Format(GetInstallResourceManager().GetString("IDS_OMAbortedDueToTimeout"), productName);
                SetupLog.Info(LastError);
            }
        }

        public override bool IsInstallOK()
        {
            // Success is judged by a separate check, not by the setup exit code.
            return RequiredComponentsCommon.IsSQLExpressManagementStudioOK();
        }

        public override bool Configure()
        {
            return true;
        }

        public override bool Download()
        {
            return DownloadPackage(PackageFilePath, DownloadUrlKey);
        }

        public override string GetLastError()
        {
            return LastError;
        }

        string LastError { get; set; }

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
            return SupportProvider.GetSettingValue(EInstallSupportGroupName.SQLComponent, EInstallSupportProductName.SQLManagementStudio, EInstallSupportSettingName.RequiredDiskSpace);
        }

        public override int GetRequiredTimeInSeconds()
        {
            return Convert.ToInt32(SupportProvider.GetSettingValue(EInstallSupportGroupName.SQLComponent, EInstallSupportProductName.SQLManagementStudio, EInstallSupportSettingName.RequiredTime));
        }

        public override bool RequireReboot()
        {
            return requireReboot;
        }

        /// <summary>
        /// The key is chosen by Utils.Is64Bit and cached once it is non-empty; an empty setting
        /// value is looked up again on the next access.
        /// </summary>
        public string DownloadUrlKey
        {
            get
            {
                if (string.IsNullOrEmpty(downloadUrlKey))
                {
                    EInstallSupportSettingName eSettingName = EInstallSupportSettingName.x64DownloadUrlKey;
                    if (!(Utils.Is64Bit()))
                    {
                        eSettingName = EInstallSupportSettingName.x86DownloadUrlKey;
                    }

                    downloadUrlKey = SupportProvider.GetSettingValue(EInstallSupportGroupName.SQLComponent, EInstallSupportProductName.SQLManagementStudio, eSettingName);
                }

                return downloadUrlKey;
            }
        }

        /// <summary>
        /// Chooses the file by Environment.Is64BitOperatingSystem; on 32-bit it yields
        /// PackageRoot\x86\SQLManagementStudio_x86_ENU.exe. The path is cached, but CreatePath runs
        /// on every access.
        /// </summary>
        protected string PackageFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_packagefilePath))
                {
                    _packagefilePath = PackageRoot;
                    if (System.Environment.Is64BitOperatingSystem)
                    {
                        _packagefilePath = Path.Combine(_packagefilePath, @"x64");
                        _packagefilePath = Path.Combine(_packagefilePath, "SQLManagementStudio_x64_ENU.exe");
                    }
                    else
                    {
                        _packagefilePath = Path.Combine(_packagefilePath, @"x86");
                        _packagefilePath = Path.Combine(_packagefilePath, "SQLManagementStudio_x86_ENU.exe");
                    }
                }

                CreatePath(_packagefilePath);

                return _packagefilePath;
            }
        }
    }
}
