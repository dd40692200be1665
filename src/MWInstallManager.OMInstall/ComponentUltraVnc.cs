/*
 * Deploys UltraVNC by extracting a zip package into bin\MWUltraVnc under the install path and
 * copying two VBScript files there; no installer process is run. IsUltraVncOK compares the file
 * version of winvnc.exe with ConfigurationHelper.RequiredUltraVncVersion. DownloadAndInstall
 * builds a component from freshly created providers, downloads the package and then installs it,
 * logging errors instead of throwing them. UltraVncPath is static and cached, so every instance
 * shares one target folder.
 */
using System;
using System.Linq;

using LANRITOR.Setup;
using LANRITOR.Common.OMInstall;
using Midalin.MW.Install.Business.Component;
using System.IO;
using System.Diagnostics;
using LANRITOR.Common;
using Midalin.MW.Install.Business;

namespace MWInstallManager.OMInstall
{
    public class ComponentUltraVnc : OMComponent
    {
        bool requireReboot = false;
        string downloadUrlKey;
        string _packagefilePath;
        /// <summary>
        /// Static, so the resolved folder is shared by all instances and by the static helpers.
        /// </summary>
        static string _ultraVncPath;

        string productName = "UltraVNC";

        public ComponentUltraVnc(InstallPreferenceXmlProvider preferenceProvider, InstallSupportXmlProvider installSupportProvider)
            : base(preferenceProvider, installSupportProvider)
        {
        }

        public static string DefaultDestinationFolder
        {
            get { return string.Empty; }
        }

        public override bool Configure()
        {
            return true;
        }

        public override void Install(Process installProcess)
        {
            // Creates the target folder first so the extraction below has somewhere to write.
            if (!Directory.Exists(UltraVncPath))
            {
                Directory.CreateDirectory(UltraVncPath);
                SetupLog.Info("Created UltraVnc path: " + UltraVncPath);
            }

            Unzip.Unzip_zip(PackageFilePath, UltraVncPath);

            // Runs after extraction, and the copies overwrite, so these scripts replace any files
            // with the same names that came from the zip.
            CopyMWScriptFilesToUltraVNC();
        }

        public override bool IsInstallOK()
        {
            return IsUltraVncOK();
        }

        public static bool IsUltraVncOK()
        {
            string ultraVncVersion = GetUltraVncVersion();
            SetupLog.Info("Existing UltraVnc version: " + ultraVncVersion);
            return (!string.IsNullOrEmpty(ultraVncVersion)
                && new Version(ConfigurationHelper.RequiredUltraVncVersion).Equals(new Version(ultraVncVersion)));  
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
            return SupportProvider.GetSettingValue(EInstallSupportGroupName.MiscellaneousComponents, EInstallSupportProductName.UltraVNC, EInstallSupportSettingName.RequiredDiskSpace);
        }

        public override int GetRequiredTimeInSeconds()
        {
            return Convert.ToInt32(SupportProvider.GetSettingValue(EInstallSupportGroupName.MiscellaneousComponents, EInstallSupportProductName.UltraVNC, EInstallSupportSettingName.RequiredTime));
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
                    EInstallSupportSettingName eSettingName = EInstallSupportSettingName.x64DownloadUrlKey;
                    if (!(Utils.Is64Bit()))
                    {
                        eSettingName = EInstallSupportSettingName.x86DownloadUrlKey;
                    }

                    downloadUrlKey = SupportProvider.GetSettingValue(EInstallSupportGroupName.MiscellaneousComponents, EInstallSupportProductName.UltraVNC, eSettingName);
                }

                return downloadUrlKey;
            }
        }

        protected string PackageFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_packagefilePath))
                {
                    _packagefilePath = PackageRoot;
                    // A single zip is used without a bitness subfolder, even though DownloadUrlKey
                    // picks an x64 or x86 key.
                    _packagefilePath = Path.Combine(_packagefilePath, "winvnc_1.2.1.2.zip");
                }

                CreatePath(_packagefilePath);

                return _packagefilePath;
            }
        }
        static string UltraVncPath
        {
            get
            {
                if (string.IsNullOrEmpty(_ultraVncPath))
                {
                    _ultraVncPath = Utils.GetOMInstallPath();
                    // For example, an install path of C:\OM gives C:\OM\bin\MWUltraVnc.
                    _ultraVncPath = Path.Combine(_ultraVncPath, @"bin\MWUltraVnc");
                }
                return _ultraVncPath;
            }
        }

        /// <summary>
        /// Returns null when winvnc.exe is absent, which IsUltraVncOK treats as not installed.
        /// </summary>
        public static string GetUltraVncVersion()
        {
            string exe = Path.Combine(UltraVncPath, "winvnc.exe");
            if (File.Exists(exe))
            {
                return FileVersionInfo.GetVersionInfo(exe).FileVersion;
            }
            return null;
        }

        /// <summary>
        /// A failed download returns before Install runs. The Process passed to Install is never
        /// started, because this component's Install does not use it.
        /// </summary>
        public static void DownloadAndInstall()
        {
            try
            {
                ComponentUltraVnc ultravnc = new ComponentUltraVnc(MWComponent.CreatePreferenceProvider(), MWComponent.CreateSupportProvider());
                if (!ultravnc.Download())
                {
                    return;
                }

                Process installerProcess = new Process();
                ultravnc.Install(installerProcess);
            }
            catch (Exception e)
            {
                SetupLog.Fatal(string.Format("UltraVNC - DownloadAndInstall() exception: {0}", e.ToString()));
            }
        }

        /// <summary>
        /// Copies the script files from the bin folder of the OM install folder to the UltraVNC install folder
        /// </summary>
        public static void CopyMWScriptFilesToUltraVNC()
        {
            try
            {
                // The scripts are taken from the bin folder directly under the install path, one
                // level above the UltraVNC folder.
                string omBinFolder = Path.Combine(Utils.GetOMInstallPath(), "bin");

                //copy InstallVNC.vbs
                string fileName = "InstallVNC.vbs";
                File.Copy(Path.Combine(omBinFolder, fileName), Path.Combine(UltraVncPath, fileName), true);
                SetupLog.Info(string.Format("Copied {0} to {1}", fileName, UltraVncPath));

                //copy UnInstallVNC.vbs
                fileName = "UnInstallVNC.vbs";
                File.Copy(Path.Combine(omBinFolder, fileName), Path.Combine(UltraVncPath, fileName), true);
                SetupLog.Info(string.Format("Copied {0} to {1}", fileName, UltraVncPath));
            }
            catch (Exception e)
            {
                SetupLog.Fatal(string.Format("UltraVNC - CopyMWScriptFilesToUltraVNC() exception: {0}", e.ToString()));
            }
        }
    }
}
