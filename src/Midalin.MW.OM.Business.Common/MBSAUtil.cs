using System;
using Microsoft.Win32;
using Midalin.MW.Install.Business;

namespace Midalin.MW.OM.Business.Common
{
    /// <summary>
    /// finds the Microsoft Baseline Security Analyzer through its entry among the installed programs
    /// </summary>
    public static class MBSAUtil
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string MBSADisplayName = "Microsoft Baseline Security Analyzer";

        /// <summary>
        /// true when MBSA is installed (strKey: its uninstall key) or this is a workstation, where the OM does not need it
        /// </summary>
        public static bool IsMBSAOK(out string strKey)
        {
            string errMsg;
            string found = "";
            SetupHelper.FindUninstallValue((name, entry) =>
            {
                if (!IsMBSA(entry)) return false;
                found = UninstallKey + "\\" + name;
                return true;
            }, "DisplayName");
            strKey = found;
            return strKey.Length > 0 || OMEnvironment.IsWorkStation(out errMsg);
        }

        /// <summary>
        /// the folder MBSA is installed in; throws when it is not installed
        /// </summary>
        public static string GetMBSAInstallationPath()
        {
            string path = SetupHelper.FindUninstallValue((name, entry) => IsMBSA(entry), "InstallLocation");
            if (path == null)
            {
                throw new InvalidOperationException("MBSA is not installed.");
            }
            return path;
        }

        private static bool IsMBSA(RegistryKey entry)
        {
            return Convert.ToString(entry.GetValue("DisplayName")).StartsWith(MBSADisplayName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
