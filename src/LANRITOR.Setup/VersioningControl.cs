using System;
using System.Diagnostics;
using System.Reflection;

namespace LANRITOR.Setup
{
    public static class VersioningControl
    {
        /// <summary>
        /// the file version of the running installer assembly
        /// </summary>
        public static Version GetCurrentRunningAssemblyFileVersion()
        {
            // Throws when the file version is missing or is not a dotted version string.
            return new Version(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion);
        }
    }
}
