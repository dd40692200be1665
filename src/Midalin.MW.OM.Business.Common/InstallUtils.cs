/*
 * Declares managed mirrors of Win32 types for platform invoke: token and impersonation-level
 * enums, Active Directory user-account flag bits, and structures for LSA object attributes,
 * locally unique ids, process creation, profile loading and security attributes. Sequential layout
 * keeps each structure's fields in declaration order, so native code reads them at the expected
 * offsets.
 */
using System;
using System.Runtime.InteropServices;

namespace Midalin.MW.OM.Business.Common
{
	#region Enums
	public enum TOKEN_TYPE
	{
		/// <summary>
		/// Numbering starts at 1, so TokenImpersonation is 2.
		/// </summary>
		TokenPrimary = 1,
		TokenImpersonation
	}

	public enum SECURITY_IMPERSONATION_LEVEL
	{
		/// <summary>
		/// Implicit numbering from 0 gives levels 0 to 3, in the native order.
		/// </summary>
		SecurityAnonymous,
		SecurityIdentification,
		SecurityImpersonation,
		SecurityDelegation
	}

    public enum AdsUserFlags
    {
        AccountDisabled = 0X00000002,       // ADS_UF_ACCOUNTDISABLE
        NormalAccount = 0X00000200,         // ADS_UF_NORMAL_ACCOUNT
        PasswordDoesNotExpire = 0X00010000, // ADS_UF_DONT_EXPIRE_PASSWD
        TRUSTED_FOR_DELEGATION = 0X00080000 //ADS_UF_TRUSTED_FOR_DELEGATION
    }
	#endregion

	#region Native structures
	[StructLayout(LayoutKind.Sequential)]
	internal struct LSA_OBJECT_ATTRIBUTES
	{
		/// <summary>
		/// Length is meant to hold this structure's byte size, such as from Marshal.SizeOf.
		/// </summary>
		internal int Length;
        internal IntPtr RootDirectory;
        internal IntPtr ObjectName;
		internal int Attributes;
        internal IntPtr SecurityDescriptor;
        internal IntPtr SecurityQualityOfService;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct LUID
	{
		/// <summary>
		/// Together the two parts form one 64-bit id: unsigned low 32 bits and signed high 32 bits.
		/// </summary>
		public uint LowPart;
		public int HighPart;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct LUID_AND_ATTRIBUTES
	{
		public LUID Luid;
		public uint Attributes;
	} 

	[StructLayout(LayoutKind.Sequential)]
	public struct PROCESS_INFORMATION
	{
		public IntPtr hProcess;
		public IntPtr hThread;
		public int dwProcessID;
		public int dwThreadID;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct STARTUPINFO
	{
		/// <summary>
		/// The Unicode char set marshals the string fields as UTF-16 pointers; cb carries the
		/// structure size.
		/// </summary>
		public int cb;
		public string lpReserved, lpDesktop, lpTitle;
		public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
		public short wShowWindow, cbReserved2;
		public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct PROFILEINFO
	{
		public int dwSize;
		public int dwFlags;
		[MarshalAs(UnmanagedType.LPTStr)]
		public String lpUserName;
		[MarshalAs(UnmanagedType.LPTStr)]
		public String lpProfilePath;
		[MarshalAs(UnmanagedType.LPTStr)]
		public String lpDefaultPath;
		[MarshalAs(UnmanagedType.LPTStr)]
		public String lpServerName;
		[MarshalAs(UnmanagedType.LPTStr)]
		public String lpPolicyPath;
		public IntPtr hProfile;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct SECURITY_ATTRIBUTES
	{
		public int Length;
        public IntPtr lpSecurityDescriptor;
		/// <summary>
		/// Without MarshalAs, this bool marshals as a 4-byte Win32 BOOL.
		/// </summary>
		public bool bInheritHandle;
	}
	#endregion
}
