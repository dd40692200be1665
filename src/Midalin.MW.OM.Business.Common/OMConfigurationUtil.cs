using System.Data;
using System.Data.Common;
using Midalin.MW.OM.DataAccess;

namespace Midalin.MW.OM.Business.Common
{
    /// <summary>
    /// the OM's settings as the Service Center receives them (ScWebServices.PostOMSettings)
    /// </summary>
    public static class OMConfigurationUtil
    {
        /// <returns>one table, OMSettings (Name, Value): the MWConfig settings of the OM database, then the MWService account</returns>
        public static DataSet GetOMSettings(string serviceUserName, string servicePassword)
        {
            DataTable settings = new DataTable("OMSettings");
            using (DbConnection conn = SqlHelperGeneric.OpenConnection())
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT Name, Value FROM MWConfig ORDER BY Name";
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    settings.Load(reader);
                }
            }
            settings.Rows.Add("ServiceAccountUserName", serviceUserName);
            settings.Rows.Add("ServiceAccountPassword", servicePassword);

            DataSet ds = new DataSet("OMSettings");
            ds.Tables.Add(settings);
            return ds;
        }
    }
}
