/*
 * GetDefaultCredential opens one connection per call, using the current provider's factory and
 * connection string. ReadMWConfig then fetches each row by a parameterized name on that same open
 * connection. A missing user name ends the lookup with null before the domain and password rows
 * are read.
 */
using System.Data.Common;
using Midalin.MW.OM.DataAccess;

namespace LANRITOR.Security.CredentialManagement
{
    /// <summary>
    /// the default credentials the OM keeps in its database, read through ConnectionStringProvider.CurrentProvider:
    /// MWConfig rows "DefaultCredential.&lt;AuthenticationType&gt;.UserName", ".Domain" and ".Password" (plain values)
    /// </summary>
    public class CredentialProvider
    {
        /// <summary>
        /// One shared instance; the class keeps no state between calls.
        /// </summary>
        private static readonly CredentialProvider instance = new CredentialProvider();

        public static CredentialProvider Instance
        {
            get { return instance; }
        }

        /// <returns>the credential stored for that use; null when none is stored</returns>
        public T GetDefaultCredential<T>(AuthenticationType authenticationType) where T : WindowsCredential, new()
        {
            ConnectionStringProvider provider = ConnectionStringProvider.CurrentProvider;
            // The factory comes from the provider's invariant name, so the same code runs against
            // whichever ADO.NET provider is configured.
            DbProviderFactory factory = DbProviderFactories.GetFactory(provider.ProviderName);
            using (DbConnection conn = factory.CreateConnection())
            {
                conn.ConnectionString = provider.ConnectionString;
                conn.Open();

                // The enum member's name, not its number, forms each key.
                string prefix = "DefaultCredential." + authenticationType + ".";
                string userName = ReadMWConfig(conn, prefix + "UserName");
                // Only the user name decides whether a credential exists; Domain and Password can
                // still come back null.
                if (string.IsNullOrEmpty(userName))
                {
                    return null;
                }

                T credential = new T();
                credential.UserName = userName;
                credential.Domain = ReadMWConfig(conn, prefix + "Domain");
                credential.Password = ReadMWConfig(conn, prefix + "Password");
                return credential;
            }
        }

        private static string ReadMWConfig(DbConnection conn, string name)
        {
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT Value FROM MWConfig WHERE Name = @Name";
                DbParameter parameter = cmd.CreateParameter();
                parameter.ParameterName = "@Name";
                parameter.Value = name;
                cmd.Parameters.Add(parameter);
                object value = cmd.ExecuteScalar();
                // No row at all (null) and a NULL column (DBNull) both map to null.
                return value == null || value == System.DBNull.Value ? null : value.ToString();
            }
        }
    }
}
