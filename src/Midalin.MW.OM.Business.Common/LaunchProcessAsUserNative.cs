using System;
using System.Runtime.InteropServices;

namespace Midalin.MW.OM.Business.Common
{
    /// <summary>
    /// Win32 calls for starting a process under another user's token
    /// </summary>
    public static class LaunchProcessAsUserNative
    {
        /// <summary>
        /// loads the profile (HKEY_USERS hive) of the user the token belongs to; false with the reason in GetLastError
        /// </summary>
        [DllImport("userenv.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool LoadUserProfile(IntPtr hToken, ref PROFILEINFO lpProfileInfo);

        /// <summary>
        /// hProfile is PROFILEINFO.hProfile from LoadUserProfile, unloaded with the same token.
        /// </summary>
        [DllImport("userenv.dll", SetLastError = true)]
        public static extern bool UnloadUserProfile(IntPtr hToken, IntPtr hProfile);

        /// <summary>
        /// lpCommandLine is a StringBuilder because the Unicode function may write into the buffer.
        /// Both handles in PROCESS_INFORMATION must be closed with CloseHandle.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, System.Text.StringBuilder lpCommandLine,
            IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, int dwCreationFlags, IntPtr lpEnvironment,
            string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        /// <summary>
        /// Returns 0 when the object is signalled and 0x102 on timeout. -1 waits without limit.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int WaitForSingleObject(IntPtr hHandle, int dwMilliseconds);

        /// <summary>
        /// Gives 259 while the process is still running.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetExitCodeProcess(IntPtr hProcess, out int lpExitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);
    }
}
