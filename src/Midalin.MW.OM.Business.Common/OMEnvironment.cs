using LANRITOR.Common;

namespace Midalin.MW.OM.Business.Common
{
    /// <summary>
    /// facts about this Windows machine
    /// </summary>
    public static class OMEnvironment
    {
        /// <summary>
        /// the Windows edition's name, as Windows records it; "" when it cannot be read
        /// </summary>
        public static string GetOSName()
        {
            return Utils.ReadRegistryValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName").Trim();
        }

        public static bool IsWorkStation(out string errMsg)
        {
            return OSVersionHelper.IsWorkStation(out errMsg);
        }
    }
}
