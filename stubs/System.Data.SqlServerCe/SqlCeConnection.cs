// Stand-in for SqlCeConnection of SQL Server Compact 3.5 (System.Data.SqlServerCe), which is not served for Linux.
// It opens the database file named by "Data Source" as a SQLite file through Mono.Data.Sqlite, so the DM's
// MWData.sdf is a SQLite file here. Commands and parameters are SQLite's own, reached through DbConnection.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private readonly SqliteConnection _sqlite = new SqliteConnection();
        private string _connectionString;

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        // SQL CE's keys (Password, Max Database Size ...) mean nothing to SQLite: only the file is handed on.
        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value;
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = value };
                _sqlite.ConnectionString = "Data Source=" + builder["Data Source"];
            }
        }

        public override string Database => _sqlite.Database;
        public override string DataSource => _sqlite.DataSource;
        public override string ServerVersion => _sqlite.ServerVersion;
        public override ConnectionState State => _sqlite.State;

        public override void Open() => _sqlite.Open();
        public override void Close() => _sqlite.Close();
        public override void ChangeDatabase(string databaseName) => _sqlite.ChangeDatabase(databaseName);
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => _sqlite.BeginTransaction(isolationLevel);
        protected override DbCommand CreateDbCommand() => _sqlite.CreateCommand();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _sqlite.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
