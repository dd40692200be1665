using LANRITOR.Common;

namespace Midalin.MW.Install.Business
{
    /// <summary>
    /// the .NET Framework versions Windows records under the NDP keys
    /// </summary>
    public static class CheckDotNetVersion
    {
        private const string NdpKey = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\";

        public static bool IsDotNet35P1OK()
        {
            return NdpValue("v3.5", "Install") == 1 && NdpValue("v3.5", "SP") >= 1;
        }

        /// <summary>
        /// on Windows 8 / Server 2012 and later .NET 3.5 is a feature whose 2.0 and 3.0 parts must be enabled as well
        /// </summary>
        public static bool IsDotNet35P1OKOnOSVersionAbove62()
        {
            return IsDotNet35P1OK() && NdpValue("v2.0.50727", "Install") == 1 && NdpValue("v3.0\\Setup", "InstallSuccess") == 1;
        }

        /// <summary>
        /// .NET Framework 4.6 or later (Release 393295)
        /// </summary>
        public static bool IsDotNet4OKForOM()
        {
            return NdpValue("v4\\Full", "Release") >= 393295;
        }

        private static int NdpValue(string subKey, string name)
        {
            int value;
            return int.TryParse(Utils.ReadRegistryValue(NdpKey + subKey, name), out value) ? value : 0;
        }
    }
}
