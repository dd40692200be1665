/*
 * Sets up the Onsite Manager's Windows service account and the database access it needs during
 * installation. The constructor first points the shared data-access layer at the OM database
 * through InitConnectionString, because every later step reads or writes that database.
 * ConfigureServiceAccount is the entry point: it resets and validates the account, grants group
 * membership, logon rights, folder and registry settings and, on SQL Server Express, a database
 * role, then records in the config table that configuration ran. Failures inside individual steps
 * are mostly logged and swallowed; only the admin-group and logon-rights steps stop the flow and
 * set LastError.
 */
using System;
using System.Linq;
using System.Text;
using LANRITOR.Setup;
using System.IO;
using Microsoft.Win32;
using System.Data.SqlClient;
using LANRITOR.Security;
using Midalin.MW.OM.DataAccess;
using LANRITOR.Common;
using LANRITOR.Common.OMInstall;

namespace MWInstallManager.OMInstall
{
    class ConfigureOM
    {

        /// <summary>
        /// Supplies localized text for LastError messages; it is created after the connection is
        /// initialised, so it is not available inside InitConnectionString.
        /// </summary>
        private MWInstallResourceManager _resourceManager;

        public string MWServiceUserName { get; set; }
        public string MWServicePassword { get; set; }

        public string SCMessagingUrl { get; set; }
        public string SCUrl { get; set; }

        /// <summary>
        /// Set only to DifferentGUID, and only when the account validates; otherwise it keeps its
        /// default enum value.
        /// </summary>
        public ServiceAccountValidationStatus AccountStatus;

        /// <summary>
        /// Starts empty and is overwritten by whichever failing step ran last, so callers should
        /// read it only after a false result.
        /// </summary>
        public string LastError { get; set; }

        public ConfigureOM()
        {
            // Always starts with the full SQL Server path; a SQL CE setup has to call
            // InitConnectionString(true) again afterwards.
            InitConnectionString(false);
            _resourceManager = new MWInstallResourceManager();

            LastError = "";
        }

        /// <summary>
        /// Two stores are set: SqlHelperGeneric's instance, used by the static query helpers below,
        /// and ConnectionStringProvider.CurrentProvider. Any exception is logged and swallowed, so
        /// either store may be left unset or holding an earlier value.
        /// </summary>
        public static void InitConnectionString(bool isSqlCE)
        {
            try
            {
                string providerType = null;

                string ConnStr = ConfigurationHelper.GetOMConnectionString(isSqlCE);
                // An empty string from configuration falls back to the default connection string
                // only for SQL Server; for SQL CE an empty value is passed on as is.
                if(!isSqlCE && string.IsNullOrEmpty(ConnStr))
                {
                    ConnStr = OMHelper.BuildOMDefaultConnectionString();
                }
				

                if (isSqlCE)
                {
                    // The connection string is fetched again here rather than reusing ConnStr,
                    // which holds the same value in this branch.
                    Midalin.MW.OM.DataAccess.SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(ConfigurationHelper.GetOMConnectionString(isSqlCE),
                        DatabaseType.SQLCE);
                    providerType = "System.Data.SqlServerCe.3.5";
                }
                else
                {
                    // The builder copies ConnStr, so the catalog override reaches only
                    // SqlHelperGeneric; the provider set below still receives the unchanged
                    // ConnStr.
                    SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder(ConnStr);
                    sqlBuilder.InitialCatalog = "MWData";						
                    Midalin.MW.OM.DataAccess.SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sqlBuilder.ConnectionString, DatabaseType.SQLServer);
                    providerType = "System.Data.SqlClient";
                    //NOTE: we have to use the MWData as initialcatalog, or we will run into same schema, multiple database issue.
                }

                // The provider type strings are the ADO.NET invariant names that match the
                // database type chosen above.
                ConnectionStringProvider.CurrentProvider = new DefaultConnectionStringProvider(ConnStr, providerType);

            }
            catch (Exception ex)
            {
                SetupLog.Fatal("OM Configuration Utility - InitInstallSetting() exception: " + ex.ToString());
            }
        }

        
        public bool ConfigureServiceAccount()
        {
            SetupLog.Info(string.Format("Configuring {0}", "MIDALIN Managed Workplace 11.2.0 - Onsite Manager"));
            // The settings write runs whether or not the account steps succeeded, so "Configured"
            // becomes "True" even after a failure.
            bool isSuccess = ConfigureMWServiceServiceAccount();
            SaveConfigureSettingsToDB();
            if (!isSuccess)
            {
                // This replaces any more specific LastError set inside
                // ConfigureMWServiceServiceAccount with a general message.
                LastError = _resourceManager.GetString("IDS_FailedToConfigureAccount");
            }
            return isSuccess;
        }


        private void SaveConfigureSettingsToDB()
        {
            ConfigurationHelper.UpdateMWConfig("Configured", "True");
        }

        public string GetVarDomainNameFromDB()
        {
            return OMCommonDataProvider.GetValueFromMWConfig(MWSettingEntryString.VarDomainName);
        }

        /// <summary>
        /// A missing or empty value counts as configured. Any other value goes through
        /// Convert.ToBoolean, which accepts only "True" or "False" in any case and throws
        /// FormatException otherwise.
        /// </summary>
        private bool IsConfigured
        {
            get
            {
                string configured = OMCommonDataProvider.GetValueFromMWConfig("Configured");
                if (string.IsNullOrEmpty(configured))
                {
                    return true;
                }

                return Convert.ToBoolean(configured);
            }
        }



        /// <summary>
        /// Returns false only when adding the domain account to the local administrators group
        /// fails or when adding logon rights fails. Reset warnings, permission, registry and SQL
        /// steps log their problems and do not change the result.
        /// </summary>
        private bool ConfigureMWServiceServiceAccount()
        {
            bool bSuccess = true;

            Guid siteGuid = DataBaseUtil.GetSiteGUID();
            // An empty site GUID means no installation ID exists yet, so a new one is created and
            // written back through the out parameter.
            if (siteGuid.CompareTo(Guid.Empty) == 0)
            {
                ConfigurationHelper.SetNewInstallationID(out siteGuid);
            }

            string strLogonName = MWServiceUserName;
            string strPwd = MWServicePassword;

            bool bDomainAccount = OmInstallManager.IsDomainMachine;
        
            string error;
            MWServiceAccount.ResetAccount(strLogonName, strPwd, bDomainAccount, out error);
            // A reset error is only logged as a warning; the steps below still run.
            if (!string.IsNullOrEmpty(error)) SetupLog.Warn(error);

            string validationError;
            bool isValidAccount = MWServiceAccount.ValidateMWServiceAccount(strLogonName, strPwd, out validationError);
            if (isValidAccount)
            {
                AccountStatus = ServiceAccountValidationStatus.DifferentGUID;
            }

            string strOmAccount;
            // Only domain machines need the explicit admin-group step. On failure the message is
            // built as prefix + account name + suffix from resources, and the method returns
            // before any later step runs.
            if (bDomainAccount)
            {
                bSuccess = MWServiceAccount.AddDomainUserToLocalAdministratorsGroup(strLogonName);
                if (bSuccess == false)
                {
                    StringBuilder sb = new StringBuilder(_resourceManager.GetString("IDS_PleaseAddTheAccount"));
                    sb.Append(strLogonName);
                    sb.Append(_resourceManager.GetString("IDS_ToYourLocalAdminGroup"));

                    LastError = sb.ToString();
                    return bSuccess;
                }
            }

            MWServiceAccount.AddLocalSystemUserToEventLogReaderGroup();

            //Grant permision - For datacollector.exe on Windows 7/2008 OS.
            if (Environment.OSVersion.Version.ToString().StartsWith("6"))
            {

                string RemoteAccessLogAccountName = strLogonName;
                // A local account is qualified with the machine name, so "svc" on host HOST
                // becomes "HOST\svc" for the folder, registry and SQL steps.
                if (!bDomainAccount)
                {
                    RemoteAccessLogAccountName = Environment.MachineName + "\\" +
                                                 RemoteAccessLogAccountName;
                }
                SetFolderPermissionForRemoteAccessLog(RemoteAccessLogAccountName);
                DoNotOpenServerManagerAtLogon(RemoteAccessLogAccountName);
                if (IsSQL2008Express())
                {
                    GrantSysadmin(RemoteAccessLogAccountName);
                }
            }

            // Logon rights are granted by the bare account name, with any domain part removed.
            strOmAccount = MWServiceAccount.GetAccountNameNoDomain(strLogonName);
            bSuccess = MWServiceAccount.AddLogonRights(strOmAccount);
            if (!bSuccess)
            {
                LastError = _resourceManager.GetString("IDS_FailedToResetAccount");
                SetupLog.Fatal("AddLogonRights() " + LastError);

                return bSuccess;
            }

            if (isValidAccount)
            {
                SetupLog.Info("Managed Workplace service account has been successfully updated.");
            }
            return bSuccess;
        }

        public static void GrantSysadmin(string userName)
        {
            string[] arrAccountName = userName.Split('\\');
            // A name with no backslash or with the ".\" local prefix is rewritten to the machine
            // name: "svc" and ".\svc" both become "HOST\svc" on host HOST.
            if (arrAccountName.Length == 1 || userName.StartsWith(@".\"))
            {
                userName = MWServiceAccount.GetAccountNameNoDomain(userName);
                userName = Environment.MachineName + "\\" + userName;
            }

            try
            {
                // The name is placed inside an N'' literal, so single quotes are doubled to keep
                // it in the string: "o'neil" becomes "o''neil".
                string sqlstr = string.Format(@"exec dbo.MakeNtAutotitySystemDBO N'{0}'", userName.Replace("'", "''"));
                Midalin.MW.OM.DataAccess.SqlHelperGeneric.ExecuteNonQuery(new Midalin.MW.OM.DataAccess.ParameterizedQuery(sqlstr), -1);
            }
            catch (Exception ex)
            {
                string warning = "Failed to execute MakeNtAutotitySystemDBO stored procedure. Please manually grant permission from SQL Management Studio for account " + userName;
                SetupLog.Warn(warning + Environment.NewLine + ex.Message);
            }
        }


        /// <summary>
        /// Returns true only when the server reports a major version of 10 or higher and an edition
        /// string beginning with "Express Edition" in any case. A missing version, a parse failure
        /// or any query exception yields false.
        /// </summary>
        public static bool IsSQL2008Express()
        {
            bool bResult = false;
            try
            {

                string strSql = "select serverproperty('ProductVersion')";
                object queryResult = Midalin.MW.OM.DataAccess.SqlHelperGeneric.ExecuteScalar(new Midalin.MW.OM.DataAccess.ParameterizedQuery(strSql));
                if (queryResult != null)
                {
                    string version = queryResult.ToString();
                    SetupLog.Info("Onsite Manager SQL Server version is " + version);
                    // The version string is parsed as a .NET Version. For example, "10.50.1600.1"
                    // gives Major 10 and leads to the edition query, while "9.00.5000.00" gives
                    // Major 9 and returns false without asking for the edition.
                    Version v = new Version(version);
                    if (v.Major >= 10) // SQL 2008
                    {
                        strSql = "select serverproperty('EDITION')";
                        object queryEdition = Midalin.MW.OM.DataAccess.SqlHelperGeneric.ExecuteScalar(new Midalin.MW.OM.DataAccess.ParameterizedQuery(strSql));

                        if (queryEdition != null)
                        {
                            string Edition = queryEdition.ToString();
                            if (Edition.ToUpper().StartsWith("EXPRESS EDITION")) // Express Edition
                            {
                                bResult = true;
                            }
                        }
                    }
                }
                else
                {
                    SetupLog.Fatal("Could not find SQL Server ProductVersion.");
                }
            }
            catch (Exception ex)
            {
                string error = "IsSQL2008Express() exception: " + ex.Message;
                SetupLog.Fatal(error + Environment.NewLine + ex.Message);
            }

            return bResult;
        }

        /// <summary>
        /// Applies the account's security first to the install folder and then to the ral.log file
        /// inside it.
        /// </summary>
        public static void SetFolderPermissionForRemoteAccessLog(string strAccountName)
        {
            string strInstallPath = String.Empty;
            try
            {
                strInstallPath = Utils.GetOMInstallPath();
                
                SecurityDescriptor.SetFolderSecurity(strInstallPath, strAccountName);

                // The variable is reused for the file path, so a failure logged from here on names
                // ral.log rather than the folder.
                strInstallPath = Path.Combine(strInstallPath, "ral.log");

                if (!File.Exists(strInstallPath))
                {
                   // An empty file is created when absent so there is something to secure.
                   // Disposing the returned writer closes the handle at once, so the file is not
                   // left open.
                   File.CreateText(strInstallPath).Dispose();
                }

                SecurityDescriptor.SetFolderSecurity(strInstallPath, strAccountName);

            }
            catch (Exception ex)
            {
                SetupLog.Warn("Failed to grant permission for " + strAccountName + 
                              " on folder " + strInstallPath + Environment.NewLine + ex.ToString());
            }
        }


         /// <summary>
         /// Sets the DoNotOpenServerManagerAtLogon DWORD to 1. It writes under the account's own
         /// hive when that hive is loaded under HKEY_USERS, and under HKEY_LOCAL_MACHINE otherwise.
         /// If no SID can be resolved, nothing is written.
         /// </summary>
         public static void DoNotOpenServerManagerAtLogon(string strAccountName)
         {
             string strSubKey = "";
             string strSetValue = "DoNotOpenServerManagerAtLogon";

             RegistryKey rkey = null;
             try
             {

                 string sid = GetSid(strAccountName);
                 if (sid.Length > 0)
                 {
                    SetupLog.Info(sid);
                    strSubKey = sid;


                    rkey = Registry.Users.OpenSubKey(strSubKey);
                    //For SQL DB account
                    if (rkey != null)
                     {
                        strSubKey +=
                             @"\SOFTWARE\Microsoft\ServerManager";
                        // The probe key is closed before the variable is reused, so only the last
                        // opened key is left for the finally block to close.
                        rkey.Close();
                        rkey = Registry.Users.OpenSubKey(strSubKey, true);
                        if (rkey == null)
                        {
                            rkey = Registry.Users.CreateSubKey(strSubKey);
                        }

                        rkey.SetValue(strSetValue,
                                      1);
                     }
                     else
                     {
                        strSubKey = @"SOFTWARE\Microsoft\ServerManager";
                        rkey = Registry.LocalMachine.OpenSubKey(strSubKey, true);
                        if (rkey == null)
                        {
                            rkey = Registry.LocalMachine.CreateSubKey(strSubKey);
                        }

                        rkey.SetValue(strSetValue,
                                      1);
                     }
                 }
             }
             catch (Exception ex)
             {
                 SetupLog.Warn("DoNotOpenServerManagerAtLogon() Exception: " + ex.ToString());
             }
             finally
             {
                 if (rkey != null)
                 {
                     rkey.Close();
                 }
             }
         }

        /// <summary>
        /// Splits at the first backslash, or failing that at the first '@', taking the text before
        /// it as the domain and the text after as the name. With no separator, the local machine is
        /// used. Returns "" when the lookup fails or the object has no objectSid.
        /// </summary>
        public static string GetSid(string strAccountName)
        {
            string strSid = "";

            int i = strAccountName.IndexOf('\\');
            if (i == -1)
            {
                i = strAccountName.IndexOf('@');
            }

            string strDomain, strGroup;
            if (i != -1)
            {
                strDomain = strAccountName.Substring(0, i);
                strGroup = strAccountName.Substring(i + 1);
            }
            else
            {
                strDomain = Environment.MachineName;
                strGroup = strAccountName;
            }

            System.DirectoryServices.DirectoryEntry entry = null;
            try
            {
                entry = new System.DirectoryServices.DirectoryEntry("WinNT://" + strDomain + "/" + strGroup);
                System.DirectoryServices.PropertyCollection groupProperties = entry.Properties;
                object byteSid = groupProperties["objectSid"].Value;
                if (byteSid != null)
                {
                    strSid = ConvertByteToStringSid((byte[])byteSid);
                }
            }

            catch (Exception ex)
            {
                strSid = "";
                SetupLog.Warn("GetSidex() Exception " + ex.ToString());
            }
            finally
            {
                if (entry != null)
                {
                    entry.Dispose();
                }
            }
            return strSid;
        }

        /// <summary>
        /// Builds the textual "S-revision-authority-subauthorities" form from a binary SID. Any
        /// short or null array throws inside the try and makes the method return "". For example,
        /// bytes 01 01 00 00 00 00 00 05 12 00 00 00 give revision 1, one sub-authority, authority
        /// 5 and sub-authority 18, producing "S-1-5-18".
        /// </summary>
        public static string ConvertByteToStringSid(Byte[] sidBytes)
        {
            Int16 subAuthorityCount = 0;
            StringBuilder strSID = new StringBuilder();
            strSID.Append("S-");
            try
            {
                // Add SID revision.
                strSID.Append(sidBytes[0].ToString());
                // Next six bytes are SID authority value.
                subAuthorityCount = Convert.ToInt16(sidBytes[1]);
                int Index = 0;
                // The 48-bit authority is big-endian. When either of its top two bytes is non-zero
                // the value cannot fit the decimal form below, so all six bytes are written as hex
                // with a 0x prefix.
                if ((sidBytes[2] != 0 || sidBytes[3] != 0))
                {
                    string strValue = string.Format("0x{0:x2}{1:x2}{2:x2}{3:x2}{4:x2}{5:x2}",
                       sidBytes[2],
                       sidBytes[3],
                       sidBytes[4],
                       sidBytes[5],
                       sidBytes[6],
                       sidBytes[7]);
                    strSID.Append("-");
                    strSID.Append(strValue);
                }
                else
                {
                    // Only the low four bytes are summed here, since the top two are known to be
                    // zero.
                    Int64 iVal = sidBytes[7] +
                       (sidBytes[6] << 8) +
                       (sidBytes[5] << 16) +
                       (sidBytes[4] << 24);
                    strSID.Append("-");
                    strSID.Append(iVal.ToString());
                }

                // Get sub authorities.
                for (Int32 c = 0; c < subAuthorityCount; c++)
                {
                    // Sub-authorities follow the 8-byte header as 4-byte values. BitConverter
                    // reads them in machine byte order, which matches the little-endian layout on
                    // x86.
                    Index = 8 + c * 4;
                    uint iSubAuth = BitConverter.ToUInt32(sidBytes, Index);
                    strSID.Append("-");
                    strSID.Append(iSubAuth.ToString());
                }
            }
            catch (Exception ex)
            {
                SetupLog.Warn("ConvertByteToStringSid() Exception: " + ex.ToString());
                return "";
            }


            return strSID.ToString();
        }

    }
}
