/*
 * Static helpers for the install manager. They find the database connection string, build the
 * install-status report, and write settings into the MW config and into the MWExpertSystem service
 * config. GetOMConnectionString reads the service config first and falls back to the registry; the
 * first non-empty result is cached in a static field for the rest of the process. Installation ID
 * and install type go through UpdateMWConfig to OMCommonDataProvider, while the SC URLs are stored
 * by Configurator under MW/Primary. Connection strings reach the log only after HidePassword has
 * masked them.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using Microsoft.Win32;
using Midalin.MW.OM.Business.Common;
using LANRITOR.Common;
using LANRITOR.Setup;
using Midalin.MW.OM.DataAccess;
using Midalin.MW.Install.Business;
using System.Data.SqlClient;
using LANRITOR.Common.OMInstall;
using MWInstallManager.OMInstall;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace MWInstallManager
{
    class ConfigurationHelper
    {
        /// <summary>
        /// Cache for GetOMConnectionString. Null or empty means nothing has been found yet, so a
        /// lookup that came back empty is tried again on the next call.
        /// </summary>
        private static string omConnectionString = null;
        public const string OM = "OM";
        public const string ServiceNameMWExpertSystem = "MWExpertSystem";
        public const string ServiceNameOMNetworkService = "OMNetworkService";
        public static string RequiredUltraVncVersion = "1.2.1.2";

        /// <summary>
        /// isDM only matters on the registry fallback. Once a value is cached it is returned
        /// whatever isDM is passed, so the first caller's choice holds for the whole process.
        /// </summary>
        public static string GetOMConnectionString(bool isDM)
        {
            if (string.IsNullOrEmpty(omConnectionString))
            {
                try
                {
                    LANRITOR.Common.Configuration.Configurator configurator = new LANRITOR.Common.Configuration.Configurator();
                    omConnectionString = configurator.GetKey("MW/Primary", "DataConnectionString");
                    SetupLog.Info(string.Format("Connection string from MWExpertSystem.exe.config - {0}", HidePassword(omConnectionString)));
                }
                catch (FileNotFoundException)
                {
                    SetupLog.Info(string.Format("MWExpertSystem Windows service is not installed."));
                    omConnectionString = GetOMConnectionStringFromRegistry(isDM);
                }
                catch (Exception ex)
                {
                    SetupLog.Info("GetOMConnectionString exception: " + ex.ToString());
                    omConnectionString = GetOMConnectionStringFromRegistry(isDM);
                }
                finally
                {
                    SetupLog.Info(string.Format("GetOMConnectionString() returns - {0}", HidePassword(omConnectionString)));
                }
            }
            return omConnectionString;
        }

        /// <summary>
        /// With isDM the result is a file path: the registry Path value with bin\MWData.sdf added,
        /// e.g. C:\App becomes C:\App\bin\MWData.sdf. Without isDM it is the stored
        /// ConnectionString value. Any error is logged as a warning and an empty string is
        /// returned.
        /// </summary>
        private static string GetOMConnectionStringFromRegistry(bool isDM)
        {
            string strConnectionString = string.Empty;
            try
            {
                RegistryKey regEntry = Registry.LocalMachine.OpenSubKey(LANRITOR.Common.Utils.RegistryRedirectionFor64bitMode(@"SOFTWARE\QuaveNo\Managed Workplace\Onsite Manager\Install"));
                if (regEntry != null)
                {
                    if (isDM)
                    {
                        object RegValue = regEntry.GetValue("Path");
                        if (RegValue != null)
                        {
                            strConnectionString = RegValue.ToString();
                            strConnectionString = Path.Combine(strConnectionString, @"bin\MWData.sdf");
                        }
                    }
                    else
                    {
                        object RegValue = regEntry.GetValue("ConnectionString");
                        if (RegValue != null)
                        {
                            strConnectionString = RegValue.ToString();
                        }
                    }

                    regEntry.Close();
                }
                // Parsing the string again forces the database name to MWData, whatever catalog
                // the stored string named. A malformed string throws, and the catch below turns
                // that into an empty result.
                if (!isDM && !string.IsNullOrEmpty(strConnectionString))
                {
                    // Registry has previously set not existing SQLServer instance;
                    // build again SqlConnectionStringBuilder to make sure it has valid vlaues.
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(strConnectionString);
                    builder.InitialCatalog = "MWData";

                    strConnectionString = builder.ConnectionString;
                   
                }
            }
            catch (Exception ex)
            {
                SetupLog.Warn("Exception while getting connection string from registry - " + @"SOFTWARE\QuaveNo\Managed Workplace\Onsite Manager\Install" + Environment.NewLine + ex.ToString());
            }
            finally
            {
                SetupLog.Info(string.Format("Connection string from registry - {0}", HidePassword(strConnectionString)));
            }
            return strConnectionString;
        }

        // the connection string as the setup log shows it: a password (SQL Server authentication) is masked
        private static string HidePassword(string connectionString)
        {
            try
            {
                // Both Password and its alias Pwd are detected. Pwd is removed and Password is set
                // to the mask, so the output carries Password=***** and no Pwd entry. A string
                // with neither key is returned unchanged.
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
                if (!builder.ContainsKey("Password") && !builder.ContainsKey("Pwd"))
                {
                    return connectionString;
                }
                builder.Remove("Pwd");
                builder["Password"] = "*****";
                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                return connectionString; // not a list of keys and values: the DM's database file
            }
        }

        /// <summary>
        /// Builds a DataSet holding one table with one row; the columns are added without a type.
        /// The extra version column exists only when the status is Success, so readers must not
        /// expect it on failures. On any exception the method returns null and puts the message in
        /// strOutError.
        /// </summary>
        public static DataSet GetInstallStatusDataSet(Guid omGuid, Guid TemplateGuid, string strCurrentVersion, OMInstallStatus eInstallStatus,
            string strLastError, string strSQLServerVersion, bool bIsSQLLocal, string strPackageDescription, string strInstallTitle,
            out string strOutError, InstallPackageErrorCode errorCode = default(InstallPackageErrorCode), string varDomainName = "")
        {
            strOutError = "";
            // A successful status clears the error text, so Success is never reported together
            // with a stale error.
            if (eInstallStatus == OMInstallStatus.Success)
                strLastError = "";
                
            DataSet ds = new DataSet();
            try
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("OMGuid");
                dt.Columns.Add("TemplateGuid");
                dt.Columns.Add("Version");
                dt.Columns.Add("InstallStatusID");
                dt.Columns.Add("LastError");
                dt.Columns.Add("OSName");
                dt.Columns.Add("OSVersion");
                dt.Columns.Add("SQLServerVersion");
                dt.Columns.Add("IsSqlLocal");
                dt.Columns.Add("PackageDescription");
                dt.Columns.Add("InstallTitle");
                if (eInstallStatus == OMInstallStatus.Success){
                    dt.Columns.Add("UltraVncVersion");
                }
                dt.Columns.Add("ErrorCode");
                dt.Columns.Add("VarDomainName");

                DataRow dr = dt.NewRow();
                dr["OMGuid"] = omGuid;
                SetupLog.Info("OMGuid= " + omGuid.ToString());
                dr["TemplateGuid"] = TemplateGuid;
                SetupLog.Info("TemplateGuid= " + TemplateGuid.ToString());
                dr["Version"] = strCurrentVersion;
                // Enum values are stored as their integer codes.
                dr["InstallStatusID"] = (int)eInstallStatus;
                dr["LastError"] = strLastError;
                dr["OSName"] = OMEnvironment.GetOSName();
                dr["OSVersion"] = Environment.OSVersion.VersionString;
                dr["SQLServerVersion"] = strSQLServerVersion;
                dr["IsSqlLocal"] = bIsSQLLocal.ToString();
                dr["PackageDescription"] = strPackageDescription;
                dr["InstallTitle"] = strInstallTitle;
                dr["ErrorCode"] = (int)errorCode;
                if (eInstallStatus == OMInstallStatus.Success)
                    dr["UltraVncVersion"] = ComponentUltraVnc.GetUltraVncVersion();
                dr["VarDomainName"] = varDomainName;
                dt.Rows.Add(dr);

                ds.Tables.Add(dt);
            }
            catch (Exception ex)
            {
                ds = null;
                strOutError = "GetInstallStatusDataSet() Exception: " + ex.Message;
                SetupLog.Fatal("GetInstallStatusDataSet() Exception: " + ex.ToString());
            }

            return ds;
        }

       
        /// <summary>
        /// The out value is set before the write. A caller that passes a field therefore keeps the
        /// new GUID in that field even when the write throws and is rethrown.
        /// </summary>
        public static void SetNewInstallationID(out Guid siteGuid)
        {
            siteGuid = Guid.NewGuid();
            SetupLog.Info("Generated a new InstallationID (Site GUID): " + siteGuid.ToString());

            try
            {
                UpdateMWConfig("InstallationID", siteGuid.ToString());
            }
            catch (Exception ex)
            {
                SetupLog.Fatal("SetNewInstallationID() Exception: " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Same write as SetNewInstallationID, but the GUID comes from the caller; a failure is
        /// logged and rethrown.
        /// </summary>
        public static void SetInstallationID(Guid siteGuid)
        {
            SetupLog.Info("Set InstallationID generated from SC: " + siteGuid.ToString());

            try
            {
                UpdateMWConfig("InstallationID", siteGuid.ToString());
            }
            catch (Exception ex)
            {
                SetupLog.Fatal("SetInstallationID() Exception: " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Stores LA when bIsOML is true and OM otherwise. Unlike the ID setters, a failure here is
        /// only logged and never rethrown.
        /// </summary>
        public static void SetInstallType(bool bIsOML)
        {
            try
            {
                string strInstallType = "";
                if (bIsOML)
                    strInstallType = "LA";
                else
                    strInstallType = "OM";

                UpdateMWConfig("InstallType", strInstallType);
            }
            catch (Exception ex)
            {
                SetupLog.Fatal("SetInstallType() Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// AutoUpdateURL holds the SC URL; the SC messaging URL lives under a separate key,
        /// ServiceCenterURL.
        /// </summary>
        public static string GetSCURLFromMWExpertSystemConfig()
        {
            LANRITOR.Common.Configuration.Configurator configurator = new LANRITOR.Common.Configuration.Configurator();
            return configurator.GetKey("MW/Primary", "AutoUpdateURL");
        }

        public static string GetSCMessagingURLFromMWExpertSystemConfig()
        {
            LANRITOR.Common.Configuration.Configurator configurator = new LANRITOR.Common.Configuration.Configurator();
            return configurator.GetKey("MW/Primary", "ServiceCenterURL");
        }

        /// <summary>
        /// The URL is trimmed before it is stored. On failure the method returns false with the
        /// exception message; a null strURL throws inside the try, so it also gives false.
        /// </summary>
        public static bool SaveSCURLToMWExpertSystemConfig(string strURL, out string strOutError)
        {
            bool bResult = true;
            strOutError = "";
            try
            {
                LANRITOR.Common.Configuration.Configurator configurator = new LANRITOR.Common.Configuration.Configurator();
                configurator.SetKey("MW/Primary", "AutoUpdateURL", strURL.Trim());
            }
            catch (Exception ex)
            {
                strOutError = ex.Message;
                SetupLog.Fatal("SaveSCURLToMWExpertSystemConfig() Exception: " + ex.ToString());
                bResult = false;
            }
            return bResult;
        }

        public static bool SaveSCMessagingURLToMWExpertSystemConfig(string strURL, out string strOutError)
        {
            bool bResult = true;
            strOutError = "";
            try
            {
                LANRITOR.Common.Configuration.Configurator configurator = new LANRITOR.Common.Configuration.Configurator();
                configurator.SetKey("MW/Primary", "ServiceCenterURL", strURL.Trim());
            }
            catch (Exception ex)
            {
                strOutError = ex.Message;
                SetupLog.Fatal("SaveSCMessagingURLToMWExpertSystemConfig() Exception: " + ex.ToString());
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// There is no catch here, so each caller decides whether a failed write is fatal. The name
        /// and value are logged unmasked.
        /// </summary>
        public static void UpdateMWConfig(string name, string value)
        {
            OMCommonDataProvider.SetValueInMWConfig(name, value);
            SetupLog.Info(string.Format("Updated MWConfig - {0} = {1}", name, value));
        }
        /// <summary>
        /// Certificate callback for HTTPS calls. It accepts a certificate only when the platform
        /// reports no SSL policy errors, so a chain or name error causes rejection.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
    }
}
