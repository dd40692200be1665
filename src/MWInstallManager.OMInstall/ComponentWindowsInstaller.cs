/*
 * Installs the Windows Installer 4.5 update using the package chosen for the machine's bitness and
 * Windows version. DownloadUrlKey and PackageFilePath each make their own choice from the same two
 * checks, and both cache their result after the first lookup; Download fetches the package into
 * that path. On Windows 2003, Install runs the package directly as an executable; elsewhere it
 * passes the .msu file to wusa.exe. It then waits up to 30 minutes and sets either the reboot flag
 * or a timeout message.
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
    public class ComponentWindowsInstaller : OMComponent
    {
        bool requireReboot = false;
        string downloadUrlKey;
        string _packagefilePath;

        string productName = "Windows Installer 4.5";

        public ComponentWindowsInstaller(LANRITOR.Common.OMInstall.InstallPreferenceXmlProvider preferenceProvider, InstallSupportXmlProvider installSupportProvider)
            : base(preferenceProvider, installSupportProvider)
        {
        }

        public override void Install(Process installProcess)
        {
            // The log file is used only by the Windows 2003 branch; the wusa branch writes no log.
            string logFile = Path.Combine(SetupLog.GetLanritorSetupLogFileDir(), "WindowsInstaller45Setup.log");

            //Windows Installer 4.5 Redistributable Package and WindowsServer2003-KB942288-v3-x86.exe might require a reboot
            string file = string.Empty;
            string arguments = string.Empty;
            // On Windows 2003 PackageFilePath points to an .exe that runs itself; on any other
            // system it points to an .msu that must be handed to wusa.exe.
            if (RequiredComponentsCommon.IsWindows2003())
            {
                file = PackageFilePath;
                arguments = string.Format("/quiet /norestart /log:\"{0}\"", logFile);
            }
            else
            {
                file = "wusa.exe";
                // wusa takes the quoted .msu path as its first argument, so spaces in PackageRoot
                // are kept intact.
                arguments = string.Format("\"{0}\" /quiet /norestart ", PackageFilePath);
            }

            SetupLog.Info(string.Format("Arguments= {0} ", arguments));
            installProcess.StartInfo.FileName = file;
            installProcess.StartInfo.Arguments = arguments;
            installProcess.StartInfo.CreateNoWindow = true;
            installProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            installProcess.Start();

            // Wait for it to exit, and if it doesn't respond in 30 minutes, move on. 
            bool bExited = installProcess.WaitForExit(1800000);
            
            // The reboot code sets the flag and returns early, skipping the exit-code log line.
            // Any other code, including a failure, is only logged and leaves LastError unset.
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
                // Reached when 1,800,000 ms pass without the process exiting; ExitCode is not read
                // because it is unavailable while the process is running.
                LastError = string.Format(GetInstallResourceManager().GetString("IDS_OMAbortedDueToTimeout"), productName);
                SetupLog.Info(LastError);
            }
        }

        public override bool IsInstallOK()
        {
            return RequiredComponentsCommon.IsWindowsInstallerOK();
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
            return SupportProvider.GetSettingValue(EInstallSupportGroupName.Platform, EInstallSupportProductName.WindowsInstaller, EInstallSupportSettingName.RequiredDiskSpace);
        }

        public override int GetRequiredTimeInSeconds()
        {
            return Convert.ToInt32(SupportProvider.GetSettingValue(EInstallSupportGroupName.Platform, EInstallSupportProductName.WindowsInstaller, EInstallSupportSettingName.RequiredTime));
        }

        public override bool RequireReboot()
        {
            return requireReboot;
        }

        /// <summary>
        /// On 64-bit systems, Vista/2008 and any unmatched version use the W2008OrVista key, and
        /// 2003 uses the W2003 key; 32-bit systems follow the same pattern with the x86 keys. The
        /// initial value already covers the 64-bit fallback, so that branch needs no else. The key
        /// is cached once it is non-empty.
        /// </summary>
        public string DownloadUrlKey
        {
            get
            {
                if (string.IsNullOrEmpty(downloadUrlKey))
                {
                    EInstallSupportSettingName eSettingName = EInstallSupportSettingName.x64DownloadUrlKeyForW2008OrVista;
                    if (System.Environment.Is64BitOperatingSystem)
                    {
                        if (RequiredComponentsCommon.IsWindows2008OrVista())
                        {
                            eSettingName = EInstallSupportSettingName.x64DownloadUrlKeyForW2008OrVista;
                        }
                        else if (RequiredComponentsCommon.IsWindows2003())
                        {
                            eSettingName = EInstallSupportSettingName.x64DownloadUrlKeyForW2003;
                        }
                    }
                    else
                    {
                        if (RequiredComponentsCommon.IsWindows2008OrVista())
                        {
                            eSettingName = EInstallSupportSettingName.x86DownloadUrlKeyForW2008OrVista;
                        }
                        else if (RequiredComponentsCommon.IsWindows2003())
                        {
                            eSettingName = EInstallSupportSettingName.x86DownloadUrlKeyForW2003;
                        }
                        else
                        {
                            eSettingName = EInstallSupportSettingName.x86DownloadUrlKeyForW2008OrVista;
                        }
                    }

                    downloadUrlKey = SupportProvider.GetSettingValue(EInstallSupportGroupName.Platform, EInstallSupportProductName.WindowsInstaller, eSettingName);
                }

                return downloadUrlKey;
            }
        }

        /// <summary>
        /// For example, 32-bit Windows 2003 gives
        /// PackageRoot\x86\WindowsServer2003-KB942288-v4-x86.exe, and 64-bit Vista/2008 gives
        /// PackageRoot\x64\Windows6.0-KB942288-v2-x64.msu. The .exe versus .msu choice matches the
        /// branches in Install.
        /// </summary>
        public string PackageFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_packagefilePath))
                {
                    _packagefilePath = PackageRoot;
                    if (System.Environment.Is64BitOperatingSystem)
                    {
                        _packagefilePath = Path.Combine(_packagefilePath, @"x64");

                        if (RequiredComponentsCommon.IsWindows2008OrVista())
                        {
                            _packagefilePath = Path.Combine(_packagefilePath, "Windows6.0-KB942288-v2-x64.msu");
                        }
                        else if (RequiredComponentsCommon.IsWindows2003())
                        {
                            _packagefilePath = Path.Combine(_packagefilePath, "WindowsServer2003-KB942288-v4-x64.exe");
                        }
                        else
                        {
                            //We shouldn't get here. Just use win2008 64-bit in case anything happened
                            _packagefilePath = Path.Combine(_packagefilePath, "Windows6.0-KB942288-v2-x64.msu");
                        }
                    }
                    else
                    {
                        _packagefilePath = Path.Combine(_packagefilePath, @"x86");
                        if (RequiredComponentsCommon.IsWindows2008OrVista())
                        {
                            _packagefilePath = Path.Combine(_packagefilePath, "Windows6.0-KB942288-v2-x86.msu");
                        }
                        else if (RequiredComponentsCommon.IsWindows2003())
                        {
                            _packagefilePath = Path.Combine(_packagefilePath, "WindowsServer2003-KB942288-v4-x86.exe");
                        }
                        else
                        {
                            //We shouldn't get here. Just use win2008 32-bit in case anything happened
                            _packagefilePath = Path.Combine(_packagefilePath, "Windows6.0-KB942288-v2-x86.msu");
                        }
                    }
                }

                // The path is cached after the first build, but CreatePath runs on every access.
                CreatePath(_packagefilePath);

                return _packagefilePath;
            }
        }
    }
}
