using System;
using System.Data.Common;

namespace Midalin.MW.OM.DataAccess
{
    public static class DataBaseUtil
    {
        /// <summary>
        /// the MWConfig setting of Use Global Settings, as the install writes it (MWSettingEntryString.UseGlobal)
        /// </summary>
        public const string UseGlobalSettings = MWSettingEntryString.UseGlobal;

        /// <returns>the site (installation) GUID in MWConfig; Guid.Empty when none was set yet</returns>
        public static Guid GetSiteGUID()
        {
            string installationID = OMCommonDataProvider.GetValueFromMWConfig("InstallationID");
            return string.IsNullOrEmpty(installationID) ? Guid.Empty : new Guid(installationID);
        }

        /// <returns>the version of the database engine the installer set</returns>
        public static string GetSQLServerVersion()
        {
            using (DbConnection conn = SqlHelperGeneric.OpenConnection())
            {
                return conn.ServerVersion;
            }
        }
    }
}
