/*
 * Answers the checks an install makes of the machine: the Windows version and edition, the OM's
 * SQL Express instance, Management Studio, PowerShell, Windows Installer and the Visual C++ 2005
 * runtime, and runs two silent setup tools. The OS checks all take their version from OSVersion,
 * which reads HKLM; the SQL checks read through SqlValue. The class keeps no state;
 * IsSQLExpressInstalled and IsSQLExpressOK may start the SQL service as a side effect.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using LANRITOR.Common;
using LANRITOR.Setup;

namespace Midalin.MW.Install.Business
{
    /// <summary>
    /// checks of the operating system and of the components the Onsite Manager needs
    /// </summary>
    public static class RequiredComponentsCommon
    {
        /// <summary>
        /// Both the lookup under Instance Names\SQL and the service name MSSQL$ plus this name use
        /// it, so changing it retargets every SQL check.
        /// </summary>
        public const string OMDefaultSQLInstanceName = "LPIMWOMEXPRESS";

        private const string WindowsKey = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";
        private const string SqlServerKey = "SOFTWARE\\Microsoft\\Microsoft SQL Server\\";

        /// <summary>
        /// Only the returned bool is used; the flags describing the kind of connection are ignored.
        /// </summary>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int flags, int reserved);

        public static bool IsInternetConnectionOK()
        {
            try
            {
                int flags;
                return InternetGetConnectedState(out flags, 0);
            }
            catch (Exception e)
            {
                SetupLog.Warn("IsInternetConnectionOK() failed: " + e.Message);
                return false;
            }
        }

        #region Operating system

        /// <summary>
        /// 6.0 itself passes, since the test is &gt;=, so Vista and Server 2008 count as above 6.
        /// </summary>
        public static bool IsOSVersionAbove6()
        {
            return OSVersion() >= new Version(6, 0);
        }

        public static bool IsOSVersionAbove62()
        {
            return OSVersion() >= new Version(6, 2);
        }

        /// <summary>
        /// Only the major number is compared, so 10.x and any later major pass whatever the minor.
        /// </summary>
        public static bool IsWindows10OrAbove()
        {
            return OSVersion().Major >= 10;
        }

        /// <summary>
        /// Equality compares every part; OSVersion yields two-part versions, so 5.2 matches, while
        /// a CurrentVersion with a third part would not.
        /// </summary>
        public static bool IsWindows2003()
        {
            return OSVersion() == new Version(5, 2);
        }

        public static bool IsWindows2008OrVista()
        {
            return OSVersion() == new Version(6, 0);
        }

        /// <summary>
        /// Windows Server 2008 or 2008 R2; label is the product name Windows gives
        /// </summary>
        public static bool IsWindows2008(out string label)
        {
            label = WindowsValue("ProductName");
            Version version = OSVersion();
            // Vista and 7 share 6.0 and 6.1 and are told apart only by 'Server' in the product
            // name.
            return IsServer() && (version == new Version(6, 0) || version == new Version(6, 1));
        }

        /// <summary>
        /// Windows 7 / Server 2008 R2 with SP1, Server 2008 with SP2, Windows 8 / Server 2012 and later
        /// </summary>
        public static bool IsOSVersionOKForSQL2014Express()
        {
            Version version = OSVersion();
            string servicePack = WindowsValue("CSDVersion");
            // E.g. 6.1 passes with any non-empty CSDVersion such as 'Service Pack 1', 6.0 passes
            // only as Server with exactly 'Service Pack 2', and Vista never passes.
            return version >= new Version(6, 2)
                || (version == new Version(6, 1) && servicePack != "")
                || (version == new Version(6, 0) && IsServer() && servicePack == "Service Pack 2");
        }

        // the version Windows keeps in its registry (Environment.OSVersion stops at 6.2 without a manifest); 0.0 when absent
        private static Version OSVersion()
        {
            string major = WindowsValue("CurrentMajorVersionNumber");
            // The major and minor values win when present, e.g. 10 and 0 give 10.0; otherwise
            // CurrentVersion is parsed, and text that does not parse gives 0.0, which fails every
            // OS check here.
            if (major != "")
            {
                return new Version(int.Parse(major), int.Parse(WindowsValue("CurrentMinorVersionNumber")));
            }
            Version version;
            return Version.TryParse(WindowsValue("CurrentVersion"), out version) ? version : new Version(0, 0);
        }

        private static bool IsServer()
        {
            return WindowsValue("ProductName").Contains("Server");
        }

        private static string WindowsValue(string name)
        {
            return Utils.ReadRegistryValue(WindowsKey, name);
        }

        #endregion

        #region SQL Server Express

        /// <summary>
        /// the OM's SQL Express instance exists; it is manageable when its service runs or can be started
        /// </summary>
        public static bool IsSQLExpressInstalled(out bool isManageable)
        {
            isManageable = false;
            // No value for the instance means it is not installed, and isManageable stays false.
            if (SqlValue("Instance Names\\SQL", OMDefaultSQLInstanceName) == "") return false;

            string service = "MSSQL$" + OMDefaultSQLInstanceName;
            string error;
            // A running service is left alone; only a stopped one gets a start attempt, whose
            // error text is dropped.
            isManageable = SetupHelper.IsWindowServiceRunning(service) || SetupHelper.StartService(service, out error);
            return true;
        }

        public static bool IsSQLExpressOK()
        {
            bool isManageable;
            return IsSQLExpressInstalled(out isManageable) && isManageable;
        }

        /// <summary>
        /// false when the OM's instance is older than SQL Server 2008 (such an OM has to be migrated)
        /// </summary>
        public static bool IsSQLExpressVersionOK()
        {
            string instanceId = SqlValue("Instance Names\\SQL", OMDefaultSQLInstanceName);
            Version version;
            // No instance passes, as there is nothing to migrate; otherwise Setup\Version must
            // parse with major 10 or more, e.g. 10.50.x passes, 9.x fails, and an unreadable
            // version fails.
            return instanceId == "" || (Version.TryParse(SqlValue(instanceId + "\\Setup", "Version"), out version) && version.Major >= 10);
        }

        public static bool IsSQLExpressManagementStudioOK()
        {
            // Any uninstall entry whose DisplayName contains this text counts; Convert.ToString
            // turns a missing DisplayName into "", which never matches.
            return SetupHelper.FindUninstallValue(
                (name, entry) => Convert.ToString(entry.GetValue("DisplayName")).Contains("SQL Server 2014 Management Studio"), "DisplayName") != null;
        }

        // SQL Server keeps its keys in the 64-bit view on a 64-bit Windows
        private static string SqlValue(string subKey, string name)
        {
            // The explicit 64-bit view keeps a 32-bit process from being redirected to the 32-bit
            // keys.
            RegistryView view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default;
            using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(SqlServerKey + subKey))
            {
                return key == null ? "" : Convert.ToString(key.GetValue(name));
            }
        }

        #endregion

        #region Other components

        /// <summary>
        /// PowerShell of the given major version or later
        /// </summary>
        public static bool IsPowerShell_OK(string version)
        {
            // Only majors are compared, e.g. a required '3' is met by a PowerShellVersion of 5.1.
            int required = int.Parse(version);
            // The engine 3 key is tried before engine 1, and the first one holding a high enough
            // version returns true; a missing key or unparsable version moves on.
            foreach (string engine in new[] { "3", "1" })
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\PowerShell\\" + engine + "\\PowerShellEngine"))
                {
                    Version installed;
                    if (key != null && Version.TryParse(Convert.ToString(key.GetValue("PowerShellVersion")), out installed)
                        && installed.Major >= required) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Windows Installer 4.5 or later (SQL Server 2014 needs it)
        /// </summary>
        public static bool IsWindowsInstallerOK()
        {
            try
            {
                FileVersionInfo msi = FileVersionInfo.GetVersionInfo(Path.Combine(Environment.SystemDirectory, "msi.dll"));
                // Only major and minor of msi.dll's file version count, e.g. 5.0 passes and 4.0
                // fails.
                return new Version(msi.FileMajorPart, msi.FileMinorPart) >= new Version(4, 5);
            }
            catch (FileNotFoundException e)
            {
                // A missing msi.dll reads as no Windows Installer; other exceptions are not caught
                // and reach the caller.
                SetupLog.Warn("IsWindowsInstallerOK() failed: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// the Visual C++ 2005 SP1 runtime (8.0.56336 or later) of this process's bitness
        /// </summary>
        public static bool IsVC2005SP1RedistributablesInstalled()
        {
            // IntPtr.Size of 8 means a 64-bit process, which looks for the x64 entry; a 32-bit
            // process looks for the plain name.
            string displayName = "Microsoft Visual C++ 2005 Redistributable" + (IntPtr.Size == 8 ? " (x64)" : "");
            return SetupHelper.FindUninstallValue((name, entry) =>
            {
                Version version;
                // The name must match exactly and DisplayVersion must be at least 8.0.56336, e.g.
                // 8.0.61001 passes and 8.0.50727 fails.
                return Convert.ToString(entry.GetValue("DisplayName")) == displayName
                    && Version.TryParse(Convert.ToString(entry.GetValue("DisplayVersion")), out version)
                    && version >= new Version(8, 0, 56336);
            }, "DisplayName") != null;
        }

        public static void InstallVC2005SP1RedistributablesSilently(string packagePath)
        {
            try
            {
                // Exceptions are logged and not rethrown, and no result of the run is checked
                // here.
                SetupHelper.StartHiddenProcess(packagePath, "/q", Path.GetDirectoryName(packagePath));
            }
            catch (Exception e)
            {
                SetupLog.Fatal(string.Format("Failed to run {0}: {1}", packagePath, e.Message));
            }
        }

        public static void RegisterAspNet4()
        {
            string tool = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Microsoft.NET",
                Environment.Is64BitOperatingSystem ? "Framework64" : "Framework", "v4.0.30319", "aspnet_regiis.exe");
            try
            {
                // As with the VC++ package, a failure is logged as fatal but not rethrown, so the
                // caller carries on.
                SetupHelper.StartHiddenProcess(tool, "-iru", Path.GetDirectoryName(tool));
            }
            catch (Exception e)
            {
                SetupLog.Fatal(string.Format("Failed to register ASP.NET 4 with {0}: {1}", tool, e.Message));
            }
        }

        #endregion
    }
}
