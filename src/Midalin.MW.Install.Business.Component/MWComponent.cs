using System;
using System.Diagnostics;
using System.IO;
using System.Resources;
using LANRITOR.Common;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;

namespace Midalin.MW.Install.Business.Component
{
    /// <summary>
    /// a component the installer downloads, installs and configures (.NET, SQL Express, UltraVNC, the Onsite Manager ...)
    /// </summary>
    public abstract class MWComponent
    {
        private const string PreferenceXmlFileName = "InstallPreference.xml";
        private const string SupportXmlFileName = "InstallSupport.xml";
        /// <summary>
        /// The timeout handed to every WebDownload this class creates.
        /// </summary>
        private const int DownloadTimeout = 18000000;

        protected MWComponent(InstallPreferenceXmlProvider preferenceProvider, InstallSupportXmlProvider supportProvider)
        {
            PreferenceProvider = preferenceProvider;
            SupportProvider = supportProvider;
        }

        public static InstallPreferenceXmlProvider CreatePreferenceProvider()
        {
            // Both XML files are looked up beside the running installer, not in the working
            // directory.
            return new InstallPreferenceXmlProvider(Path.Combine(Utils.GetCurrentDir(), PreferenceXmlFileName));
        }

        public static InstallSupportXmlProvider CreateSupportProvider()
        {
            return new InstallSupportXmlProvider(Path.Combine(Utils.GetCurrentDir(), SupportXmlFileName));
        }

        protected InstallPreferenceXmlProvider PreferenceProvider { get; private set; }

        protected InstallSupportXmlProvider SupportProvider { get; private set; }

        /// <summary>
        /// true when the user cancelled the component's setup
        /// </summary>
        public bool IsInstallCanceled { get; protected set; }

        /// <summary>
        /// The caller owns the Process it passes in and disposes it after Install returns.
        /// </summary>
        public abstract void Install(Process installProcess);

        public abstract bool IsInstallOK();

        public abstract bool Configure();

        public abstract bool Download();

        public abstract string GetLastError();

        public abstract string GetProductName();

        /// <summary>
        /// the folder the component is installed in; null when it has no folder of its own (it then goes to the system drive)
        /// </summary>
        public abstract string GetDestinationFolder();

        public abstract string GetRequiredDiskSpace();

        public abstract int GetRequiredTimeInSeconds();

        public abstract bool RequireReboot();

        public virtual ResourceManager GetInstallResourceManager()
        {
            return null;
        }

        /// <summary>
        /// the folder of the running installer
        /// </summary>
        protected string CurrentDir
        {
            get { return Utils.GetCurrentDir(); }
        }

        /// <summary>
        /// the folder the component packages are downloaded to
        /// </summary>
        protected string PackageRoot
        {
            get { return Path.Combine(CurrentDir, "Packages"); }
        }

        protected void CreatePath(string filePath)
        {
            // Creates every missing folder above the file and does nothing when they exist; a root
            // path such as "C:\" has no directory name and throws.
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
        }

        /// <summary>
        /// the URL a download setting of the support XML holds, given the value the component read from it (its
        /// DownloadUrlKey); throws when the setting holds none
        /// </summary>
        protected string GetPrimaryUrl(string urlKey)
        {
            return new Uri(urlKey, UriKind.Absolute).AbsoluteUri;
        }

        /// <summary>
        /// downloads a package through the configured proxy; false, logged, when it fails
        /// </summary>
        protected bool DownloadPackage(string filePath, string urlKey)
        {
            // Starts as the raw key, so the failure log still names what was asked for when
            // GetPrimaryUrl throws.
            string url = urlKey;
            try
            {
                url = GetPrimaryUrl(urlKey);
                SetupLog.Info(string.Format("Downloading {0} to {1}", url, filePath));
                ProxyConfiguration proxyConfig = new ProxyConfiguration();
                // Proxy settings are loaded again for each download.
                proxyConfig.LoadSettings();
                using (WebDownload webDownload = new WebDownload(DownloadTimeout))
                {
                    webDownload.Proxy = proxyConfig.BuildDefaultWebProxy();
                    webDownload.DownloadFile(url, filePath);
                }
                SetupLog.Info(string.Format("Downloaded {0}", filePath));
                return true;
            }
            catch (Exception e)
            {
                // The whole exception, stack included, goes to the log; callers only get false.
                SetupLog.Fatal(string.Format("Failed to download {0} to {1} - {2}", url, filePath, e));
                return false;
            }
        }

        /// <summary>
        /// a destination folder is valid when it is a full path without invalid characters on a drive that is there
        /// </summary>
        public static bool IsDirectoryValid(string folder)
        {
            // Order matters: null and empty go out first, and invalid characters are tested before
            // IsPathRooted, which throws on them in the .NET Framework.
            if (string.IsNullOrEmpty(folder) || folder.IndexOfAny(Path.GetInvalidPathChars()) >= 0 || !Path.IsPathRooted(folder))
            {
                return false;
            }
            // Only the drive root has to exist; the folder itself may still be missing, e.g.
            // "D:\Apps" is valid whenever D:\ exists.
            return Directory.Exists(Path.GetPathRoot(folder));
        }

        /// <summary>
        /// the folder with its environment variables (%ProgramFiles% ...) expanded; "" when that is no valid folder
        /// </summary>
        public static string ParseFolder(string folder)
        {
            // A null folder throws here. Unknown variables stay as "%NAME%", which is not rooted,
            // so "%NOPE%\X" gives "", while "%ProgramFiles%\X" expands to a full path.
            string expanded = Environment.ExpandEnvironmentVariables(folder);
            return IsDirectoryValid(expanded) ? expanded : "";
        }
    }
}
