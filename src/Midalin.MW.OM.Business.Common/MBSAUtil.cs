using System;
using LANRITOR.Common;
using Microsoft.Win32;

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
            strKey = FindMBSAKey() ?? "";
            return strKey.Length > 0 || OMEnvironment.IsWorkStation(out errMsg);
        }

        /// <summary>
        /// the folder MBSA is installed in; throws when it is not installed
        /// </summary>
        public static string GetMBSAInstallationPath()
        {
            string key = FindMBSAKey();
            if (key == null)
            {
                throw new InvalidOperationException("MBSA is not installed.");
            }
            return Utils.ReadRegistryValue(key, "InstallLocation");
        }

        private static string FindMBSAKey()
        {
            foreach (string uninstallKey in new[] { UninstallKey, Utils.RegistryRedirectionFor64bitMode(UninstallKey) })
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(uninstallKey))
                {
                    if (key == null) continue;
                    foreach (string name in key.GetSubKeyNames())
                    {
                        string subKey = uninstallKey + "\\" + name;
                        if (Utils.ReadRegistryValue(subKey, "DisplayName").StartsWith(MBSADisplayName, StringComparison.OrdinalIgnoreCase))
                        {
                            return subKey;
                        }
                    }
                }
            }
            return null;
        }
    }
}
