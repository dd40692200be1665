/*
 * Exchanges install data with the Service Center web service. DownloadSecondaryPackage fetches a
 * package in one of two ways: an OM upgrade installer whose URL comes from the setup admin proxy
 * and is fetched with WebDownload, or an OML package returned as bytes by GetOMInstaller.
 * SendInstallInfoToSC reports an install result DataSet and makes up to three tries. Each web call
 * builds its own ScWebServicesWse client with WSE policy, username token, timeout and proxy, and
 * sets the certificate validation callback first. Failures come back as false plus an error string
 * rather than as exceptions.
 */
using System;
using System.Linq;
using System.Data;
using System.IO;
using System.Net;
using Midalin.MW.Install.Business;
using MWInstallManager.WebReference.SCCommunication;
using LANRITOR.Setup;
using LANRITOR.Common.OM;
using LANRITOR.Common.OMInstall;
using LANRITOR.Business.Administration.Common.Install;
using LANRITOR.Business.Administration.Common;
using LANRITOR.Common;
using LANRITOR.SetupWCFfProxy;
using Midalin.MW.OM.DataAccess;
using Midalin.MW.OM.Business.Common.SCCommunication;

namespace MWInstallManager
{
    class SCMessaging
    {
        /// <summary>
        /// Returns true only when a file named strFileName exists after the download. In upgrade
        /// mode strDomainName and customerGuid are not used and the file is saved in
        /// SetupHelper.GetCurrentDir(); otherwise the bytes are written to strFileName exactly as
        /// the service names it.
        /// </summary>
        public static bool DownloadSecondaryPackage(string strSCMessagingURL, string strDomainName, Guid customerGuid, bool bIsUpgrade, out string strFileName, out string strError)
        {

            bool bStatus = true;
            strFileName = "";
            strError = "";
            string url = "";
            try
            {
                if (bIsUpgrade)
                {
                    SetupLog.Info("SCMessagingURL = " + strSCMessagingURL +
                            Environment.NewLine + "IsUpgrade = " + bIsUpgrade.ToString());
                }
                else
                {
                    SetupLog.Info("SCMessagingURL = " + strSCMessagingURL +
                        Environment.NewLine + "DomainName = " + strDomainName +
                        Environment.NewLine + "IsUpgrade = " + bIsUpgrade.ToString() +
                        Environment.NewLine + "CustomerGuid = " + customerGuid.ToString());
                }

                // A process-wide setting, so it also governs later HTTPS calls made anywhere in
                // this process.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = ConfigurationHelper.ValidateServerCertificate;

                ScWebServicesWse scws = new ScWebServicesWse();
                scws.Timeout = 5 * 60 * 1000;   // 5 minutes
                scws.SetPolicy(WseSecurityProvider.GetPolicy());
                scws.SetClientCredential<Microsoft.Web.Services3.Security.Tokens.UsernameToken>(WseSecurityProvider.GetToken());
                scws.Url = strSCMessagingURL;

                // Proxy settings are loaded fresh for every client built.
                LANRITOR.Common.ProxyConfiguration proxySetting = new ProxyConfiguration();
                proxySetting.LoadSettings();
                scws.Proxy = proxySetting.BuildDefaultWebProxy();

                byte[] bufPackage = null;
                // The scws client is not called in this branch; the installer URL comes from the
                // admin proxy's installer service.
                if (bIsUpgrade)
                {
                    Guid siteGuid = DataBaseUtil.GetSiteGUID();
                    string strScUrl = ConfigurationHelper.GetSCURLFromMWExpertSystemConfig();
                    string strBaseUrl = strSCMessagingURL;
                    // Replaces the global admin proxy, so later users of
                    // AdminProxy.CurrentAdminProxy talk to this URL.
                    AdminProxy.CurrentAdminProxy = new SetupAdminProxy(strSCMessagingURL);
                    IOMInstallerServiceV6 omInstaller = AdminProxy.CurrentAdminProxy.GetInstallerService();
                    // Keeps the URL up to its last scwebservices.asmx, compared
                    // case-insensitively; for example a URL ending in /setup/scwebservices.asmx
                    // becomes one ending in /setup/, and the relative installer URL is appended to
                    // that.
                    strBaseUrl = strBaseUrl.Substring(0, strBaseUrl.LastIndexOf("scwebservices.asmx", strBaseUrl.Length, StringComparison.OrdinalIgnoreCase));
                    url = omInstaller.GetOMUpgradeInstallerUrl(siteGuid, out strError);
                    // An empty URL means failure; strError keeps the message returned by the
                    // service.
                    if (string.IsNullOrEmpty(url))
                    {
                        bStatus = false;
                        SetupLog.Fatal("GetOMUpgradeInstallerUrl() SCMessaging call failed with error " + strError);
                        return bStatus;
                    }
                    url = strBaseUrl + url;
                    // The local file name is the last segment of the URL.
                    strFileName = url.Substring(url.LastIndexOf("/") + 1);
                    string strLocalPath = Path.Combine(SetupHelper.GetCurrentDir(), strFileName);
                    // Any older copy is deleted so the download writes a fresh file.
                    if (File.Exists(strLocalPath))
                    {
                        File.Delete(strLocalPath);
                    }
                    WebDownload webDownload = new WebDownload(18000000);
                    webDownload.DownloadFile(url, strLocalPath);
                }
                else
                {
                    // DM package download
                    bufPackage = scws.GetOMInstaller(strDomainName, customerGuid, OMPackageType.OML, out strFileName, out strError);
                    // A null or empty buffer is failure; the service's error is wrapped in a
                    // longer message.
                    if (bufPackage == null || bufPackage.Length == 0)
                    {
                        strError = "Error occurred while downloading secondary package." + Environment.NewLine + "Error: " + strError;
                        SetupLog.Fatal(strError);
                        return false;
                    }
                    if (File.Exists(strFileName))
                    {
                        File.Delete(strFileName);
                    }
                    using (FileStream fs = new FileStream(strFileName, FileMode.Create, FileAccess.Write))
                    {
                        fs.Write(bufPackage, 0, bufPackage.Length);
                    }
                }

                // This final check covers both branches.
                if (File.Exists(strFileName))
                {
                    bStatus = true;
                }
                else
                {
                    strError = "Secondary package " + strFileName + " was not saved correctly.";
                    SetupLog.Fatal(strError);
                    bStatus = false;
                }
            }
            catch (Exception exp)
            {
                strError = "Exception occurred while downloading secondary package from " + strSCMessagingURL +
                      Environment.NewLine + exp.ToString();
                SetupLog.Fatal(strError);
                // The URL is logged only if the upgrade branch had built it before the exception.
                if (!String.IsNullOrEmpty(url))
                {
                    SetupLog.Fatal("Package download URL: " + url);
                }
                // The caller gets only the short message, since the full text has already gone to
                // the log.
                strError = exp.Message;
                bStatus = false;
            }

            return bStatus;
        }

        /// <summary>
        /// Tries Send up to three times with 2 seconds between tries, so at most 4 seconds of
        /// waiting. The result is false only when all three fail, and strOutError holds the error
        /// from the last attempt.
        /// </summary>
        public static bool SendInstallInfoToSC(string strSCMessagingURL, DataSet ds, out string strOutError)
        {
            bool bStatus = true;
            strOutError = "";
            // Loop 3 times to deliver to SC.
            if (!Send(strSCMessagingURL, ds, out strOutError))
            {
                System.Threading.Thread.Sleep(2000);
                if (!Send(strSCMessagingURL, ds, out strOutError))
                {
                    System.Threading.Thread.Sleep(2000);
                    if (!Send(strSCMessagingURL, ds, out strOutError))
                    {
                        SetupLog.Fatal("Failed to send installation error to Service Center " + strSCMessagingURL);
                        bStatus = false;
                    }
                }
            }

            return bStatus;
        }

        /// <summary>
        /// One delivery attempt: builds a client the same way as DownloadSecondaryPackage and calls
        /// ReportOMInstallResult. A false return or any exception yields false, with the service
        /// error or the exception text in strOutError.
        /// </summary>
        private static bool Send(string strSCMessagingURL, DataSet ds, out string strOutError)
        {
            bool bStatus = true;

            strOutError = "";
            try
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback = ConfigurationHelper.ValidateServerCertificate;

                ScWebServicesWse scws = new ScWebServicesWse();
                scws.Timeout = 5 * 60 * 1000;   // 5 minutes
                scws.SetPolicy(WseSecurityProvider.GetPolicy());
                scws.SetClientCredential<Microsoft.Web.Services3.Security.Tokens.UsernameToken>(WseSecurityProvider.GetToken());
                scws.Url = strSCMessagingURL;

                LANRITOR.Common.ProxyConfiguration proxySetting = new ProxyConfiguration();
                proxySetting.LoadSettings();
                scws.Proxy = proxySetting.BuildDefaultWebProxy();
                bStatus = scws.ReportOMInstallResult(ds, out strOutError);
                if (bStatus)
                {
                    SetupLog.Info("********** Sent to " + strSCMessagingURL);
                }
                else
                {
                    SetupLog.Info("ReportOMInstallResult() returned error: " + strOutError);
                }
            }
            catch (Exception exp)
            {
                strOutError = "Exception occurred while sending installation status to " + strSCMessagingURL +
                    Environment.NewLine + exp.ToString();
                SetupLog.Fatal(strOutError);
                bStatus = false;
            }

            return bStatus;
        }           //  End of Send()
    }
}
