using Microsoft.Win32;
using MWInstallManager.OMInstall;
using Xunit;

namespace MWInstallManager.Tests
{
    public class WindowsAccountTests
    {
        private const string WelcomeScreenUserList = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon\SpecialAccounts\UserList";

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
            Assert.False(MWServiceAccount.ResetAccount("MWSvcTestLocal", "Pa55word!", false, out error));
            Assert.Contains("Failed to create or update the local account MWSvcTestLocal", error);
            Assert.False(MWServiceAccount.ResetAccount(@".\MWSvcTestLocal", "Pa55word!", true, out error));
            Assert.Contains("Failed to create or update the local account", error);

            try
            {
                Assert.False(MWServiceAccount.ResetAccount(@"CORP\MWSvcTestDomain", "Pa55word!", true, out error));
                using (RegistryKey userList = Registry.LocalMachine.OpenSubKey(WelcomeScreenUserList))
                {
                    Assert.Equal(0, userList.GetValue("MWSvcTestDomain"));
                }
            }
            finally
            {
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
            Assert.False(MWServiceAccount.ValidateMWServiceAccount(@"CORP\MWService", "Pa55word!", out error));
            Assert.StartsWith("Failed to use the Onsite Manager Windows service account to login to the local machine.", error);
            Assert.False(MWServiceAccount.AddLogonRights("MWService"));
            Assert.False(MWServiceAccount.DoesMWServiceAccountExist(@".\MWService"));
        }
    }
}
