/*
 * Grants or removes one user right for a named account in the local security policy. Each call
 * translates the account to a binary SID, opens a local policy handle and wraps the right as a
 * one-element LSA_UNICODE_STRING array. Check turns any nonzero NTSTATUS into a Win32Exception.
 * The handle is closed in finally, so it is also released when Check throws, and nothing is kept
 * between calls.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Midalin.MW.OM.Business.Common
{
    /// <summary>
    /// grants and takes away user rights (SeServiceLogonRight, ...) in the local security policy through the LSA policy API
    /// </summary>
    public class LsaWrapper
    {
        /// <summary>
        /// The field order matches the native structure: two 16-bit byte counts, then the string,
        /// which is marshalled as a pointer to its UTF-16 characters for the length of the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct LSA_UNICODE_STRING
        {
            public ushort Length;
            public ushort MaximumLength;
            public string Buffer;
        }

        [DllImport("advapi32.dll")]
        private static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, int desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll")]
        private static extern uint LsaAddAccountRights(IntPtr policyHandle, byte[] accountSid, LSA_UNICODE_STRING[] userRights, int countOfRights);

        [DllImport("advapi32.dll")]
        private static extern uint LsaRemoveAccountRights(IntPtr policyHandle, byte[] accountSid, [MarshalAs(UnmanagedType.U1)] bool allRights, LSA_UNICODE_STRING[] userRights, int countOfRights);

        [DllImport("advapi32.dll")]
        private static extern int LsaNtStatusToWinError(uint status);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr policyHandle);

        /// <summary>
        /// The two access bits OpenPolicy combines into 0x00000810 for the policy handle.
        /// </summary>
        private const int POLICY_CREATE_ACCOUNT = 0x00000010;
        private const int POLICY_LOOKUP_NAMES = 0x00000800;
        /// <summary>
        /// The NTSTATUS LsaRemoveAccountRights returns when the account has no entry in the policy.
        /// </summary>
        private const uint STATUS_OBJECT_NAME_NOT_FOUND = 0xC0000034;
        /// <summary>
        /// Bytes per UTF-16 character, used to turn character counts into the byte lengths
        /// LSA_UNICODE_STRING holds.
        /// </summary>
        private const int UnicodeEncodingCharSize = 2;

        /// <summary>
        /// grants the right (e.g. "SeServiceLogonRight") to the account; throws when the policy refuses
        /// </summary>
        public void AddPrivileges(string account, string privilege)
        {
            // The SID is resolved before the policy is opened, so an unknown account throws while
            // no handle exists yet.
            byte[] sid = GetSid(account);
            IntPtr policy = OpenPolicy();
            try
            {
                // The count 1 matches the one-element array built by Rights.
                Check(LsaAddAccountRights(policy, sid, Rights(privilege), 1), "LsaAddAccountRights", account, privilege);
            }
            finally
            {
                LsaClose(policy);
            }
        }

        /// <summary>
        /// takes the right away from the account; an account that holds no right at all has nothing to lose
        /// </summary>
        public void RemovePrivileges(string account, string privilege)
        {
            byte[] sid = GetSid(account);
            IntPtr policy = OpenPolicy();
            try
            {
                // With allRights false, only the named right is removed.
                uint status = LsaRemoveAccountRights(policy, sid, false, Rights(privilege), 1);
                // An account with nothing in the policy has nothing to remove, so that status
                // counts as success; any other nonzero status throws.
                if (status != STATUS_OBJECT_NAME_NOT_FOUND)
                {
                    Check(status, "LsaRemoveAccountRights", account, privilege);
                }
            }
            finally
            {
                LsaClose(policy);
            }
        }

        private static byte[] GetSid(string account)
        {
            // Translate throws for a name that does not map to an account.
            SecurityIdentifier sid = (SecurityIdentifier)new NTAccount(account).Translate(typeof(SecurityIdentifier));
            byte[] binary = new byte[sid.BinaryLength];
            // Fills the buffer from offset 0 with the SID in the binary form the LSA calls take.
            sid.GetBinaryForm(binary, 0);
            return binary;
        }

        private static IntPtr OpenPolicy()
        {
            LSA_OBJECT_ATTRIBUTES attributes = new LSA_OBJECT_ATTRIBUTES();
            // Only Length is set; the other fields stay zero. IntPtr.Zero as the system name opens
            // the local machine's policy.
            attributes.Length = Marshal.SizeOf(typeof(LSA_OBJECT_ATTRIBUTES));
            IntPtr policy;
            // Passing null for the account leaves the account and the right out of the error text.
            Check(LsaOpenPolicy(IntPtr.Zero, ref attributes, POLICY_CREATE_ACCOUNT | POLICY_LOOKUP_NAMES, out policy), "LsaOpenPolicy", null, null);
            return policy;
        }

        private static LSA_UNICODE_STRING[] Rights(string privilege)
        {
            LSA_UNICODE_STRING right = new LSA_UNICODE_STRING();
            right.Buffer = privilege;
            // Example: "SeServiceLogonRight" has 19 characters, so Length is 38 and MaximumLength
            // is 40, with room for a terminating null.
            right.Length = (ushort)(privilege.Length * UnicodeEncodingCharSize);
            right.MaximumLength = (ushort)(right.Length + UnicodeEncodingCharSize);
            return new LSA_UNICODE_STRING[] { right };
        }

        private static void Check(uint status, string function, string account, string privilege)
        {
            // 0 is success; every other status, warnings included, throws.
            if (status != 0)
            {
                string target = account == null ? "" : " (" + account + ", " + privilege + ")";
                int error = LsaNtStatusToWinError(status);
                // The NTSTATUS is converted to a Win32 code, which becomes NativeErrorCode. The
                // inner Win32Exception only supplies the system text for that code, giving for
                // example "LsaOpenPolicy failed: Access is denied."
                throw new Win32Exception(error, function + target + " failed: " + new Win32Exception(error).Message);
            }
        }
    }
}
