using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;

namespace Midalin.MW.OM.DataAccess
{
    /// <summary>
    /// runs queries on the database the installer set: the DM's SQL CE file or the OM's SQL Server
    /// </summary>
    public static class SqlHelperGeneric
    {
        private static string _connectionString;
        private static bool _isSqlCe;

        /// <summary>
        /// the DM's connection string names its MWData.sdf (the registry gives the bare path); any other is SQL Server's
        /// </summary>
        public static void NonMWExpertSystemOnly_SetInstance(string connectionString, DatabaseType databaseType)
        {
            _isSqlCe = connectionString != null && connectionString.IndexOf(".sdf", StringComparison.OrdinalIgnoreCase) >= 0;
            _connectionString = _isSqlCe && connectionString.IndexOf('=') < 0 ? "Data Source=" + connectionString : connectionString;
        }

        public static object ExecuteScalar(ParameterizedQuery query)
        {
            using (DbConnection conn = OpenConnection())
            using (DbCommand cmd = CreateCommand(conn, query))
            {
                return cmd.ExecuteScalar();
            }
        }

        /// <returns>the number of rows affected</returns>
        /// <param name="commandTimeout">seconds; a negative value keeps the engine's default</param>
        public static int ExecuteNonQuery(ParameterizedQuery query, int commandTimeout)
        {
            using (DbConnection conn = OpenConnection())
            using (DbCommand cmd = CreateCommand(conn, query))
            {
                if (commandTimeout >= 0)
                {
                    cmd.CommandTimeout = commandTimeout;
                }
                return cmd.ExecuteNonQuery();
            }
        }

        internal static DbConnection OpenConnection()
        {
            DbConnection conn = _isSqlCe ? (DbConnection)new SqlCeConnection(_connectionString) : new SqlConnection(_connectionString);
            conn.Open();
            return conn;
        }

        private static DbCommand CreateCommand(DbConnection conn, ParameterizedQuery query)
        {
            DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = query.Query;
            foreach (var parameter in query.Parameters)
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = parameter.Key;
                p.Value = parameter.Value ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }
    }
}
