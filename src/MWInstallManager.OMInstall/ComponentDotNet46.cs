/*
 * Downloads, installs and configures Microsoft .NET Framework 4.6 as one setup component. Download
 * fetches the package to PackageFilePath, using a URL from the support settings that depends on
 * whether the machine is 64-bit. Install then runs that package with quiet or prompting arguments
 * and waits for it to finish. It turns the exit code into a reboot flag or a localized LastError,
 * which RequireReboot and GetLastError read back afterwards. Configure registers ASP.NET 4, and
 * disk space and time estimates come from the same support settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Midalin.MW.Install.Business;
using Midalin.MW.Install.Business.Component;
using LANRITOR.Common;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;

namespace MWInstallManager.OMInstall
{
    public class ComponentDotNet46 : OMComponent
    {
        /// <summary>
        /// Builds its preference and support providers from the MWComponent factory methods.
        /// </summary>
        public ComponentDotNet46() : 
            base(MWComponent.CreatePreferenceProvider(), MWComponent.CreateSupportProvider())
        {
        }

        public ComponentDotNet46(InstallPreferenceXmlProvider preferenceProvider, InstallSupportXmlProvider installSupportProvider) :
            base(preferenceProvider, installSupportProvider)
        {
        }

        /// <summary>
        /// Defaults to true through its backing field; setting it to false swaps the quiet
        /// arguments for prompting ones.
        /// </summary>
        public bool SilentInstall
        {
            get { return silentInstall; }
            set { silentInstall = value; }
        }

        public override void Install(Process installProcess)
        {
            // When the package is missing, the method only logs, so LastError keeps its earlier
            // value, which is null if it was never set.
            if (File.Exists(PackageFilePath))
            {
                // Both argument templates hold one {0} placeholder, which string.Format fills with
                // the log path below.
                string commandline = "/q /norestart /log \"{0}\"";
                if (!SilentInstall)
                {
                    commandline = "/promptrestart /log \"{0}\"";
                }

                // The same log path is named in every failure message, so users know where to
                // look.
                string logFile = Path.Combine(SetupLog.GetLanritorSetupLogFileDir(), "DotNet46InstallationLog.html");
                commandline = string.Format(commandline, logFile);
                SetupLog.Info(string.Format("Arguments= {0} ", commandline));

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = PackageFilePath;
                startInfo.Arguments = commandline;

                installProcess.StartInfo = startInfo;
                installProcess.Start();

                // The timeout is in milliseconds: 2,700,000 ms is 45 minutes. A false result means
                // the installer was still running when the wait ended.
                bool exited = installProcess.WaitForExit(2700000);
                if (exited)
                {
                    // A reboot-required exit only sets the flag and leaves LastError unset, so it
                    // is not reported as a failure.
                    if (installProcess.ExitCode == WindowsSetupProgram.ExitCodeRebootRequired)
                    {
                        SetupLog.Info(string.Format("Require a reboot for {0} installation.", this.productName));
                        this.requireReboot = true;
                    }
                    else if (installProcess.ExitCode == 5100)
                    {
                        // The code treats exit code 5100 as unmet system requirements and gives it
                        // its own message.
                        SetupLog.Info(string.Format("System Requirement was not met for installing {0}. Detailed information can be found from {1}.", this.productName, logFile));
                        LastError = String.Format(GetInstallResourceManager().GetString("IDS_SystemRequirementWasNotMet"), this.productName, logFile);
                    }
                    else if (installProcess.ExitCode != 0)
                    {
                        // Any other nonzero code falls here, while 0 leaves LastError untouched.
                        SetupLog.Info(string.Format("{0} installation ExitCode = {1}. Detailed information can be found from {2}", this.productName, installProcess.ExitCode.ToString(), logFile));
                        LastError = String.Format(GetInstallResourceManager().GetString("IDS_FailedToInstallDotNet4"), this.productName, logFile);
                    }
                }
                else
                {
                    LastError = String.Format(GetInstallResourceManager().GetString("IDS_OMAbortedDueToTimeout"), this.productName);
                    SetupLog.Info(LastError);
                    SetupLog.Info(string.Format("Detailed information can be found from {0}", logFile));
                }
            }
            else
            {
                SetupLog.Info(string.Format("File does not exist - {0}", PackageFilePath));
            }
        }

        public override bool IsInstallOK()
        {
            return CheckDotNetVersion.IsDotNet4OKForOM();
        }

        public override bool Configure()
        {
            // success is never changed, so the method returns true whenever RegisterAspNet4
            // returns without throwing.
            bool success = true;
            SetupLog.Info(string.Format("Configuring {0}", this.productName));
            RequiredComponentsCommon.RegisterAspNet4();
            return success;
        }

        public override bool Download()
        {
            return DownloadPackage(PackageFilePath, DownloadUrlKey);
        }

        public override string GetLastError()
        {
            return LastError;
        }

        /// <summary>
        /// Only Install writes this value.
        /// </summary>
        private string LastError { get; set; }

        public override string GetProductName()
        {
            return productName;
        }

        public override string GetDestinationFolder()
        {
            // The component reports no destination folder.
            return null;
        }

        public override string GetRequiredDiskSpace()
        {
            return SupportProvider.GetSettingValue(
                EInstallSupportGroupName.DOT_NET,
                EInstallSupportProductName.DOT_NET_46,
                EInstallSupportSettingName.DISK_SPACE); 
        }

        public override int GetRequiredTimeInSeconds()
        {
            // If the setting is null, Convert.ToInt32 returns 0; if the text is not numeric, it
            // throws a FormatException.
            return System.Convert.ToInt32(SupportProvider.GetSettingValue(
                EInstallSupportGroupName.DOT_NET,
                EInstallSupportProductName.DOT_NET_46,
                EInstallSupportSettingName.AVERAGE_INSTALL_TIME));
        }

        public override bool RequireReboot()
        {
            return requireReboot;
        }

        public string DownloadUrlKey
        {
            get
            {
                // The value is cached after the first non-empty lookup; an empty setting is looked
                // up again on every read.
                if (string.IsNullOrEmpty(downloadUrlKey))
                {
                    // The 64-bit URL key is the default, and the x86 key is used only when
                    // Utils.Is64Bit returns false.
                    EInstallSupportSettingName key = EInstallSupportSettingName.URL_X64;
                    if (!Utils.Is64Bit())
                    {
                        key = EInstallSupportSettingName.URL_X86;
                    }
                    downloadUrlKey = SupportProvider.GetSettingValue(
                        EInstallSupportGroupName.DOT_NET,
                        EInstallSupportProductName.DOT_NET_46,
                        key
                    );
                }
                return downloadUrlKey;
            }
        }

        public string PackageFilePath
        {
            get
            {
                // The combined path is cached, but CreatePath still runs on every read.
                if (string.IsNullOrEmpty(_packageFilePath))
                {
                    _packageFilePath = Path.Combine(PackageRoot, "NDP46-KB3045560-Web.exe");
                }
                CreatePath(_packageFilePath);
                return _packageFilePath;
            }
        }

        /// <summary>
        /// Silent install is on by default, and productName feeds every log and error message.
        /// </summary>
        private bool silentInstall = true;
        private string productName = "Microsoft .NET Framework 4.6";
        private bool requireReboot;
        private string downloadUrlKey;
        string _packageFilePath;
    }
}
