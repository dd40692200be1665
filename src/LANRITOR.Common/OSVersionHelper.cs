using System;

namespace LANRITOR.Common
{
    public static class OSVersionHelper
    {
        // Windows XP (5.1) for the Device Manager, Windows Server 2003 (5.2) for the Onsite Manager
        private static readonly Version MinimumOsVersionForDM = new Version(5, 1);
        private static readonly Version MinimumOsVersionForOM = new Version(5, 2);

        public static bool IsSupportedOsForDM()
        {
            return IsWindowsNT(MinimumOsVersionForDM);
        }

        public static bool IsSupportedOsForOM()
        {
            return IsWindowsNT(MinimumOsVersionForOM);
        }

        /// <summary>
        /// true on a workstation edition of Windows (ProductType WinNT); false on a server or a domain controller
        /// (ServerNT, LanmanNT) and when the product type cannot be read, then with the reason in strError
        /// </summary>
        public static bool IsWorkStation(out string strError)
        {
            strError = "";
            string productType = Utils.ReadRegistryValue(@"SYSTEM\CurrentControlSet\Control\ProductOptions", "ProductType");
            if (productType.Length == 0)
            {
                strError = "The Windows product type could not be read from the registry.";
                return false;
            }
            return string.Equals(productType, "WinNT", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsWindowsNT(Version minimumVersion)
        {
            OperatingSystem os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version >= minimumVersion;
        }
    }
}
