using System;
using System.Collections.Generic;
using System.Management;
using LANRITOR.Common;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using MWInstallManager.OMInstallUI;
using Microsoft.Win32.SafeHandles;

namespace Midalin.MW.OM.Business.Common
{
    public class OMHelpers
    {
        /// <summary>
        /// Name of the Native AV certificate for Domain Controllers
        /// </summary>
        public static string OMCertFeatureNameForNativeAV = "Native AV";

        /// <summary>
        /// Name of the Native AV certificate for OM
        /// </summary>
        public static string OMCertNameForNativeAV = "MIDALIN Managed Workplace Onsite Manager Service";

        static bool? isOML = null;

        /// <summary>
        /// Removes a leading and a trailing slash or backslash from the specified path.
        /// </summary>
        public static string FixFilePath(string directoryName)
        {
            string path = directoryName;
            if (path.Length > 0)
            {
                if ('\\' == path[0] || '/' == path[0])
                {
                    path = path.Remove(0, 1);
                }
            }
            if (path.Length > 0)
            {
                if ('\\' == path[path.Length - 1] || '/' == path[path.Length - 1])
                {
                    path = path.Remove(path.Length - 1, 1);
                }
            }
            return path;
        }

        /// <summary>
        /// Returns a value indicating if the application currently installed is OML or OM.
        /// </summary>
        public static bool IsOML()
        {
            if (isOML.HasValue)
            {
                return (bool)isOML;
            }
            else        
            {
                try
                {
                    string isOMLRegistryValue = Utils.ReadRegistryValue(
                        Utils.RegistryRedirectionFor64bitMode("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install"), "IsOML");

                    if (string.IsNullOrEmpty(isOMLRegistryValue))
                    {
                        isOML = false;
                    }
                    else
                    {
                        isOML = Convert.ToBoolean(isOMLRegistryValue);
                    }
                }
                catch
                {
                    isOML = false;
                }
                return (bool)isOML;
            }
        }

		/// <summary>
        /// Gets all the IPs of the network interfaces on this device.
        /// </summary>
		public static HashSet<string> ThisMachineIps()
        {
            HashSet<string> ips = new HashSet<string>();

            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();    //retrieve all network interfaces
            foreach (NetworkInterface adapter in adapters) //this properflt will always return all network interfaces, regardless if up or down
            {
                if (adapter.OperationalStatus == OperationalStatus.Up) //the interface is up only
                {
                    IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                    foreach (IPAddressInformation singleIp in adapterProperties.UnicastAddresses)
                    {
                        if (singleIp.Address.AddressFamily != AddressFamily.InterNetworkV6)   //make sure that the address is IPv4, not IPv6
                        {
                            ips.Add(singleIp.Address.ToString());
                        }
                    }
                }
            }

			return ips;
        }

        /// <summary>
        /// Returns a value indiciating if the OM is installed on the same machine
        /// that owns the specified IP address.
        /// </summary>
        public static bool IsThisDevice(string ipAddress)
        {
            HashSet<string> ips = ThisMachineIps();

			// determines if the specified address matches the address of a machine network interface
			return ips.Contains(ipAddress);
        }
    }
    public interface IInstallableApplication
    {
        void Uninstall();
    }
}
