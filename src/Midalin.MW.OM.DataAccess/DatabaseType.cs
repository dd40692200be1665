namespace Midalin.MW.OM.DataAccess
{
    /// <summary>
    /// the database a job works on; the engine itself is told by the connection string (SqlHelperGeneric)
    /// </summary>
    public enum DatabaseType
    {
        // the DM (OM Lite): SQL CE file MWData.sdf
        SQLCE,
        OML = SQLCE,

        // the OM: SQL Server (MSDE 2000 in old releases), database MWData
        SQLServer,
        SqlServer = SQLServer,
        MsSql = SQLServer,
        Msde2000 = SQLServer,
        OM = SQLServer,
        MWData = SQLServer
    }
}
