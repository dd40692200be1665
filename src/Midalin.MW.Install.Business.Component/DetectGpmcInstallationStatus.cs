using System.IO;

namespace Midalin.MW.Install.Business.Component
{
    /// <summary>
    /// whether the Group Policy Management Console is installed
    /// </summary>
    public static class DetectGpmcInstallationStatus
    {
        /// <summary>
        /// the console's snap-in (gpmc.msc) is in Windows' System32 folder
        /// </summary>
        public static bool IsGpmcOK()
        {
            return File.Exists(WindowsSetupProgram.SystemPath("gpmc.msc"));
        }
    }
}
