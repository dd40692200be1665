/*
 * Installs a support-tools MSI from a zip package on Windows 2003 and treats every other system as
 * already satisfied. Download fetches the zip only on Windows 2003. Install extracts the zip next
 * to itself, runs msiexec on the extracted suptools.msi with a log file in the setup log folder,
 * and records either a reboot flag or a timeout message. IsInstallOK looks for httpcfg.exe in two
 * locations on Windows 2003 and returns true on any other system.
 */
using System;
using System.Text;

using Midalin.MW.Install.Business.Component;
using System.Diagnostics;
using LANRITOR.Setup;
using System.IO;
using LANRITOR.Common;
using Midalin.MW.Install.Business;

namespace MWInstallManager.OMInstall
{
    public class ComponentSupportTools : OMComponent
    {
        bool requireReboot = false;
        string downloadUrlKey;
        string _packagefilePath;

        string productName = "Windows 2003 Support Tools";

        public ComponentSupportTools(LANRITOR.Common.OMInstall.InstallPreferenceXmlProvider preferenceProvider, InstallSupportXmlProvider installSupportProvider)
            : base(preferenceProvider, installSupportProvider)
        {
        }

        public override void Install(Process installProcess)
        {
            SetupLog.Info("Installing Window 2003 Support Tools, which contains httpcfg.exe. httpcfg.exe is used to configure a self-hosted WPF service.");
            // The zip is extracted into its own folder, so suptools.msi ends up beside
            // suptools.zip under PackageRoot\x86.
            string toolsFilePath = Path.GetDirectoryName(PackageFilePath);

            // Extraction happens before the OS check, so on systems other than Windows 2003
            // Install still unzips the package but starts no process.
            Unzip.Unzip_zip(PackageFilePath, toolsFilePath);

            string file = string.Empty;
            string arguments = string.Empty;
            if (RequiredComponentsCommon.IsWindows2003())
            {
                file = "msiexec.exe";
                // For example: /i "<folder>\suptools.msi" /quiet /norestart /log "<setup log
                // dir>\Windows2003SupportToolsSetup.log". The quotes keep paths with spaces
                // intact.
                arguments = string.Format("/i \"{0}\" /quiet /norestart /log \"{1}\"", Path.Combine(toolsFilePath, "suptools.msi"), Path.Combine(SetupLog.GetLanritorSetupLogFileDir(), "Windows2003SupportToolsSetup.log"));

                SetupLog.Info(string.Format("Install Support Tools arguments= {0} ", arguments));
                installProcess.StartInfo.FileName = file;
                installProcess.StartInfo.Arguments = arguments;
                // UseShellExecute is false, which starts msiexec directly and lets CreateNoWindow
                // take effect.
                installProcess.StartInfo.UseShellExecute = false;
                installProcess.StartInfo.CreateNoWindow = true;
                installProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                installProcess.Start();

                // Wait for it to exit, and if it doesn't respond in 5 minutes, move on. 
                bool bExited = installProcess.WaitForExit(300000);
                
                // The reboot code sets the flag and returns early, so it never reaches the
                // exit-code log line. Any other code, including a failure, is only logged and
                // leaves LastError unset.
                if (bExited)
                {
                    //3010 = Require a reboot.
                    if (installProcess.ExitCode == WindowsSetupProgram.ExitCodeRebootRequired)
                    {
                        SetupLog.Info(string.Format("Require a reboot for {0} installation.", productName));
                        requireReboot = true;
                        return;
                    }

                    SetupLog.Info(string.Format("{0} installation ExitCode = {1} ", productName, installProcess.ExitCode.ToString()));

                }
                else
                {
                    // Reached when 300,000 ms pass without the process exiting; ExitCode is not
                    // read because it is unavailable while the process is running.
                    LastError = string.Format(GetInstallResourceManager().GetString("IDS_OMAbortedDueToTimeout"), productName);
                    SetupLog.Info(LastError);
                }
            }
        }

        public override bool IsInstallOK()
        {
            // Returned only on Windows 2003 when httpcfg.exe is found neither in the 32-bit system
            // folder nor in ProgramFiles\Support Tools.
            bool isOK = false;
            if (RequiredComponentsCommon.IsWindows2003())
            {
                //It is either in windows\system32 or "C:\Program Files\Support Tools"
                if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), "httpcfg.exe")))
                {
                    return true;
                }
                else if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Support Tools\httpcfg.exe")))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }

            return isOK;
        }

        public override bool Configure()
        {
            return true;
        }

        public override bool Download()
        {
            // Defaults to true, so on systems other than Windows 2003 nothing is downloaded and
            // the step counts as successful.
            bool bDownload = true;
            if (RequiredComponentsCommon.IsWindows2003())
            {
                bDownload = DownloadPackage(PackageFilePath, DownloadUrlKey);
            }
            return bDownload;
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
            return SupportProvider.GetSettingValue(EInstallSupportGroupName.MiscellaneousComponents, EInstallSupportProductName.SupportTools, EInstallSupportSettingName.RequiredDiskSpace);
        }

        public override int GetRequiredTimeInSeconds()
        {
            return Convert.ToInt32(SupportProvider.GetSettingValue(EInstallSupportGroupName.MiscellaneousComponents, EInstallSupportProductName.SupportTools, EInstallSupportSettingName.RequiredTime));
        }

        public override bool RequireReboot()
        {
            return requireReboot;
        }

        public string DownloadUrlKey
        {
            get
            {
                if (string.IsNullOrEmpty(downloadUrlKey))
                {
                    // Only the x86 key is ever used, regardless of the machine's bitness.
                    EInstallSupportSettingName eSettingName = EInstallSupportSettingName.x86DownloadUrlKey;
                    downloadUrlKey = SupportProvider.GetSettingValue(EInstallSupportGroupName.MiscellaneousComponents, EInstallSupportProductName.SupportTools, eSettingName);
                }

                return downloadUrlKey;
            }
        }

        /// <summary>
        /// The path is always PackageRoot\x86\suptools.zip; it is cached, but CreatePath runs on
        /// every access.
        /// </summary>
        protected string PackageFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_packagefilePath))
                {
                    _packagefilePath = PackageRoot;
                    _packagefilePath = Path.Combine(_packagefilePath, @"x86");
                    _packagefilePath = Path.Combine(_packagefilePath, "suptools.zip");
                }

                CreatePath(_packagefilePath);

                return _packagefilePath;
            }
        }
    }
}
