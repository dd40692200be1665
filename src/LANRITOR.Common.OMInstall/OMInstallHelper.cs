using System.IO;
using System.Management;
using Microsoft.Win32;
using LANRITOR.Setup;
using Midalin.MW.Install.Business;
using MWInstallManager;

namespace LANRITOR.Common.OMInstall
{
    /// <summary>
    /// what an OM new install keeps across a reboot
    /// </summary>
    public static class OMInstallHelper
    {
        /// <summary>
        /// the Win32_OperatingSystem property, and the install key value holding it in ticks
        /// </summary>
        public const string KeyLastBootUpTime = "LastBootUpTime";

        private const string RunOnceKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce";

        public static void SaveLastBootUpTime()
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                "root\\CIMV2", "SELECT LastBootUpTime FROM Win32_OperatingSystem WHERE Primary='true'"))
            {
                foreach (ManagementObject os in searcher.Get())
                {
                    long ticks = ManagementDateTimeConverter.ToDateTime(os[KeyLastBootUpTime].ToString()).Ticks;
                    SetupHelper.WriteRegistryValue(MWProductKey.RegRootKeyInstall, KeyLastBootUpTime, ticks, RegistryValueKind.QWord);
                    break;
                }
            }
        }

        /// <summary>
        /// lets Windows run MWMDPrep once after the reboot; the second setting is marked in the install key
        /// </summary>
        public static void SetMWMDPrepRunOnceKey(bool secondTime)
        {
            using (RegistryKey runOnce = Registry.LocalMachine.CreateSubKey(RunOnceKey))
            {
                runOnce.SetValue("MWMDPrep", "\"" + Path.Combine(SetupHelper.GetCurrentDir(), "MWMDPrep.exe") + "\"");
            }
            if (secondTime)
            {
                SetupHelper.WriteRegistryValue(MWProductKey.RegRootKeyInstall, CommonConst.SecondTimeToSetRunOnceKey, "true");
            }
            SetupLog.Info("Added RunOnce key MWMDPrep.");
        }
    }
}
