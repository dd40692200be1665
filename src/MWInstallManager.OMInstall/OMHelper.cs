/*
 * Installer helpers for the database wizard and service setup: they build a default SQL Server
 * connection string, test whether a URL answers through the configured proxy, record the wizard's
 * button action in the registry, and switch the expect100Continue setting in two services' config
 * files. The config helpers find each service's folder from its ImagePath under the Services
 * registry key, then load, edit and save the XML file. All members are static and share no state,
 * and most of them catch their exceptions and either log them or return them as a message.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using LANRITOR.Common;
using LANRITOR.Setup;
using Microsoft.Win32;

namespace MWInstallManager.OMInstall
{
    /// <summary>
    /// Onsite Manager database wizard and Onsite Manager installation related helper class.
    /// </summary>
    internal class OMHelper
    {
        #region static fields and constants

        public static string MinimumVersionForOmUpgrade = "6.2.0";

        #endregion static fields and constants

        #region public static methods
        /// <summary>
        /// Build the OM default connection string to be shown in the database wizard.
        /// </summary>
        /// <returns>The default OM connection string</returns>
        public static string BuildOMDefaultConnectionString()
        {
            // The builder runs twice: first with integrated security and a named instance on the
            // local machine (the leading dot), then the result is parsed again to add the initial
            // catalog.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.IntegratedSecurity = true;
            builder.DataSource = @".\LPIMWOMEXPRESS";
            string strConn = builder.ConnectionString;

            SqlConnectionStringBuilder catalogBuilder = new SqlConnectionStringBuilder(strConn);
            catalogBuilder.InitialCatalog = "MWData";
            strConn = catalogBuilder.ConnectionString;


            SetupLog.Info(string.Format("Built a new default OM connection string {0}", strConn));

            return strConn;
        }


        // Check if URL is valid
        public static bool IsURLValid(string strURL, out string strMessage)
        {
            strMessage = "";
            bool IsOK = true;

            Uri remoteUri = null;
            HttpWebRequest request = null;
            WebResponse response = null;

            try
            {
                // The Uri constructor rejects malformed text early with a UriFormatException,
                // before any request is made.
                remoteUri = new Uri(strURL);
                request = (HttpWebRequest)HttpWebRequest.Create(strURL);


                // Use the default proxy settings to test
                ProxyConfiguration config = new ProxyConfiguration();
                // Settings are loaded from the saved proxy configuration, so the test request goes
                // through the configured proxy rather than a direct connection.
                config.LoadSettings();

                request.Proxy = config.BuildDefaultWebProxy();


                // An HTTP error status makes GetResponse throw a WebException, so reaching the
                // next lines means the server answered without an error status.
                response = request.GetResponse();

                if (response != null)
                {
                    IsOK = true;
                }
                else
                {
                    IsOK = false;
                    strMessage = WebExceptionStatus.UnknownError.ToString();
                }

                // On the success path the response is closed here; in the WebException branch the
                // error response is closed further down.
                response.Close();
            }
            catch (UriFormatException ex)
            {
                IsOK = false;
                strMessage = ex.Message;
            }
            catch (WebException ex)
            {
                // A protocol error means the server answered with an HTTP error status. For a
                // client web service URL (matched case-insensitively) a 401 still counts as
                // reachable, while any other status, or any other URL, fails with the exception
                // message.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    if (strURL.ToLower().Contains("/clientwebservice"))
                    {
                        SetupLog.Info("Checking URL: " + strURL);

                        // Have to use the cast for it to work, and there is no other way to get htat instance
                        // without doing the cast unfortunately.
                        if (((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Unauthorized)
                        {
                            // We deem this ok, as the web service is secured we don't have any authentication here
                            IsOK = true;
                        }
                        else
                        {
                            IsOK = false;
                            strMessage = ex.Message;
                        }
                    }
                    else
                    {
                        strMessage = ex.Message;
                        IsOK = false;
                    }
                }
                else
                {
                    IsOK = false;
                    strMessage = ex.Message;
                }
                // The error response is closed so the underlying connection is released.
                if (ex.Response != null)
                {
                    ex.Response.Close();
                }
            }
            catch (Exception ex)
            {
                IsOK = false;
                strMessage = ex.Message;
            }

            return IsOK;
        }


        /// <summary>
        /// Both wrappers find the service folder through the registry and edit the
        /// &lt;service&gt;.exe.config file beside the executable; if the service is not registered,
        /// the folder is "" and the path is only the file name.
        /// </summary>
        public static void ModifyExpect100ContinueForMWExpertSystem(bool expect100Continue)
        {
            string strMWExpertSystemImagePath = GetServicePathFromServiceRegistry("MWExpertSystem");
            strMWExpertSystemImagePath = Path.Combine(strMWExpertSystemImagePath, "MWExpertSystem.exe.config");

            ModifyExpect100Continue(expect100Continue, strMWExpertSystemImagePath);
        }

        public static void ModifyExpect100ContinueForOMNetworkService(bool expect100Continue)
        {
            string strMWOMNetworkServiceImagePath = GetServicePathFromServiceRegistry("OMNetworkService");
            strMWOMNetworkServiceImagePath = Path.Combine(strMWOMNetworkServiceImagePath, "OMNetworkService.exe.config");

            ModifyExpect100Continue(expect100Continue, strMWOMNetworkServiceImagePath);
        }

        public static void WriteButtonActionValue(string strValue)
        {
            try
            {
                string omInstallRegKey = @"SOFTWARE\QuaveNo\Managed Workplace\Onsite Manager\Install";
                // The key path goes through the 64-bit redirection helper for both open and
                // create, so any code reading these values must resolve the same path.
                RegistryKey localRegistry = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode(omInstallRegKey), true);
                if (localRegistry == null)
                {
                    // Created when missing, so the first call on a fresh machine can still write
                    // the value.
                    localRegistry = Registry.LocalMachine.CreateSubKey(Utils.RegistryRedirectionFor64bitMode(omInstallRegKey));
                }

                // Write the button action into the registry
                localRegistry.SetValue("DBWizardAction", strValue);

                // And write the current installer's version as the current DB version if the action is upgrade
                if (strValue.ToLower().Equals("next"))
                {
                    // Only for the action "next", compared case-insensitively, is the running
                    // installer's file version stored as the current database version.
                    localRegistry.SetValue("DBCurrentVersion", VersioningControl.GetCurrentRunningAssemblyFileVersion().ToString());
                }

                localRegistry.Close();
            }
            catch (Exception ex)
            {
                SetupLog.Fatal("OMHelper - WriteButtonActionValue() for value " + strValue + Environment.NewLine + ex.ToString());
            }

        }

        #endregion public static methods

        #region private static methods

        private static string GetServicePathFromServiceRegistry(string serviceName)
        {
            string iPath = "";
            string serviceKeyName = @"SYSTEM\CurrentControlSet\Services\" + serviceName;
            RegistryKey serviceKey = Registry.LocalMachine.OpenSubKey(serviceKeyName);
            if (serviceKey != null)
            {
                // ImagePath may be quoted: "\"C:\App\svc.exe\"" is trimmed to C:\App\svc.exe and
                // its directory C:\App is returned. A missing key or value gives "".
                object imagePath = serviceKey.GetValue("ImagePath");
                if (imagePath != null)
                {
                    //Trim the leading " and go from there
                    iPath = Path.GetDirectoryName(imagePath.ToString().Trim('"'));
                }
                serviceKey.Close();
            }
            return iPath;
        }

        private static void ModifyExpect100Continue(bool expect100Continue, string configPath)
        {
            try
            {
                XmlDocument iDoc = new XmlDocument();
                // A null resolver keeps the loader from fetching external DTDs or entities.
                iDoc.XmlResolver = null;
                iDoc.Load(configPath);

                string xmlXpathQuery = string.Format("//configuration/system.net/settings/servicePointManager");
                // If the servicePointManager element or its expect100Continue attribute is
                // missing, the next line dereferences null and the catch below logs it, so the
                // file is not saved.
                XmlNode node = iDoc.SelectSingleNode(xmlXpathQuery);

                // bool.ToString gives "True" or "False" with a capital letter, and that is the
                // text written to the attribute.
                node.Attributes.GetNamedItem("expect100Continue").Value = expect100Continue.ToString();

                iDoc.Save(configPath);

                SetupLog.Info(string.Format("Updated expect100Continue to {0} from {1} ", expect100Continue.ToString(), configPath));

            }
            catch (Exception ex)
            {
                SetupLog.Fatal("ModifyExpect100Continue() for " + configPath + Environment.NewLine + "Exception: " + ex.ToString());
            }
        }

        #endregion private static methods
    }
}
