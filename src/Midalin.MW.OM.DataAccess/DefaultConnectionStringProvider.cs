/*
 * Holds the connection string and provider name given at construction and returns them unchanged
 * through the ConnectionStringProvider overrides; neither value is checked or altered.
 */
namespace Midalin.MW.OM.DataAccess
{
    public class DefaultConnectionStringProvider : ConnectionStringProvider
    {
        private readonly string _connectionString;
        private readonly string _providerName;

        public DefaultConnectionStringProvider(string connectionString, string providerName)
        {
            _connectionString = connectionString;
            _providerName = providerName;
        }

        public override string ConnectionString => _connectionString;
        public override string ProviderName => _providerName;
    }
}
