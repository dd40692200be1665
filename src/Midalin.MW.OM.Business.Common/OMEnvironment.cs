using System;
using System.Management;

namespace Midalin.MW.OM.Business.Common
{
    /// <summary>
    /// facts about this Windows machine, read through WMI (Win32_OperatingSystem)
    /// </summary>
    public static class OMEnvironment
    {
        public static string GetOSName()
        {
            using (ManagementObject os = GetOperatingSystem())
            {
                return os["Caption"].ToString().Trim();
            }
        }

        /// <returns>true for a workstation (ProductType 1), false for a server or domain controller, or when WMI failed (errMsg)</returns>
        public static bool IsWorkStation(out string errMsg)
        {
            errMsg = "";
            bool isWorkStation = false;
            try
            {
                using (ManagementObject os = GetOperatingSystem())
                {
                    isWorkStation = Convert.ToUInt32(os["ProductType"]) == 1;
                }
            }
            catch (Exception ex)
            {
                errMsg = "IsWorkStation() exception: " + ex.Message;
            }
            return isWorkStation;
        }

        private static ManagementObject GetOperatingSystem()
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption, ProductType FROM Win32_OperatingSystem"))
            using (ManagementObjectCollection result = searcher.Get())
            {
                foreach (ManagementObject os in result)
                {
                    return os;
                }
            }
            throw new ManagementException("Win32_OperatingSystem returned no instance.");
        }
    }
}
