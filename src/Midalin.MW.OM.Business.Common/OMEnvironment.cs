using LANRITOR.Common;
using System;
using System.DirectoryServices;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;

namespace Midalin.MW.OM.Business.Common
{
    /// <summary>
    /// facts about this Windows machine
    /// </summary>
    public static class OMEnvironment
    {
        /// <summary>
        /// the Windows edition's name, as Windows records it; "" when it cannot be read
        /// </summary>
        public static string GetOSName()
        {
            return Utils.ReadRegistryValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName").Trim();
        }

        public static bool IsWorkStation(out string errMsg)
        {
            return OSVersionHelper.IsWorkStation(out errMsg);
        }

        #region MW service account

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword,
            int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// The standard logon provider of the system.
        /// </summary>
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        /// <summary>
        /// A DWORD 0 named after a user under this key hides that user from the Welcome screen.
        /// </summary>
        private const string WinlogonUserListKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon\SpecialAccounts\UserList";

        // Win32_ComputerSystem.DomainRole 0 to 5
        private static readonly string[] DomainRoles =
        {
            "Standalone Workstation", "Member Workstation", "Standalone Server", "Member Server",
            "Backup Domain Controller", "Primary Domain Controller"
        };

        /// <summary>
        /// the user this installer runs as, "DOMAIN\user"
        /// </summary>
        public static string GetCurrentUser()
        {
            return WindowsIdentity.GetCurrent().Name;
        }

        /// <summary>
        /// true when this machine is a member of a domain (WMI Win32_ComputerSystem); domainRole receives its role
        /// (e.g. "Member Server"); false with the reason in error when WMI cannot tell
        /// </summary>
        public static bool IsPartOfDomain(ref string domainRole, out string error)
        {
            error = "";
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT PartOfDomain, DomainRole FROM Win32_ComputerSystem"))
                {
                    foreach (ManagementObject computer in searcher.Get())
                    {
                        int role = Convert.ToInt32(computer["DomainRole"]);
                        // A role outside 0 to 5 is returned as its number, for example "6".
                        domainRole = role >= 0 && role < DomainRoles.Length ? DomainRoles[role] : role.ToString();
                        return Convert.ToBoolean(computer["PartOfDomain"]);
                    }
                }
                // Reached only when the query yields no instance. domainRole then keeps the value
                // passed in.
                error = "Win32_ComputerSystem returned no computer.";
            }
            catch (Exception ex)
            {
                error = "IsPartOfDomain() failed: " + ex.Message;
            }
            return false;
        }

        /// <summary>
        /// logs the account on (LogonUser) to check its name and password; a failed logon gives its Win32 error
        /// in errorCode (1385: the account lacks the right to this logon type)
        /// </summary>
        public static bool ValidateUser(string userName, string domain, string password, LogonType logonType, out int errorCode)
        {
            errorCode = 0;
            IntPtr token;
            // The token only proves that the logon worked, and it is closed at once.
            if (!LogonUser(userName, domain, password, (int)logonType, LOGON32_PROVIDER_DEFAULT, out token))
            {
                // Must be read right after the failed call, before another call with SetLastError
                // overwrites it.
                errorCode = Marshal.GetLastWin32Error();
                return false;
            }
            CloseHandle(token);
            return true;
        }

        /// <summary>
        /// keeps the account off the Welcome screen (Winlogon's SpecialAccounts\UserList)
        /// </summary>
        public static bool HideMWServiceFromWindowsWelcomeScreen(string accountName, out string message)
        {
            message = "";
            try
            {
                string domainName;
                // The domain part is dropped, so "DOMAIN\svc" and ".\svc" write the same value
                // name.
                string userName = UserAccount.GetAccountNameNoDomain(accountName, out domainName);
                using (RegistryKey userList = Registry.LocalMachine.CreateSubKey(WinlogonUserListKey))
                {
                    // Rerunning only overwrites the same value.
                    userList.SetValue(userName, 0, RegistryValueKind.DWord);
                }
                return true;
            }
            catch (Exception ex)
            {
                message = "Unable to hide the account " + accountName + " from the Welcome screen: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// creates the local account or sets the password of the existing one, keeps its password from expiring,
        /// enables and unlocks it, makes it a member of the local Administrators group and hides it from the Welcome screen
        /// </summary>
        public static bool ResetLocalMWServiceAccount(string accountName, string password, out string error)
        {
            error = "";
            string domainName;
            string userName = UserAccount.GetAccountNameNoDomain(accountName, out domainName);
            DirectoryEntry user = null;
            try
            {
                // The WinNT provider addresses the local accounts of this machine.
                using (DirectoryEntry computer = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer"))
                {
                    try
                    {
                        // Find throws a COMException rather than returning null when the user does
                        // not exist.
                        user = computer.Children.Find(userName, "user");
                    }
                    catch (COMException)
                    {
                        user = null; // no such user
                    }

                    if (user == null)
                    {
                        user = computer.Children.Add(userName, "user");
                        // The WinNT provider takes the password before the first CommitChanges,
                        // and the account is created with it. A password the local policy rejects
                        // throws and ends in the catch.
                        user.Invoke("SetPassword", new object[] { password });
                        user.Invoke("Put", new object[] { "Description", "Managed Workplace service account" });
                        user.CommitChanges();
                    }
                    else
                    {
                        user.Invoke("SetPassword", new object[] { password });
                    }

                    using (user)
                    {
                        // The other flags are kept. For example, 0x0202 (normal and disabled)
                        // becomes 0x10200.
                        int flags = (int)user.Properties["UserFlags"].Value;
                        user.Properties["UserFlags"].Value = (flags | (int)AdsUserFlags.PasswordDoesNotExpire) & ~(int)AdsUserFlags.AccountDisabled;
                        user.InvokeSet("IsAccountLocked", false);
                        user.CommitChanges();

                        string groupDomain;
                        string groupName = UserAccount.GetAccountNameNoDomain(UserAccount.GetBuiltinAdministratorsGroupAccountName(), out groupDomain);
                        using (DirectoryEntry administrators = computer.Children.Find(groupName, "group"))
                        {
                            // Add fails for an existing member, so the check lets a rerun on an
                            // existing account succeed.
                            if (!(bool)administrators.Invoke("IsMember", new object[] { user.Path }))
                            {
                                administrators.Invoke("Add", new object[] { user.Path });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (user != null)
                {
                    user.Dispose(); // the using below was not reached, or has disposed it already
                }
                error = "Failed to create or update the local account " + accountName + ": " + ex.Message;
                return false;
            }

            string message;
            // A failure to hide the account does not fail the reset: the method returns true with
            // the message in error.
            if (!HideMWServiceFromWindowsWelcomeScreen(accountName, out message))
            {
                error = message;
            }
            return true;
        }

        /// <summary>
        /// clears "Deny this user permissions to log on to any Terminal Server" (Terminal Services AllowLogon) of the domain user
        /// </summary>
        public static bool UncheckDenyLogonTerminalServer(DirectoryEntry user, out string error)
        {
            error = "";
            try
            {
                // 1 allows logon to Terminal Servers; 0 denies it.
                user.InvokeSet("AllowLogon", 1);
                user.CommitChanges();
                return true;
            }
            catch (Exception ex)
            {
                error = "Unable to allow " + user.Path + " to log on to Terminal Servers: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// the same for the domain account named "DOMAIN\user", looked up in this machine's domain
        /// </summary>
        public static bool UncheckDenyLogonTerminalServer(string accountName, out string error)
        {
            string domainName;
            // The domain part is ignored, and the lookup is by samAccountName only.
            string userName = UserAccount.GetAccountNameNoDomain(accountName, out domainName);
            try
            {
                // The name is escaped so that characters such as * or ( match literally instead of
                // changing the filter.
                using (DirectorySearcher search = new DirectorySearcher("(&(objectCategory=user)(samAccountName=" + EscapeLdapFilterValue(userName) + "))"))
                {
                    // Only the first match is used.
                    SearchResult result = search.FindOne();
                    if (result == null)
                    {
                        error = "The domain account " + accountName + " was not found.";
                        return false;
                    }
                    using (DirectoryEntry user = result.GetDirectoryEntry())
                    {
                        return UncheckDenyLogonTerminalServer(user, out error);
                    }
                }
            }
            catch (Exception ex)
            {
                error = "Unable to find the domain account " + accountName + ": " + ex.Message;
                return false;
            }
        }

        private static string EscapeLdapFilterValue(string value)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '\\' || c == '*' || c == '(' || c == ')' || c == '\0')
                {
                    // For example, '*' becomes \2a and '(' becomes \28.
                    escaped.AppendFormat("\\{0:x2}", (int)c);
                }
                else
                {
                    escaped.Append(c);
                }
            }
            return escaped.ToString();
        }

        #endregion
    }
}
