/*
 * Wraps the registry, folder, process and Windows service calls an installer needs, and works out
 * whether an Onsite Manager is installed and in which version. To find the version,
 * InstalledOMVersion reads ProductCode from the install key through ReadRegistryValue.
 * FindUninstallValue then looks up the uninstall entry named by that code and takes its
 * DisplayVersion. IsThisOMInstalled and IsNewerOMInstalled compare that version with this
 * assembly's file version, after Full has padded both to four parts. The service and domain checks
 * catch exceptions, log them through SetupLog and return false, null or an error text instead of
 * throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using Microsoft.Win32;
using LANRITOR.Common;
using LANRITOR.Setup;

namespace Midalin.MW.Install.Business
{
    /// <summary>
    /// registry, folders, processes, Windows services and the checks of what is installed
    /// </summary>
    public static class SetupHelper
    {
        /// <summary>
        /// Opened under both the 64-bit and the 32-bit registry view by FindUninstallValue.
        /// </summary>
        private const string UninstallKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
        /// <summary>
        /// The longest ChangeStatus waits for a service to reach the wanted status; once it passes,
        /// WaitForStatus throws a timeout exception, which ChangeStatus reports as a failure.
        /// </summary>
        private static readonly TimeSpan ServiceTimeout = TimeSpan.FromMinutes(2);

        #region Registry

        /// <summary>
        /// a value of an HKLM key as the 32-bit installer sees it; "" when missing
        /// </summary>
        public static string ReadRegistryValue(string key, string name)
        {
            // The key goes through the same Utils.RegistryRedirectionFor64bitMode call as in
            // WriteRegistryValue, so a value written there is read back from the same path.
            return Utils.ReadRegistryValue(Utils.RegistryRedirectionFor64bitMode(key), name);
        }

        public static void WriteRegistryValue(string key, string name, object value, RegistryValueKind kind = RegistryValueKind.String)
        {
            // CreateSubKey opens the key, or creates it and any missing parents first, so writing
            // never fails just because the key is absent.
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(Utils.RegistryRedirectionFor64bitMode(key)))
            {
                regKey.SetValue(name, value, kind);
            }
        }

        /// <summary>
        /// a value of the first entry of the Windows uninstall keys (64- and 32-bit views) that matches; null when none does
        /// </summary>
        internal static string FindUninstallValue(Func<string, RegistryKey, bool> match, string valueName)
        {
            // The 64-bit view is searched first, so when both views hold a matching entry, the
            // value comes from the 64-bit one.
            foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (RegistryKey uninstall = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(UninstallKey))
                {
                    // OpenSubKey gives null when the view has no uninstall key; that view is
                    // skipped.
                    if (uninstall == null) continue;
                    foreach (string name in uninstall.GetSubKeyNames())
                    {
                        using (RegistryKey entry = uninstall.OpenSubKey(name))
                        {
                            // The predicate gets the subkey name and the opened entry, and the
                            // first match ends the search. Convert.ToString turns a missing value
                            // into "", so a match without that value returns "", while no match at
                            // all returns null.
                            if (entry != null && match(name, entry)) return Convert.ToString(entry.GetValue(valueName));
                        }
                    }
                }
            }
            return null;
        }

        #endregion

        #region Folders and processes

        public static string GetCurrentDir()
        {
            return Utils.GetCurrentDir();
        }

        /// <summary>
        /// the installation folder of the product (OM and DM share the install key)
        /// </summary>
        public static string GetInstallationPath(string product)
        {
            return Utils.GetOMInstallPath();
        }

        /// <summary>
        /// where the installation of the given version is kept during an upgrade
        /// </summary>
        public static string GetBackupDir(string product, string productVersion)
        {
            // Example: product "OM" and version "10.0.1" give the folder "OM_10.0.1" under the
            // Backup folder inside CommonApplicationData.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "QuaveNo", "Managed Workplace", "Backup", product + "_" + productVersion);
        }

        /// <summary>
        /// deletes everything inside the folder
        /// </summary>
        public static void CleanFolder(string folder)
        {
            DirectoryInfo dir = new DirectoryInfo(folder);
            // A folder that does not exist is left as it is, without an error.
            if (!dir.Exists) return;
            // Files go first, then each subfolder with all its contents; the folder itself stays.
            // A file that cannot be deleted throws and stops the loop, and whatever was already
            // deleted stays deleted.
            foreach (FileInfo file in dir.GetFiles()) file.Delete();
            foreach (DirectoryInfo subDir in dir.GetDirectories()) subDir.Delete(true);
        }

        /// <summary>
        /// runs a program without a window, waits for it and returns its exit code
        /// </summary>
        public static int StartHiddenProcess(string fileName, string arguments, string workingDir)
        {
            // CreateNoWindow only takes effect with UseShellExecute false, which also means
            // fileName must be an executable, not a document opened through the shell.
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = workingDir,
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            };
            using (Process process = Process.Start(info))
            {
                // Blocks with no time limit until the program ends.
                process.WaitForExit();
                SetupLog.Info(string.Format("{0} {1} exited with {2}", fileName, arguments, process.ExitCode));
                return process.ExitCode;
            }
        }

        #endregion

        #region Windows services

        public static bool DoesWindowServiceExist(string serviceName)
        {
            try
            {
                // Compares against the service (key) name, not the display name, ignoring case;
                // when the listing throws, the warning is logged and the result is false.
                foreach (ServiceController service in ServiceController.GetServices())
                {
                    if (service.ServiceName.Equals(serviceName, StringComparison.OrdinalIgnoreCase)) return true;
                }
            }
            catch (Exception e)
            {
                SetupLog.Warn(string.Format("DoesWindowServiceExist({0}) failed: {1}", serviceName, e.Message));
            }
            return false;
        }

        public static bool IsWindowServiceRunning(string serviceName)
        {
            // When the status cannot be read, Status gives null, which is not Running, so the
            // result is false.
            return Status(serviceName) == ServiceControllerStatus.Running;
        }

        /// <summary>
        /// true unless the service is stopped (or cannot be queried)
        /// </summary>
        public static bool IsServiceStarted(string serviceName)
        {
            ServiceControllerStatus? status = Status(serviceName);
            // Any pending or paused status also counts as started; for example, StopPending gives
            // true, and an unreadable status gives false.
            return status != null && status != ServiceControllerStatus.Stopped;
        }

        public static bool IsServiceDisabled(string serviceName)
        {
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    // StartType is read through a separate method so that a failure to compile it
                    // is raised here and caught below.
                    return StartType(service) == ServiceStartMode.Disabled;
                }
            }
            catch (Exception e)
            {
                SetupLog.Warn(string.Format("IsServiceDisabled({0}) failed: {1}", serviceName, e.Message));
                // When the start type cannot be read, the service counts as not disabled.
                return false;
            }
        }

        // a runtime without ServiceController.StartType (.NET 4.6.1) fails when this is compiled, inside the caller's try
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ServiceStartMode StartType(ServiceController service)
        {
            return service.StartType;
        }

        public static bool StartService(string serviceName, out string error)
        {
            return ChangeStatus(serviceName, ServiceControllerStatus.Running, out error);
        }

        public static bool StopService(string serviceName, out string error)
        {
            return ChangeStatus(serviceName, ServiceControllerStatus.Stopped, out error);
        }

        private static ServiceControllerStatus? Status(string serviceName)
        {
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    // The constructor does not contact the service manager; reading Status does,
                    // and it throws for an unknown service name, which ends in null below.
                    return service.Status;
                }
            }
            catch (Exception e)
            {
                SetupLog.Warn(string.Format("Status of service {0} unknown: {1}", serviceName, e.Message));
                return null;
            }
        }

        private static bool ChangeStatus(string serviceName, ServiceControllerStatus wanted, out string error)
        {
            // On success the caller gets "".
            error = "";
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    // When the service is already in the wanted status, nothing is sent; the
                    // success is still logged and true is returned.
                    if (service.Status != wanted)
                    {
                        if (wanted == ServiceControllerStatus.Running)
                        {
                            service.Start();
                        }
                        else
                        {
                            service.Stop();
                        }
                        // Waits up to ServiceTimeout; a service that does not get there in time
                        // ends in the catch below.
                        service.WaitForStatus(wanted, ServiceTimeout);
                    }
                    SetupLog.Info(string.Format("Service {0} is {1}", serviceName, wanted));
                    return true;
                }
            }
            catch (Exception e)
            {
                // Example: a failed stop of service "X" gives "Failed to stop service X: "
                // followed by the exception message; the caller receives it through error.
                error = string.Format("Failed to {0} service {1}: {2}", wanted == ServiceControllerStatus.Running ? "start" : "stop", serviceName, e.Message);
                SetupLog.Fatal(error);
                return false;
            }
        }

        #endregion

        #region Install checks

        /// <summary>
        /// true on a domain controller (Win32_ComputerSystem.DomainRole 4 or 5)
        /// </summary>
        public static bool IsDomainController()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT DomainRole FROM Win32_ComputerSystem"))
                {
                    foreach (ManagementObject computer in searcher.Get())
                    {
                        // Only the first computer returned decides; DomainRole 4 and 5 are the
                        // backup and the primary domain controller. An empty result falls through
                        // to false.
                        return Convert.ToInt32(computer["DomainRole"]) >= 4;
                    }
                }
            }
            catch (Exception e)
            {
                SetupLog.Warn("IsDomainController() failed: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// an Onsite Manager or Device Manager of any version is installed
        /// </summary>
        public static bool IsOMInstalled()
        {
            // InstalledOMVersion gives null when there is no ProductCode, no uninstall entry for
            // it, or a DisplayVersion that does not parse.
            return InstalledOMVersion() != null;
        }

        public static bool IsOMLInstalled()
        {
            bool isOML;
            // IsOML counts only when it parses as a bool ("True", "false", in any case); a missing
            // value ("") or any other text gives false.
            return IsOMInstalled() && bool.TryParse(ReadRegistryValue(MWProductKey.RegRootKeyInstall, "IsOML"), out isOML) && isOML;
        }

        /// <summary>
        /// the installed OM is of this installer's version
        /// </summary>
        public static bool IsThisOMInstalled()
        {
            Version installed = InstalledOMVersion();
            // Both sides are padded by Full, so a DisplayVersion "10.0" (parsed as 10.0.-1.-1)
            // still equals a file version 10.0.0.0.
            return installed != null && installed == ThisVersion();
        }

        public static bool IsNewerOMInstalled()
        {
            Version installed = InstalledOMVersion();
            return installed != null && installed > ThisVersion();
        }

        // the version Windows lists for the product code the OM setup left in its install key
        private static Version InstalledOMVersion()
        {
            string productCode = ReadRegistryValue(MWProductKey.RegRootKeyInstall, "ProductCode");
            // ReadRegistryValue gives "" for a missing value, so no product code means no
            // installed OM.
            if (productCode == "") return null;
            // The uninstall entry must be named by the product code itself, compared without
            // regard to case.
            string displayVersion = FindUninstallValue((name, entry) => name.Equals(productCode, StringComparison.OrdinalIgnoreCase), "DisplayVersion");
            Version version;
            // TryParse returns false for null as well, which covers a product code with no
            // uninstall entry.
            return Version.TryParse(displayVersion, out version) ? Full(version) : null;
        }

        private static Version ThisVersion()
        {
            return Full(VersioningControl.GetCurrentRunningAssemblyFileVersion());
        }

        private static Version Full(Version v)
        {
            // Missing build and revision parts are -1 in Version; Math.Max makes them 0. For
            // example, 10.2 becomes 10.2.0.0.
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }

        #endregion
    }
}
