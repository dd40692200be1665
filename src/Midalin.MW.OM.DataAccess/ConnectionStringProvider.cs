namespace Midalin.MW.OM.DataAccess
{
    /// <summary>
    /// the connection string and ADO.NET provider name of the database the installer works on
    /// </summary>
    public abstract class ConnectionStringProvider
    {
        public static ConnectionStringProvider CurrentProvider { get; set; }

        public abstract string ConnectionString { get; }
        public abstract string ProviderName { get; }
    }
}
