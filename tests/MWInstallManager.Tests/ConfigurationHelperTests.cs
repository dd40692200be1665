/*
 * Tests how ConfigurationHelper picks the OM connection string and keeps it, that a password
 * inside that string stays out of the setup log, and what the install-status DataSet holds. The
 * connection-string tests set the Path and ConnectionString values under the install key inside a
 * RegistryValues block and write MWExpertSystem.exe.config into a temp folder.
 * GetOMConnectionString keeps its first answer, so each read that must see new inputs first nulls
 * the private static field behind it through reflection. The same field is cleared in each finally
 * block, so a later test does not inherit this test's string.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using LANRITOR.Common;
using LANRITOR.Setup;
using Midalin.MW.Install.Business;
using Xunit;

namespace MWInstallManager.Tests
{
    public class ConfigurationHelperTests
    {
        [Fact]
        public void ConnectionStringComesFromTheExpertSystemConfigElseFromTheInstallKey()
        {
            // A new GUID-named folder each run; it is not created until the config file is
            // written, so the first reads find neither bin\MWData.sdf nor the config file.
            string omDir = Path.Combine(Path.GetTempPath(), "MWInstallManager.Tests." + Guid.NewGuid());
            string key = SettingsHelpersTests.InstallKey;
            try
            {
                using (new RegistryValues(SettingsHelpersTests.InstallKey, "Path", "ConnectionString"))
                {
                    // Path is the OM install folder the helper looks under, so bin\MWData.sdf and
                    // bin\MWExpertSystem.exe.config are resolved below omDir.
                    Utils.WriteRegistryValue(key, "Path", omDir);
                    Utils.WriteRegistryValue(key, "ConnectionString", @"Data Source=SQL01\MW;Initial Catalog=Old;Integrated Security=True");

                    // no MWExpertSystem.exe.config: the DM's database file, or the OM's server with the MWData catalog
                    Assert.Equal(Path.Combine(omDir, @"bin\MWData.sdf"), FreshConnectionString(true));
                    // Worked case: the registry string names Initial Catalog=Old, yet the result
                    // names MWData, so server and security parts are kept and only the catalog is
                    // replaced.
                    Assert.Equal(@"Data Source=SQL01\MW;Initial Catalog=MWData;Integrated Security=True", FreshConnectionString(false));

                    // Once the config file exists, its DataConnectionString under
                    // configuration/MW/Primary wins over the registry and comes back as written.
                    Directory.CreateDirectory(Path.Combine(omDir, "bin"));
                    File.WriteAllText(Path.Combine(omDir, "bin", "MWExpertSystem.exe.config"),
                        "<configuration><MW><Primary><add key=\"DataConnectionString\" value=\"Data Source=.\\LPIMWOMEXPRESS;Initial Catalog=MWData\" /></Primary></MW></configuration>");
                    Assert.Equal(@"Data Source=.\LPIMWOMEXPRESS;Initial Catalog=MWData", FreshConnectionString(false));

                    // the answer is kept for the rest of the run
                    File.Delete(Path.Combine(omDir, "bin", "MWExpertSystem.exe.config"));
                    // No reset here: the file is gone, yet the earlier answer is returned, so the
                    // kept value is used before any file or registry read.
                    Assert.Equal(@"Data Source=.\LPIMWOMEXPRESS;Initial Catalog=MWData", ConfigurationHelper.GetOMConnectionString(false));
                }
            }
            finally
            {
                ResetConnectionString();
                // The folder exists only if the test got as far as creating bin, hence the check.
                if (Directory.Exists(omDir)) Directory.Delete(omDir, true);
            }
        }

        [Fact]
        public void ConnectionStringPasswordIsKeptOutOfTheSetupLog()
        {
            string omDir = Path.Combine(Path.GetTempPath(), "MWInstallManager.Tests." + Guid.NewGuid());
            // A random password cannot match any line an earlier run left in the log, so the final
            // check only fails on this run's output.
            string password = "Pw" + Guid.NewGuid().ToString("N");
            string connection = @"Data Source=SQL01\MW;Initial Catalog=MWData;User ID=mw;Password=" + password;
            try
            {
                using (new RegistryValues(SettingsHelpersTests.InstallKey, "Path", "ConnectionString"))
                {
                    // SQL Server authentication, from the install key and from MWExpertSystem.exe.config
                    Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "Path", omDir);
                    Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "ConnectionString", connection);
                    // Only checks that the returned string still carries the password; any masking
                    // applies to the log alone.
                    Assert.Contains(password, FreshConnectionString(false));

                    Directory.CreateDirectory(Path.Combine(omDir, "bin"));
                    File.WriteAllText(Path.Combine(omDir, "bin", "MWExpertSystem.exe.config"),
                        "<configuration><MW><Primary><add key=\"DataConnectionString\" value=\"" + connection + "\" /></Primary></MW></configuration>");
                    Assert.Equal(connection, FreshConnectionString(false));

                    // Both reads above went through the helper; the whole log file is searched,
                    // not just the lines written by this test.
                    Assert.DoesNotContain(password, File.ReadAllText(Path.Combine(SetupLog.GetLanritorSetupLogFileDir(), "LanritorSetup.log")));
                }
            }
            finally
            {
                ResetConnectionString();
                if (Directory.Exists(omDir)) Directory.Delete(omDir, true);
            }
        }

        [Fact]
        public void InstallStatusDataSetCarriesTheStatusAndErrorCodeAndASuccessDropsTheLastError()
        {
            // Two random GUIDs stand for the OM and the template; only the OM GUID is checked in
            // the row.
            Guid om = Guid.NewGuid(), template = Guid.NewGuid();
            string error;

            // Success is passed together with an error text and the optional trailing var domain
            // name.
            DataSet ds = ConfigurationHelper.GetInstallStatusDataSet(om, template, "9.1.0.5", OMInstallStatus.Success, "earlier failure",
                "12.0", true, "Onsite Manager", "New install", out error, InstallPackageErrorCode.NoError, "var.example");
            // The out error is empty rather than null when the set is built.
            Assert.Equal("", error);
            DataRow row = ds.Tables[0].Rows[0];
            Assert.Equal(om.ToString(), row["OMGuid"]);
            // Row values are strings, so the status enum is compared as its integer written in
            // text.
            Assert.Equal(((int)OMInstallStatus.Success).ToString(), row["InstallStatusID"]);
            // A Success status drops the last error given ("earlier failure"), leaving an empty
            // string.
            Assert.Equal("", row["LastError"]);
            // UltraVncVersion is present here but absent from the second set; the two calls differ
            // in status, the IsSqlLocal flag and the trailing var domain argument.
            Assert.True(ds.Tables[0].Columns.Contains("UltraVncVersion"));
            // The IsSqlLocal bool is stored as "True".
            Assert.Equal("True", row["IsSqlLocal"]);
            Assert.Equal("var.example", row["VarDomainName"]);

            // This call omits the trailing var domain argument and passes a Fail status.
            ds = ConfigurationHelper.GetInstallStatusDataSet(om, template, "9.1.0.5", OMInstallStatus.Fail, "msi failed",
                "12.0", false, "Onsite Manager", "New install", out error, InstallPackageErrorCode.FailedToInstallMsi);
            row = ds.Tables[0].Rows[0];
            Assert.Equal(((int)OMInstallStatus.Fail).ToString(), row["InstallStatusID"]);
            // With Fail, the error text passed in is kept as LastError.
            Assert.Equal("msi failed", row["LastError"]);
            Assert.Equal(((int)InstallPackageErrorCode.FailedToInstallMsi).ToString(), row["ErrorCode"]);
            Assert.False(ds.Tables[0].Columns.Contains("UltraVncVersion"));
        }

        /// <summary>
        /// Forces a new lookup, so the result reflects the current registry and files rather than
        /// the kept value.
        /// </summary>
        private static string FreshConnectionString(bool isDM)
        {
            ResetConnectionString();
            return ConfigurationHelper.GetOMConnectionString(isDM);
        }

        // GetOMConnectionString keeps its first answer for the run
        private static void ResetConnectionString()
        {
            // GetField returns null if the field is renamed, so a rename in ConfigurationHelper
            // makes this line throw NullReferenceException.
            typeof(ConfigurationHelper).GetField("omConnectionString", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
