/*
 * Opens one SQL Server connection and handles the two built-in accounts in turn. For each, it
 * creates a Windows login and a database user when they are absent, then adds the user to db_owner
 * in the database the connection string names. Any exception is logged and turned into false;
 * accounts handled before the exception keep their changes.
 */
using System;
using System.Data.SqlClient;
using LANRITOR.Setup;

namespace Midalin.MW.OMInstall.Business.UpgradeDatabase
{
    /// <summary>
    /// makes the Windows accounts the Onsite Manager's services run as (LocalSystem, NETWORK SERVICE) owners of its
    /// SQL Server database
    /// </summary>
    public class GrantLocalSystemAccountDbo
    {
        private static readonly string[] Accounts = { @"NT AUTHORITY\SYSTEM", @"NT AUTHORITY\NETWORK SERVICE" };

        private readonly string _connectionString;

        public GrantLocalSystemAccountDbo(string connectionString)
        {
            _connectionString = connectionString;
        }

        public bool SetDBSecurity()
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(_connectionString))
                {
                    conn.Open();
                    foreach (string account in Accounts)
                    {
                        using (SqlCommand cmd = conn.CreateCommand())
                        {
                            // CREATE LOGIN and CREATE USER cannot take a parameter as a name, so
                            // the bracketed name is joined into dynamic SQL run by EXEC. The
                            // existence checks and sp_addrolemember take the plain name; e.g.
                            // @Quoted is "[NT AUTHORITY\SYSTEM]".
                            cmd.CommandText =
                                "IF SUSER_ID(@Account) IS NULL EXEC('CREATE LOGIN ' + @Quoted + ' FROM WINDOWS'); " +
                                "IF DATABASE_PRINCIPAL_ID(@Account) IS NULL EXEC('CREATE USER ' + @Quoted + ' FOR LOGIN ' + @Quoted); " +
                                "EXEC sp_addrolemember 'db_owner', @Account;";
                            cmd.Parameters.AddWithValue("@Account", account);
                            cmd.Parameters.AddWithValue("@Quoted", "[" + account + "]");
                            cmd.ExecuteNonQuery();
                        }
                        SetupLog.Info(account + " is db_owner of " + conn.Database);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                SetupLog.Fatal("SetDBSecurity() exception: " + ex);
                return false;
            }
        }
    }
}
