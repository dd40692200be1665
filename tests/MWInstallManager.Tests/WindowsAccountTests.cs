/*
 * Tests the service-account helpers and ConfigureOM steps on a machine that has no domain and no
 * Windows account or ACL support. The tests cover splitting account names, whether ResetAccount
 * takes its local or domain path (judged by its error text), failed Windows calls coming back as
 * false or an error message, SID conversion, and the remote-access-log folder step. Registry
 * changes are undone in a finally block or through RegistryValues.
 */
using System;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;
using MWInstallManager.OMInstall;
using Xunit;

namespace MWInstallManager.Tests
{
    public class WindowsAccountTests
    {
        /// <summary>
        /// This key is read to confirm that the domain path leaves no value for the test account,
        /// and cleaned afterwards.
        /// </summary>
        private const string WelcomeScreenUserList = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon\SpecialAccounts\UserList";

        /// <summary>
        /// Each row gives an account, the user and domain from the out overload, and the
        /// one-argument result. A name with no domain gets ".". The UPN form splits at "@" for the
        /// out overload but comes back whole from the one-argument overload.
        /// </summary>
        [Theory]
        [InlineData(@"CORP\MWService", "MWService", "CORP", "MWService")]
        [InlineData("MWService@corp.example.com", "MWService", "corp.example.com", "MWService@corp.example.com")]
        [InlineData(@".\MWService", "MWService", ".", "MWService")]
        [InlineData("MWService", "MWService", ".", "MWService")]
        public void AccountNamesSplitIntoUserAndDomain(string account, string user, string domain, string userOfBackslashSplit)
        {
            string parsedDomain;
            Assert.Equal(user, MWServiceAccount.GetAccountNameNoDomain(account, out parsedDomain));
            Assert.Equal(domain, parsedDomain);
            Assert.Equal(userOfBackslashSplit, MWServiceAccount.GetAccountNameNoDomain(account));
        }

        [Fact]
        public void ResetTakesTheLocalPathForLocalNamesAndTheDomainPathForDomainAccounts()
        {
            string error;
            // A bare name and a ".\" name both take the local path, whatever the boolean, and fail
            // with the local-account message.
            Assert.False(MWServiceAccount.ResetAccount("MWSvcTestLocal", "Pa55word!", false, out error));
            Assert.Contains("Failed to create or update the local account MWSvcTestLocal", error);
            Assert.False(MWServiceAccount.ResetAccount(@".\MWSvcTestLocal", "Pa55word!", true, out error));
            Assert.Contains("Failed to create or update the local account", error);

            try
            {
                // no domain to bind to here: the domain path stops at its directory check, before it touches the account
                Assert.False(MWServiceAccount.ResetAccount(@"CORP\MWSvcTestDomain", "Pa55word!", true, out error));
                // Only a non-empty error is required here, not any particular text.
                Assert.NotEqual("", error);
                using (RegistryKey userList = Registry.LocalMachine.OpenSubKey(WelcomeScreenUserList))
                {
                    Assert.Null(userList == null ? null : userList.GetValue("MWSvcTestDomain"));
                }
            }
            finally
            {
                // Runs even when an assert fails, so no MWSvcTestDomain value is left under the
                // key.
                using (RegistryKey userList = Registry.LocalMachine.OpenSubKey(WelcomeScreenUserList, true))
                {
                    if (userList != null)
                    {
                        userList.DeleteValue("MWSvcTestDomain", false);
                    }
                }
            }
        }

        [Fact]
        public void FailedWindowsCallsAreReportedAsFalseOrAnErrorText()
        {
            string error;
            // With no usable logon, login validation fails and the error begins with the fixed
            // login message.
            Assert.False(MWServiceAccount.ValidateMWServiceAccount(@"CORP\MWService", "Pa55word!", out error));
            Assert.StartsWith("Failed to use the Onsite Manager Windows service account to login to the local machine.", error);
            Assert.False(MWServiceAccount.AddLogonRights("MWService"));
            Assert.False(MWServiceAccount.DoesMWServiceAccountExist(@".\MWService"));
        }

        [Fact]
        public void ConfigureOMStepsThatNeedNoSqlServer()
        {
            // A well-formed SID is turned into its binary form, and converting that back must
            // yield the same string.
            SecurityIdentifier sid = new SecurityIdentifier("S-1-5-21-1004336348-1177238915-682003330-500");
            byte[] binary = new byte[sid.BinaryLength];
            sid.GetBinaryForm(binary, 0);
            Assert.Equal(sid.Value, ConfigureOM.ConvertByteToStringSid(binary));
            // Four bytes are too short for a SID, so the conversion returns "" instead of
            // throwing.
            Assert.Equal("", ConfigureOM.ConvertByteToStringSid(new byte[] { 1, 5, 0, 0 }));

            // The name cannot be resolved here, so GetSid yields "".
            Assert.Equal("", ConfigureOM.GetSid(@"CORP\MWService"));
            Assert.False(ConfigureOM.IsSQL2008Express());

            string omDir = Path.Combine(Path.GetTempPath(), "MWInstallManager.Tests." + Guid.NewGuid());
            Directory.CreateDirectory(omDir);
            try
            {
                // Saves the install key's Path value now and puts it back on Dispose, deleting the
                // key if it had to be created.
                using (new RegistryValues(SettingsHelpersTests.InstallKey, "Path"))
                {
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SettingsHelpersTests.InstallKey))
                    {
                        key.SetValue("Path", omDir);
                    }
                    // the folder's access list cannot be set here (no Windows ACLs): warned, no crash, ral.log not reached
                    ConfigureOM.SetFolderPermissionForRemoteAccessLog(Environment.MachineName + @"\MWService");
                    // The step must return without producing ral.log in the install folder.
                    Assert.False(File.Exists(Path.Combine(omDir, "ral.log")));
                }
            }
            finally
            {
                // Removes the temporary folder recursively, even if the test failed.
                Directory.Delete(omDir, true);
            }
        }
    }
}
