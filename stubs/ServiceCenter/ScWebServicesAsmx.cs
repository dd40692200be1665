// Stand-in for the Service Center: the scwebservices.asmx operations the installer calls, in the web reference's form.
using System;
using System.Data;
using MWInstallManager;
using MWInstallManager.WebReference.SCCommunication;

namespace ServiceCenter
{
    public class ScWebServicesAsmx
    {
        public const string Namespace = "http://www.quaveno.com/managedworkplace/servicecenter/3.0/";

        private readonly StandInServiceCenter sc;
        private readonly InstallerService installerService;

        public ScWebServicesAsmx(StandInServiceCenter sc, InstallerService installerService)
        {
            this.sc = sc;
            this.installerService = installerService;
        }

        public byte[] GetOMInstaller(string domainName, Guid customerGuid, OMPackageType packageType, out string fileName, out string Error)
        {
            return installerService.ReadPackage("scwebservices.asmx GetOMInstaller", domainName, packageType.ToString(), out fileName, out Error);
        }

        public bool ReportOMInstallResult(DataSet ds, out string Error)
        {
            Error = null;
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                Error = "The install report holds no row.";
            }
            else
            {
                sc.InstallReports.Add(ds);
            }
            DataRow row = Error == null ? ds.Tables[0].Rows[0] : null;
            sc.Log("ReportOMInstallResult: {0}", row == null ? Error
                : string.Format("OM {0} status {1} {2}", Column(row, "OMGuid"), Column(row, "InstallStatusID"), Column(row, "LastError")));
            return Error == null;
        }

        public void PostOMSettings(Guid siteGuid, DataSet dsSettings)
        {
            sc.SiteSettings[siteGuid] = dsSettings;
            sc.Log("PostOMSettings({0}): {1} table(s)", siteGuid, dsSettings == null ? 0 : dsSettings.Tables.Count);
        }

        public SCRegistrationResponse GetSiteInfo(Guid siteGuid, out SiteInfoToken siteInfo, out bool isHosted)
        {
            bool known = sc.Agents.ContainsKey(siteGuid);
            siteInfo = known ? new SiteInfoToken() : null;
            isHosted = false;
            sc.Log("GetSiteInfo({0}): {1}", siteGuid, known ? "registered" : "not registered");
            return new SCRegistrationResponse
            {
                Success = known,
                IsHosted = false,
                ErrorMessages = known ? new string[0] : new[] { "Site " + siteGuid + " is not registered with the Service Center." }
            };
        }

        private static string Column(DataRow row, string name)
        {
            return row.Table.Columns.Contains(name) ? row[name].ToString() : "";
        }
    }
}
