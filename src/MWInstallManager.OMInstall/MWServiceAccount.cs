/*
 * Creates, repairs and checks the Windows account that the installed services run under, either on
 * the local machine or in the Active Directory domain the machine belongs to. ResetAccount chooses
 * the local or the domain path from the form of the account name. The domain path binds through
 * RootDSE, creates or repairs the user, adds it to the domain and enterprise administrator groups,
 * then grants service and batch logon rights through the LSA wrapper. ValidateMWServiceAccount
 * tries a service-type logon and, for one error code, grants logon rights and tries once more.
 * Most methods catch their own exceptions and report failure through a bool plus an out or ref
 * error string, logging each step to the setup log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Management;
using LANRITOR.Common;
using LANRITOR.Setup;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Security.Principal;
using Midalin.MW.OM.Business.Common;
using System.DirectoryServices.AccountManagement;


namespace MWInstallManager.OMInstall
{
    /// <summary>
    /// Only static methods and no fields, so calls share no state apart from the registry,
    /// directory and local policy they change.
    /// </summary>
    public class MWServiceAccount
    {
        #region methods

        //  Get the service account based upon what is stored in the registry when the service account was setup on this machine.
        public static string GetServiceAccountUserName()
        {
            // Returns "" when the key or the value is missing or reading throws, so callers must
            // treat an empty result as "no saved account". A missing value is logged as a warning,
            // while a missing key or an exception is logged as fatal; nothing is thrown to the
            // caller.
            string userName = "";
            try
            {
                // Opened read-only because the value is only read here; the ObjectName value holds
                // the account name saved when the service account was set up.
                RegistryKey iKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\QuaveNo\Managed Workplace\Onsite Manager\Install", false);
                if (iKey != null)
                {
                    object objectName = iKey.GetValue("ObjectName");
                    if (objectName != null)
                    {
                        userName = objectName.ToString();
                    }
                    else
                    {
                        SetupLog.Warn("Service account name was not saved.");
                    }
                    iKey.Close();
                }
                else
                {
                    SetupLog.Fatal("Failed to get Managed Workplace service account info - OM Install key does not exist.");
                }
            }
            catch (Exception ex)
            {
                SetupLog.Fatal("GetServiceAccountUserName Exception: " + ex);
            }

            return userName;
        }

        /// <summary>
        /// Returns the text after the first backslash, so "CORP\svc" gives "svc" and ".\svc" also
        /// gives "svc", while a name with no backslash comes back unchanged. With more than one
        /// backslash only the second segment is kept ("a\b\c" gives "b"). A null argument throws
        /// from Split.
        /// </summary>
        public static string GetAccountNameNoDomain(string strAccountName)
        {
            string strName = "";
            string[] arrAccountName = strAccountName.Split('\\');
            if (arrAccountName.Length > 1)
            {
                strName = arrAccountName[1];
            }
            else
            {
                strName = strAccountName; // No domain and no local machine flag (eg. ".\")
            }

            return strName;
        }

        // Strip domain name to get account name and return the domain name through the parameter
        public static string GetAccountNameNoDomain(string strAccountName, out string strDomainName)
        {
            // Delegates to UserAccount, so how the domain part is split out here follows that
            // class, not the single-argument overload above.
            return UserAccount.GetAccountNameNoDomain(strAccountName, out strDomainName);
        }


        // Returns true if the account is successfully modified or created.
        public static bool ResetAccount(string accountName, string password, bool bPartofDomain, out string strError)
        {
            // Starts as success and is overwritten by whichever reset branch runs; only an
            // exception escaping that branch forces false in this method.
            bool bNoError = true;
            strError = "";

            try
            {

                // The name is only inspected when the machine is in a domain: "svc" and ".\svc"
                // still take the local path, while "CORP\svc" takes the domain path. Outside a
                // domain every name, even "CORP\svc", is handled as a local account.
                if (bPartofDomain)
                {
                    string[] arrAccountName = accountName.Split('\\');
                    if (arrAccountName.Length == 1 || accountName.StartsWith(".\\"))
                    {
                        // No domain. There is no local machine flag (eg. ".\")
                        bNoError = ResetLocalAccount(accountName, password, out strError);
                    }
                    else
                    {
                        bNoError = ResetDomainAccount(accountName, password, out strError);
                    }
                }
                else
                {
                    bNoError = ResetLocalAccount(accountName, password, out strError);
                }
            }
            catch (Exception ex)
            {
                bNoError = false;
                // Appends rather than replaces, so any message the branch set before throwing is
                // kept, with the exception message on a new line.
                strError = strError + System.Environment.NewLine + ex.Message;
                SetupLog.Fatal("ResetAccount(): " + ex.ToString());
            }

            return bNoError;

        }

        /// <summary>
        /// Creates the domain user when the search finds none, otherwise repairs the existing one;
        /// then both cases hide the account from the welcome screen and grant service and batch
        /// logon rights. Only a failed LDAP check, a failed creation or a failed password set
        /// return early; other failures make the result false but later steps still run. strError
        /// ends up holding the account-phase messages, then the service-right message, then the
        /// batch-right message.
        /// </summary>
        private static bool ResetDomainAccount(string strAccountName, string strAccountPassword, out string strError)
        {
            strError = "";
            SetupLog.Info("Handle domain account - " + strAccountName);
            bool bNoError = true;

            // Returns before any directory work when the bind fails, which skips creation, group
            // membership and the logon rights below; strError then holds the bind exception
            // message.
            if (!IsLDAPConnectionOK(out strError))
            {
                // need to join a domain or add Logon Rights.
                return false;
            }

            string strDomainName = "";
            // The domain part goes to AddToGroup, while the short name becomes the samAccountName
            // and the CN used in the search and the creation below.
            string strAccountNameNoDomain = GetAccountNameNoDomain(strAccountName, out strDomainName);

            try
            {
                // The default naming context comes from the domain the machine is bound to, so the
                // search and any new user use that domain whatever domain part the account name
                // carries.
                using (DirectoryEntry root = new DirectoryEntry("LDAP://RootDSE"))
                {

                    // get the domain name to use in the query
                    string defaultNamingContext = root.Invoke("GET", new object[] { "defaultNamingContext" }).ToString();
                    using (DirectoryEntry dSERootEntry = new DirectoryEntry("LDAP://" + defaultNamingContext))
                    {
                        // Reads the distinguishedName of the domain root, for example
                        // DC=corp,DC=local, and binds a new entry to it with Secure authentication
                        // and null credentials, so the directory is accessed as the current
                        // Windows user.
                        string dQuery = String.Format(dSERootEntry.Invoke("GET", new object[] { "distinguishedName" }).ToString());
                        using (DirectoryEntry dSSearchEntry = new DirectoryEntry("LDAP://" + dQuery, null, null, System.DirectoryServices.AuthenticationTypes.Secure))
                        {
                            using (DirectorySearcher search = new DirectorySearcher(dSSearchEntry))
                            {
                                // The short name is escaped before it goes into the filter, so
                                // characters such as * or ( cannot change the query;
                                // objectCategory=user limits matches to user objects.
                                search.Filter = "(&(objectCategory=user)(samAccountName=" + EscapeLdapFilterValue(strAccountNameNoDomain) + "))";
                                // A page size turns on paged retrieval, so a subtree search over a
                                // large domain is not cut off at the server's size limit;
                                // referrals to other directory servers are followed.
                                search.PageSize = 10;
                                search.CacheResults = false;
                                search.ReferralChasing = ReferralChasingOption.All;
                                search.PropertiesToLoad.Add("samAccountName");
                                search.SearchScope = SearchScope.Subtree;

                                // search for the account
                                using (SearchResultCollection rc = search.FindAll())
                                {
                                    // Zero matches means the user is new; otherwise only the first
                                    // match, rc[0], is used even when there are several.
                                    if (rc.Count == 0)
                                    {
                                        //  New, add now, then set password and enable the account
                                        using (DirectoryEntry dUser = dSSearchEntry.Children.Add("CN=" + strAccountNameNoDomain, "user"))
                                        {
                                            // The new user is added directly under the domain root
                                            // with CN equal to the short name, and samAccountName
                                            // and userPrincipalName both receive that same short
                                            // name.
                                            dUser.Properties["samAccountName"].Value = strAccountNameNoDomain;
                                            dUser.Properties["userPrincipalName"].Value = strAccountNameNoDomain;
                                            dUser.Properties["description"].Add("Managed Workplace service account");

                                            try
                                            {
                                                // The object must exist in the directory before
                                                // SetPassword can run on it, so it is committed
                                                // first; a failure here is reported as a likely
                                                // permissions problem and the method returns at
                                                // once.
                                                dUser.CommitChanges();
                                                SetupLog.Info("Added the domain user " + strAccountName + " to domain controller.");
                                            }
                                            catch (Exception ex)
                                            {
                                                bNoError = false;
                                                string strAddError = "Failed to add the new domain user " + strAccountName + Environment.NewLine +
                                                        "Make sure the current user " + Midalin.MW.OM.Business.Common.OMEnvironment.GetCurrentUser() + " has the domain administrator privilege.";

                                                SetupLog.Fatal(strAddError + Environment.NewLine + ex.ToString());
                                                strError = strError + Environment.NewLine;
                                                strError = strError + strAddError;
                                                return false;
                                            }


                                            // Set new password.
                                            try
                                            {
                                                // SetPassword sets the password without needing an
                                                // old one; if the domain policy rejects it the
                                                // method returns false at once, and the user
                                                // committed in the step above stays in the
                                                // directory.
                                                dUser.Invoke("SetPassword", new object[] { strAccountPassword });
                                                SetupLog.Info("Finished to set the password for the new domain user " + strAccountName + " on domain controller. ");
                                            }
                                            catch (Exception ex)
                                            {
                                                bNoError = false;
                                                string strPasswordError = "Failed to set password for the new domain user " + strAccountName + Environment.NewLine +
                                                        "Make sure the password follows the domain Password Policy.";

                                                SetupLog.Fatal(strPasswordError + Environment.NewLine + ex.ToString());
                                                strError = strError + Environment.NewLine;
                                                strError = strError + strPasswordError;
                                                return false;
                                            }


                                            // Writing the whole value replaces any flags the new
                                            // object was created with; since AccountDisabled is
                                            // not in the set, this write also enables the account,
                                            // and the password is set never to expire.
                                            AdsUserFlags userFlags = AdsUserFlags.NormalAccount | AdsUserFlags.DontExpirePassword | AdsUserFlags.ProfileRequired;

                                            dUser.Properties["userAccountControl"].Value = userFlags;
                                            dUser.CommitChanges();
                                            SetupLog.Info("Finished to set userAccountControl for the new domain user " + strAccountName + " on domain controller. ");


                                            // Check if the service account is a member of the Domain Admins group
                                            bNoError = AddToGroup(strDomainName, strAccountName, WellKnownSidType.AccountDomainAdminsSid, dUser, ref strError);
                                            // The Domain Admins result has already overwritten
                                            // bNoError and this result is folded in by the check
                                            // below, so the new-user branch ends true only if both
                                            // group additions succeed; both calls run even if the
                                            // first fails, and each one appends its own message to
                                            // strError.
                                            bool bInEnterpriseAdmins = AddToGroup(strDomainName, strAccountName, WellKnownSidType.AccountEnterpriseAdminsSid, dUser, ref strError);
                                            if (bNoError && !bInEnterpriseAdmins)
                                            {
                                                bNoError = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Exist, set flags and enable the account
                                        DirectoryEntry dUser = rc[0].GetDirectoryEntry(); // The Path is DNS domain path

                                        // An existing user gets the same flag set; a failure here
                                        // is only logged as a warning and adds nothing to
                                        // strError, but it still makes the result false.
                                        try
                                        {
                                            AdsUserFlags userFlags = AdsUserFlags.NormalAccount | AdsUserFlags.DontExpirePassword | AdsUserFlags.ProfileRequired;
                                            dUser.Properties["userAccountControl"].Value = userFlags;
                                            dUser.CommitChanges();
                                            SetupLog.Info("Updated userAccountControl for the existing domain user " + strAccountName + " on domain controller. ");
                                        }
                                        catch (Exception ex)
                                        {
                                            bNoError = false;
                                            SetupLog.Warn("Could not update userAccountControl for the existing domain account " + strAccountName + Environment.NewLine + ex.Message);
                                        }

                                        // Unlock
                                        try
                                        {
                                            // IsAccountLocked and AccountDisabled are ADSI user
                                            // properties read through InvokeGet, and their boxed
                                            // results are cast to bool.
                                            object oLock = dUser.InvokeGet("IsAccountLocked");
                                            if ((bool)oLock)
                                            {
                                                // Clear the Account Lockout Time to unlock the account
                                                dUser.Properties["LockOutTime"].Value = 0;
                                                // Committing a zero lockout time is what clears the
                                                // lockout in the directory.
                                                dUser.CommitChanges();
                                                SetupLog.Info("Account was locked. Set it to unlock");
                                            }

                                            object oDisable = dUser.InvokeGet("AccountDisabled");
                                            if ((bool)oDisable)
                                            {
                                                // Clears only the AccountDisabled bit and keeps the
                                                // rest, so a value that has the disabled,
                                                // normal-account and never-expire bits set keeps the
                                                // last two.
                                                int val = (int)dUser.Properties["userAccountControl"].Value;
                                                dUser.Properties["userAccountControl"].Value = val & ~(long)AdsUserFlags.AccountDisabled;
                                                dUser.CommitChanges();
                                                SetupLog.Info("Account was disabled. Enabled it.");
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            bNoError = false;
                                            strError = "Unable to unlock/enable the domain account" + strAccountName;
                                            SetupLog.Warn(strError + Environment.NewLine + ex.Message);
                                        }

                                        // Uncheck deny logon on terminal servers.
                                        if (!OSVersionHelper.IsWorkStation(out strError) && !OMEnvironment.UncheckDenyLogonTerminalServer(dUser, out strError))
                                        {
                                            // Runs only on non-workstation systems, and only a
                                            // failed uncheck is logged. Both calls assign strError
                                            // through out, so the message it held before is
                                            // replaced here.
                                            SetupLog.Warn("Unable to uncheck \"Deny this user permissions to log on to any Terminal Server\"" + Environment.NewLine + strError);
                                        }


                                        // Make sure that the user is in the Domain Admins and Enterprise Admins groups
                                        bNoError &= AddToGroup(strDomainName, strAccountName, WellKnownSidType.AccountDomainAdminsSid, dUser, ref strError);

                                        // Unlike the new-user branch, the Domain Admins result is
                                        // AND-ed into bNoError, so an earlier warning-level
                                        // failure above still keeps the result false.
                                        bool bInEnterpriseAdmins = AddToGroup(strDomainName, strAccountName, WellKnownSidType.AccountEnterpriseAdminsSid, dUser, ref strError);
                                        if (bNoError && !bInEnterpriseAdmins)
                                        {
                                            bNoError = false;
                                        }
                                        // The entry taken from the search result is disposed by
                                        // hand because it was not created in a using block.
                                        dUser.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches bind, search or commit failures that the inner handlers do not catch,
                // and appends the message to strError directly, with no separator.
                bNoError = false;
                strError = strError + ex.Message;

                SetupLog.Fatal("ResetDomainAccount() Exception: " + ex.ToString());
            }


            // Hide Managed Workplace Service Account
            string strMessage;
            // Runs whether or not the account phase failed, and its message is discarded; only the
            // logon-right results below affect the return value.
            OMEnvironment.HideMWServiceFromWindowsWelcomeScreen(strAccountName, out strMessage);


            // strError is saved because AddBatchLogonRight takes it as its out argument and
            // overwrites it; the three parts are then joined in account, service and batch order.
            string strAccountError = strError;
            string strServiceLogonError;
            // Add LogonRights.
            bNoError &= AddServiceLogonRight(strAccountName, out strServiceLogonError);
            // strAccountName, including any domain part, is passed to both logon-right helpers;
            // with &= a failure in either one makes the result false, and both calls always run.
            bNoError &= AddBatchLogonRight(strAccountName, out strError);

            strError = strAccountError + strServiceLogonError + strError;
            return bNoError;
        }


        // Add to the group if it is not a member yet
        private static bool AddToGroup(
                            string domainName,
                            string accountName,
                            WellKnownSidType groupSid,
                            DirectoryEntry dUser,
                            ref string error)
        {
            // Returns false only when an exception is thrown; a group that cannot be found is
            // logged at info level and still counts as success. error is ref so that messages are
            // appended to what the caller has already collected.
            bool bSuccess = true;
            string localizedGroupName = "";
            try
            {
                // Get the localized group account name
                SecurityIdentifier secID = new SecurityIdentifier(groupSid, WindowsIdentity.GetCurrent().User.AccountDomainSid);

                // The group SID is built from the well-known type and the domain SID of the
                // current Windows user, then translated to DOMAIN\Name, so the group name found
                // matches the system language rather than a fixed English name.
                NTAccount ntAccount = (NTAccount)secID.Translate(typeof(NTAccount));

                localizedGroupName = ntAccount.Value;

                string strDomainName = "";
                // Only the short group name is kept because the directory search below matches
                // samAccountName, which has no domain part.
                localizedGroupName = GetAccountNameNoDomain(localizedGroupName, out strDomainName);

                using (DirectoryEntry root = new DirectoryEntry("LDAP://RootDSE"))
                {
                    // get the domain name to use in the query
                    string defaultNamingContext = root.Invoke("GET", new object[] { "defaultNamingContext" }).ToString();
                    using (DirectoryEntry dSERootEntry = new DirectoryEntry("LDAP://" + defaultNamingContext))
                    {
                        string dQuery = String.Format(dSERootEntry.Invoke("GET", new object[] { "distinguishedName" }).ToString());
                        using (DirectoryEntry dSSearchEntry = new DirectoryEntry("LDAP://" + dQuery, null, null, System.DirectoryServices.AuthenticationTypes.Secure))
                        {
                            using (DirectorySearcher search = new DirectorySearcher(dSSearchEntry))
                            {
                                // Searches from the domain root the same way ResetDomainAccount
                                // does, but for group objects with the localized short name.
                                search.Filter = "(&(objectCategory=group)(samAccountName=" + EscapeLdapFilterValue(localizedGroupName) + "))";
                                search.PageSize = 10;
                                search.CacheResults = false;
                                search.ReferralChasing = ReferralChasingOption.All;
                                search.SearchScope = SearchScope.Subtree;
                                search.PropertiesToLoad.Add("samAccountName");

                                // search for the account
                                using (SearchResultCollection rsc = search.FindAll())
                                {
                                    // Only the first matching group is used.
                                    if (rsc.Count > 0)
                                    {
                                        using (DirectoryEntry groupEntry = rsc[0].GetDirectoryEntry())
                                        {
                                            if (groupEntry != null)
                                            {
                                                // IsMember and Add both take the user's ADsPath;
                                                // checking first means a user already in the group
                                                // is left alone and nothing is committed, so running
                                                // the reset again does not fail here.
                                                Object isMember = groupEntry.Invoke("IsMember", new Object[] { dUser.Path });
                                                if (!(bool)isMember)
                                                {
                                                    groupEntry.Invoke("Add", new Object[] { dUser.Path });
                                                    groupEntry.CommitChanges();
                                                    SetupLog.Info(string.Format("Added the new domain user {0} to group {1} - {2} ", accountName, localizedGroupName, dUser.Path));
                                                }
                                            }
                                            else
                                            {
                                                SetupLog.Info(string.Format("Failed to find group entry {0}", localizedGroupName));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        SetupLog.Info(string.Format("Group account = 0. Failed to find group entry {0}", localizedGroupName));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bSuccess = false;

                // localizedGroupName is still empty if the failure came before the translation,
                // and the message then names no group.
                string strGroupError = string.Format("Unable to add {0} to group {1}.", accountName, localizedGroupName);
                SetupLog.Fatal(strGroupError + Environment.NewLine + ex.ToString());
                error = error + Environment.NewLine;
                error = error + strGroupError;
            }

            return bSuccess;
        }

        // Escape the characters that have a meaning in an LDAP search filter
        private static string EscapeLdapFilterValue(string value)
        {
            // Null and empty come back unchanged; concatenating either into the filter leaves the
            // value after samAccountName= empty.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Each listed character becomes a backslash followed by two hex digits of its code, so
            // "a*(b)" becomes "a\2a\28b\29"; the backslash itself is escaped as well, so a
            // backslash already in the value cannot start an escape.
            StringBuilder escaped = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        escaped.Append("\\5c");
                        break;
                    case '*':
                        escaped.Append("\\2a");
                        break;
                    case '(':
                        escaped.Append("\\28");
                        break;
                    case ')':
                        escaped.Append("\\29");
                        break;
                    case '\0':
                        escaped.Append("\\00");
                        break;
                    default:
                        escaped.Append(c);
                        break;
                }
            }
            return escaped.ToString();
        }

        private static bool ResetLocalAccount(string strAccountName, string strAccountPassword, out string strError)
        {
            // The whole local reset is delegated; this wrapper only adds the log lines and passes
            // the error text through unchanged.
            SetupLog.Info("Handle local user - " + strAccountName);
            bool bNoError = OMEnvironment.ResetLocalMWServiceAccount(strAccountName, strAccountPassword, out strError);
            if (!bNoError)
            {
                SetupLog.Fatal("ResetLocalMWServiceAccount(): " + strError);
            }

            return bNoError;
        }

        public static bool DoesMWServiceAccountExist(string strAccountName)
        {
            // Searches only the local machine's accounts through the WinNT provider using the
            // short name, so a domain account name is checked as if it were a local one. Any
            // exception, including the one Children.Find throws when no such user exists, is
            // swallowed and gives false.
            bool bFound = false;

            // Called outside the try, so a null name throws to the caller instead of returning
            // false.
            string strAccountNameNoDomain = GetAccountNameNoDomain(strAccountName);

            try
            {
                using (DirectoryEntry iDirectory = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer"))
                {
                    using (DirectoryEntry iEntry = iDirectory.Children.Find(strAccountNameNoDomain, "user"))
                    {
                        if (iEntry != null)
                        {
                            bFound = true;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return bFound;
        }

        public static bool AddDomainUserToLocalAdministratorsGroup(string strAccountName)
        {
            // Returns true when the account was already a member or has been added; an exception
            // whose text says the account is already a member is also counted as success.
            bool bSuccess = true;
            string message = "";

            // Get the localized domain and group account name
            string strDomainName = "";
            // The domain part builds the WinNT path of the user to add, and the administrators
            // group name comes from UserAccount so that it matches the system language.
            string strAccountNameNoDomain = GetAccountNameNoDomain(strAccountName, out strDomainName);

            string localizedGroupName = UserAccount.GetBuiltinAdministratorsGroupAccountName();
            localizedGroupName = GetAccountNameNoDomain(localizedGroupName);

            // Binds the local group by machine name and short group name through the WinNT
            // provider.
            DirectoryEntry group = new DirectoryEntry("WinNT://" + Environment.MachineName + "/" + localizedGroupName);
            try
            {
                if (group != null)
                {
                    bool foundUser = false;
                    // Members returns a COM collection; each item is wrapped in a DirectoryEntry
                    // only to read its path, then disposed.
                    object members = group.Invoke("Members", new object[0]);
                    IEnumerable groupMembers = (IEnumerable)members;
                    string domainPath = string.Format("WinNT://{0}/{1},user", strDomainName, strAccountNameNoDomain);
                    DirectoryEntry bundleUser = new DirectoryEntry(domainPath);
                    foreach (object groupMember in groupMembers)
                    {
                        DirectoryEntry member = new DirectoryEntry(groupMember);
                        // Path is WinNT://Domain name/UserName
                        string memberPath = member.Path;

                        memberPath = memberPath.Replace("WinNT://", "");
                        memberPath = memberPath.Replace("/", "\\");

                        if (memberPath.ToUpper() == strAccountName.ToUpper())
                        {
                            foundUser = true;
                        }
                        member.Dispose();
                    }

                    // Adds only when no member matched; if the add still runs into an existing
                    // membership, the catch below recognises the message and reports success.
                    if (!foundUser)
                    {
                        // Set the backup user to be an admin on the machine
                        group.Invoke("Add", new object[] { bundleUser.Path });
                        group.CommitChanges();
                    }
                    bundleUser.Dispose();
                }
                else
                {
                    bSuccess = false;
                    message = "Could not find the Administrators group on the local machine.";
                    SetupLog.Fatal(message);
                }
            }
            catch (Exception ex)
            {
                message = "AddDomainUserToLocalAdministratorsGroup() Exception: " + Environment.NewLine + ex.ToString();
                // The match is on the exception text, so this case is recognised only when the
                // message contains exactly that phrase.
                if (message.Contains("The specified account name is already a member"))
                {
                    SetupLog.Info("The specified account " + strAccountName + " is already a member of the local Administrators group.");
                    bSuccess = true;
                }
                else
                {
                    SetupLog.Fatal(message);
                    bSuccess = false;
                }
            }
            finally
            {
                // group is created before the try, so it is released here on every path.
                if (group != null)
                {
                    group.Close();
                    group.Dispose();
                }
            }
            return bSuccess;
        }

        public static bool AddLocalSystemUserToEventLogReaderGroup()
        {
            // http://msdn.microsoft.com/en-us/library/ms253633.aspx

            bool bSucceed = true;
            // Only a thrown exception makes the result false, and that failure is logged as a
            // warning, not as fatal.
            try
            {
                // Versions below 6.0 don't support this feature
                if (Environment.OSVersion.Version.Major < 6)
                {
                    return bSucceed;
                }

                // Event Log Readers

                // Get the localized domain and group account name
                string localizedGroupName = UserAccount.GetEventLogReaderGroupAccountName();
                // The localized group name from UserAccount is cut to its short name before it is
                // looked up in the machine context.
                localizedGroupName = GetAccountNameNoDomain(localizedGroupName);

                using (PrincipalContext localMachine = new PrincipalContext(ContextType.Machine))
                using (GroupPrincipal eventLogReaders = GroupPrincipal.FindByIdentity(localMachine, localizedGroupName))
                {
                    // "SY" is the SDDL alias for the Local System account, so the SID is built
                    // without any localized name and then looked up as a principal on the local
                    // machine.
                    SecurityIdentifier secId = new SecurityIdentifier("SY");
                    GroupPrincipal localSystem = GroupPrincipal.FindByIdentity(localMachine, IdentityType.Sid, secId.Value);
                    // Checking membership first avoids a save when the account is already in the
                    // group; Save writes the change to the local group.
                    if (!eventLogReaders.Members.Contains(localSystem))
                    {
                        eventLogReaders.Members.Add(localSystem);
                        eventLogReaders.Save();
                        SetupLog.Info(string.Format("Added account {0} to group {1}.", localSystem.Name, eventLogReaders.Name));
                    }
                    else
                    {
                        SetupLog.Info(string.Format("{0} account is already a member of group {1}.", localSystem.Name, eventLogReaders.Name));
                    }
                    // localSystem is disposed by hand because it was not created in a using
                    // clause; the context and the group are disposed by the using statements.
                    localSystem.Dispose();
                }
            }
            catch (Exception ex)
            {
                bSucceed = false;
                SetupLog.Warn("AddLocalSystemUserToEventLogReaderGroup Exception: " + ex.ToString());
            }
            return bSucceed;
        }

        public static bool AddLogonRights(string strAccountNameNoDomain)
        {
            // Returns false if the registry edits or any of the four LSA changes throw; each LSA
            // change has its own try, so the later ones still run after an earlier one fails.
            bool bSuccess = true;


            // V5 is not supported
            if (!Environment.OSVersion.Version.ToString().StartsWith("5.0"))
            {
                // The whole body is skipped, returning true, when the OS version string starts
                // with "5.0"; versions such as 5.1 or 6.1 run it.
                SetupLog.Info("Adding Logon rights for " + strAccountNameNoDomain);
                try
                {
                    //////////////////////////////////////////////////////////////////////////////////////////////////
                    // Registry changes.
                    //////////////////////////////////////////////////////////////////////////////////////////////////

                    // For Workstation. May not have this key.
                    string rootKeyName = @"SYSTEM\CurrentControlSet\Control\Terminal Server";
                    // Opened writable; when the key is absent the step is only warned about and
                    // the rest still runs.
                    RegistryKey terminalServer = Registry.LocalMachine.OpenSubKey(rootKeyName, true);
                    if (terminalServer != null)
                    {
                        // Allow remote connections
                        terminalServer.SetValue("fDenyTSConnections", 0);
                        terminalServer.Close();
                    }
                    else
                    {
                        SetupLog.Warn("Registry key " + rootKeyName + " does not exist.");
                    }

                    // For Server 2008, not for 2003
                    if (Environment.OSVersion.Version.Major >= 6)
                    {
                        // Disable network level authentication
                        rootKeyName = @"SYSTEM\CurrentControlSet\Control\Terminal Server\WinStations\RDP-Tcp";
                        // Only on major version 6 and later.
                        terminalServer = Registry.LocalMachine.OpenSubKey(rootKeyName, true);
                        if (terminalServer != null)
                        {
                            // The string "0" is written with DWord kind, so the registry API
                            // converts it and stores a numeric zero.
                            terminalServer.SetValue("UserAuthentication", "0", RegistryValueKind.DWord);   // RegistryValueKind.DWord
                            terminalServer.Close();
                        }
                        else
                        {
                            SetupLog.Warn("Registry key " + rootKeyName + " does not exist.");
                        }
                    }

                    // Set Local security policies
                    LsaWrapper winLsaWrapper = new LsaWrapper();
                    try
                    {
                        winLsaWrapper.RemovePrivileges(strAccountNameNoDomain, "SeDenyInteractiveLogonRight");
                    }
                    catch (Exception ex)
                    {
                        bSuccess = false;
                        SetupLog.Warn("AddLogonRights() - SeDenyInteractiveLogonRight " + ex.Message);
                    }

                    try
                    {
                        winLsaWrapper.AddPrivileges(strAccountNameNoDomain, "SeInteractiveLogonRight");
                    }
                    catch (Exception ex)
                    {
                        bSuccess = false;
                        SetupLog.Warn("AddLogonRights() - SeInteractiveLogonRight " + ex.Message);
                    }

                    try
                    {
                        winLsaWrapper.RemovePrivileges(strAccountNameNoDomain, "SeDenyRemoteInteractiveLogonRight");
                    }
                    catch (Exception ex)
                    {
                        bSuccess = false;
                        SetupLog.Warn("AddLogonRights() - SeDenyRemoteInteractiveLogonRight " + ex.Message);
                    }

                    try
                    {
                        winLsaWrapper.AddPrivileges(strAccountNameNoDomain, "SeRemoteInteractiveLogonRight");
                    }
                    catch (Exception ex)
                    {
                        bSuccess = false;
                        SetupLog.Warn("AddLogonRights() - SeRemoteInteractiveLogonRight " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    bSuccess = false;
                    SetupLog.Warn("AddLogonRights() exception" + ex.ToString());
                }
            }

            return bSuccess;
        }

        // Use LogonUser to validate the OM Windows service account.
        public static bool ValidateMWServiceAccount(string accountName, string password, out string notOKError)
        {
            // notOKError is set only when an exception is thrown; a plain logon failure returns
            // false with an empty message and leaves only the error code in the log.
            notOKError = "";
            bool bValid = true;
            try
            {

                //  Get the domain from the account name
                string strDomainName = "";
                // The name is split because ValidateUser takes user and domain separately, and the
                // check uses a service-type logon.
                string strAccountNameNoDomain = GetAccountNameNoDomain(accountName, out strDomainName);

                SetupLog.Info("Validating MWService account...");

                int errorCode;

                bValid = OMEnvironment.ValidateUser(strAccountNameNoDomain, strDomainName, password, LogonType.LOGON32_LOGON_SERVICE, out errorCode);

                // At most one retry is made, and only for the error code checked below; any other
                // code is logged as fatal with no retry.
                if (!bValid)
                {
                    // Need to add Log on as a service right
                    if (errorCode == 1385)
                    {
                        // The results of AddLogonRights and of both right helpers are ignored, and
                        // the second helper overwrites strError; only the second validation
                        // decides the outcome.
                        AddLogonRights(strAccountNameNoDomain);

                        string strError;
                        AddServiceLogonRight(strAccountNameNoDomain, out strError);
                        AddBatchLogonRight(strAccountNameNoDomain, out strError);

                        //  try to Validate after processing to add/update service and batch logon rights

                        bValid = OMEnvironment.ValidateUser(strAccountNameNoDomain, strDomainName, password, LogonType.LOGON32_LOGON_SERVICE, out errorCode);
                        if (!bValid)
                        {
                            SetupLog.Warn("LogonUser Error code: " + errorCode);
                        }
                    }
                    else
                    {
                        SetupLog.Fatal("LogonUser Error code: " + errorCode);
                    }
                }
            }
            catch (Exception ex)
            {
                bValid = false;
                notOKError = "Failed to use the Onsite Manager Windows service account to login to the local machine. " + Environment.NewLine + ex.Message;
                SetupLog.Fatal("Failed to use the Onsite Manager Windows service account to login to the local machine. " + ex.ToString());
            }

            return bValid;
        }

        private static bool AddServiceLogonRight(string strAccountNameNoDomain, out string strError)
        {
            // A failure to add the service right returns false, while a failure to remove the deny
            // right only adds a message to strError and still returns true, so a caller can get
            // true together with a non-empty error string.
            bool bSuccess = true;

            strError = "";

            try
            {
                // Add LogonRights.
                LsaWrapper winLsaWrapper = new LsaWrapper();
                // The right is added before the deny right is removed, and an exception from the
                // add skips the removal entirely.
                winLsaWrapper.AddPrivileges(strAccountNameNoDomain, "SeServiceLogonRight");

                // Remove from Deny Log Rights
                try
                {
                    winLsaWrapper.RemovePrivileges(strAccountNameNoDomain, "SeDenyServiceLogonRight");
                }
                catch (Exception ex)
                {
                    strError = strError + System.Environment.NewLine;
                    strError = strError + "Could not remove SeDenyServiceLogonRight for service account " + strAccountNameNoDomain;
                    SetupLog.Warn("AddServiceLogonRight() Exception " + ex.Message);
                    // Don't treat this as an error.
                }
            }
            catch (Exception ex)
            {
                strError = strError + System.Environment.NewLine;
                strError = strError + "Failed to reset local service account. ";
                bSuccess = false;
                SetupLog.Fatal("AddServiceLogonRight() Exception " + ex.Message);
            }
            return bSuccess;
        }

        private static bool AddBatchLogonRight(string strAccountNameNoDomain, out string strError)
        {
            // Works like AddServiceLogonRight but for batch logon: adding the right decides the
            // result, while removing the deny right only adds a message.
            bool bSuccess = true;

            strError = "";
            // Add Log on as batch job rights.
            try
            {
                LsaWrapper winLsaWrapper = new LsaWrapper();
                winLsaWrapper.AddPrivileges(strAccountNameNoDomain, "SeBatchLogonRight");

                // Remove from Deny Log Rights
                try
                {
                    winLsaWrapper.RemovePrivileges(strAccountNameNoDomain, "SeDenyBatchLogonRight");
                }
                catch (Exception ex)
                {
                    strError = strError + System.Environment.NewLine;
                    strError = strError + "Could not remove SeDenyBatchLogonRight for service account " + strAccountNameNoDomain;
                    SetupLog.Warn("AddBatchLogonRight() Exception " + ex.Message);
                    // Don't treat this as an error.
                }
            }
            catch (Exception ex)
            {
                strError = strError + System.Environment.NewLine;
                strError = strError + "Failed to reset local service account. ";
                bSuccess = false;
                SetupLog.Fatal("AddBatchLogonRight() Exception " + ex.Message);
            }
            return bSuccess;
        }

        // Check if is a member of a domain
        private static bool IsLDAPConnectionOK(out string strError)
        {
            // Need to join a domain or add Logon Rights.
            strError = "";
            bool bOK = true;
            DirectoryEntry root = null;
            try
            {
                // Creating the entry does not contact the directory, because binding happens on
                // first use, which is the NativeObject read on the next line.
                root = new DirectoryEntry("LDAP://RootDSE");
                object bound = root.NativeObject; // binds: throws on a machine that is in no domain
                if (root == null)
                {
                    bOK = false;
                }
                else
                {
                    bOK = true;
                }
            }
            catch (Exception ex)
            {
                // Only the message goes back to the caller; the full exception goes to the log.
                strError = ex.Message;
                bOK = false;
                SetupLog.Fatal("IsLDAPConnectionOK() Exception: " + ex.ToString());
            }
            finally
            {
                // root is released on both paths and stays null only when the constructor itself
                // threw.
                if (root != null)
                {
                    root.Close();
                    root.Dispose();
                }
            }
            return bOK;
        }

        #endregion

    }
}
