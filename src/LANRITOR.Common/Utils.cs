using System;
using System.Data.SqlClient;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Win32;
using LANRITOR.Setup;

namespace LANRITOR.Common
{
    public static class Utils
    {
        private const string SoftwareKey = @"SOFTWARE\";

        /// <summary>
        /// a value of an HKLM key as a string; "" when the key or the value is missing
        /// </summary>
        public static string ReadRegistryValue(string keyName, string valueName)
        {
            // Opened read-only. A missing key comes back null from OpenSubKey and reads as "".
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName, false))
            {
                object value = key == null ? null : key.GetValue(valueName);
                // Non-string values such as DWORDs come back through ToString.
                return value == null ? "" : value.ToString();
            }
        }

        /// <summary>
        /// writes a string value to an HKLM key, creating the key when missing
        /// </summary>
        public static void WriteRegistryValue(string keyName, string valueName, string value)
        {
            // Throws without write access to HKLM.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName))
            {
                key.SetValue(valueName, value);
            }
        }

        /// <summary>
        /// The Managed Workplace products keep their settings in the 32-bit registry view. A 32-bit process is
        /// redirected there by Windows; a 64-bit process has to name SOFTWARE\Wow6432Node itself.
        /// </summary>
        public static string RegistryRedirectionFor64bitMode(string keyName)
        {
            // Example: in a 64-bit process "SOFTWARE\X\Install" becomes
            // "SOFTWARE\Wow6432Node\X\Install". Other roots, and every key in a 32-bit process,
            // are returned unchanged.
            if (Is64BitMode() && keyName.StartsWith(SoftwareKey, StringComparison.OrdinalIgnoreCase))
            {
                return keyName.Insert(SoftwareKey.Length, @"Wow6432Node\");
            }
            return keyName;
        }

        /// <summary>
        /// true on a 64-bit operating system
        /// </summary>
        public static bool Is64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// true when this process runs in 64-bit mode
        /// </summary>
        public static bool Is64BitMode()
        {
            // An 8-byte pointer means a 64-bit process. This differs from Is64Bit for a 32-bit
            // process on a 64-bit OS.
            return IntPtr.Size == 8;
        }

        /// <summary>
        /// the folder the Onsite Manager (or Device Manager) is installed in; "" when not installed
        /// </summary>
        public static string GetOMInstallPath()
        {
            return ReadRegistryValue(RegistryRedirectionFor64bitMode(MWProductKey.RegRootKeyInstall), "Path");
        }

        /// <summary>
        /// the installed product's version; throws when none is installed
        /// </summary>
        public static Version GetInstalledOMProductVersion()
        {
            // new Version throws on "", so this fails when no product is installed.
            return new Version(ReadRegistryValue(RegistryRedirectionFor64bitMode(MWProductKey.RegRootKeyInstall), "Version"));
        }

        /// <summary>
        /// the guid this machine was registered with, as written after a registration; "" when none
        /// </summary>
        public static string GetMachineGuidFromRegistry()
        {
            return ReadRegistryValue(RegistryRedirectionFor64bitMode(MWProductKey.RegRootKeyInstall), "MachineGuid");
        }

        /// <summary>
        /// the folder of the running installer
        /// </summary>
        public static string GetCurrentDir()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// the first IPv4 address of a network interface that is up, loopback aside; "" when none
        /// </summary>
        public static string GetThisMachineIp()
        {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Interfaces that are down, and loopback, are skipped.
                if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                {
                    continue;
                }
                foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
                {
                    // Only IPv4 is taken. "First" follows the order the OS enumerates interfaces
                    // and addresses.
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return address.Address.ToString();
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// true when the SQL Server of the connection string runs on this machine
        /// </summary>
        public static bool IsSQLServerLocal(string connectionString, string machineName, string machineIp)
        {
            // Throws on a malformed connection string.
            string server = new SqlConnectionStringBuilder(connectionString).DataSource;
            if (server.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase))
            {
                server = server.Substring(4);
            }
            // Example: "tcp:SRV\SQLEXPRESS,1433" is reduced to "SRV" by stripping the prefix, then
            // the instance and port.
            server = server.Split('\\', ',')[0].Trim();
            // machineName and machineIp are compared as given, so another alias of this machine
            // does not count as local.
            foreach (string local in new[] { ".", "(local)", "localhost", "127.0.0.1", machineName, machineIp })
            {
                if (string.Equals(server, local, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
