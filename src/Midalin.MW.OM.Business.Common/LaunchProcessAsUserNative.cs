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
    }
}
