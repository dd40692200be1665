using System;
using System.Data;
using System.IO;
using System.Linq;
using LANRITOR.Setup;
using Midalin.MW.Install.Business;
using Midalin.MW.Install.Business.PreUpgrade;
using Midalin.MW.Install.Business.UpgradeDatabase;
using Midalin.MW.OM.Business.Common;
using Midalin.MW.OM.DataAccess;
using Midalin.MW.OMInstall.Business.PreUpgrade;
using Midalin.MW.OMInstall.Business.UpgradeDatabase;
using Xunit;

namespace MWInstallManager.Tests
{
    public partial class OmInstallManagerTests
    {
        // SQL Server is not here: a connection string naming an .sdf reaches the SQL CE stand-in (SQLite) instead
        private static string NewOMDatabase(string dir, string versionNumber, string buildNumber)
        {
            string connectionString = "Data Source=" + Path.Combine(dir, Guid.NewGuid() + ".sdf");
            SqlHelperGeneric.NonMWExperSystemOnly_SetInstance(connectionString, DatabaseType.OM);
            SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery("CREATE TABLE MWConfig (Name NVARCHAR(100) PRIMARY KEY, Value NVARCHAR(4000))"), -1);
            OMCommonDataProvider.SetValueInMWConfig("VersionNumber", versionNumber);
            OMCommonDataProvider.SetValueInMWConfig("BuildNumber", buildNumber);
            return connectionString;
        }

        [Fact]
        public void OMDatabaseUpgradeRunsTheScriptsOfItsReleaseXmlInOrderAndStopsAtTheFirstFailure()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            UpgradePath upgradePath = new UpgradePath(DBProductInitial.SqlOm);
            string scripts = Directory.CreateDirectory(Path.Combine(upgradePath.UpgradeFolder, "9.8.7")).FullName;
            string xml = Path.Combine(upgradePath.UpgradeFolder, "9.8.7.xml");
            try
            {
                File.WriteAllText(Path.Combine(scripts, "b.sql"), "CREATE TABLE Step (N INT)\r\nGO\r\nINSERT INTO Step VALUES (1)\r\n");
                File.WriteAllText(Path.Combine(scripts, "a.sql"), "INSERT INTO Step VALUES (2)");
                File.WriteAllText(Path.Combine(scripts, "bad.sql"), "INSERT INTO NoSuchTable VALUES (3)");
                File.WriteAllText(Path.Combine(scripts, "c.sql"), "INSERT INTO Step VALUES (4)");
                File.WriteAllText(xml, @"<DBUpgrade><Script File='9.8.7\b.sql' /><Script File='9.8.7\a.sql' /><Script File='9.8.7\bad.sql' /><Script File='9.8.7\c.sql' /></DBUpgrade>");

                // any build of release 9.8.7 is upgraded by 9.8.7.xml; other releases and non-versions have none
                Assert.Equal(xml, upgradePath.GetDBUpgradeXmlPathForSQL("9.8.7.1234"));
                Assert.Equal("", upgradePath.GetDBUpgradeXmlPathForSQL("9.8.6.1234"));
                Assert.Equal("", upgradePath.GetDBUpgradeXmlPathForSQL("."));

                string connectionString = NewOMDatabase(dir, "9.8.7", "1234");
                Assert.False(UpgradeSQLExpress.ExeOMUpgrade(connectionString, "MWData"));
                SqlHelperGeneric.NonMWExperSystemOnly_SetInstance(connectionString, DatabaseType.OM);
                Assert.Equal("1,2", SqlHelperGeneric.ExecuteScalar(new ParameterizedQuery("SELECT group_concat(N) FROM (SELECT N FROM Step ORDER BY rowid)")));

                // a release with no upgrade XML is refused; a database of this installer's version needs no upgrade
                Assert.False(UpgradeSQLExpress.ExeOMUpgrade(NewOMDatabase(dir, "9.8.6", "1234"), "MWData"));
                Version current = VersioningControl.GetCurrentRunningAssemblyFileVersion();
                string currentRelease = string.Format("{0}.{1}.{2}", current.Major, current.Minor, current.Build);
                Assert.True(UpgradeSQLExpress.ExeOMUpgrade(NewOMDatabase(dir, currentRelease, current.Revision.ToString()), "MWData"));
            }
            finally
            {
                Directory.Delete(dir, true);
                Directory.Delete(scripts, true);
                File.Delete(xml);
            }
        }

        [Fact]
        public void OMUpgradePreparationKeepsTheInstallationThatTheRollBackPutsBack()
        {
            string install = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "bin")).Parent.FullName;
            string config = Path.Combine(install, "bin", "MWExpertSystem.exe.config");
            File.WriteAllText(config, "before");
            string version = "7.7.7." + new Random().Next(1, 60000);
            try
            {
                string error;
                PrepareUpgradeOM unknownVersion = new PrepareUpgradeOM(ProductInitial.OM, "", install, false);
                unknownVersion.Prepare();
                Assert.False(unknownVersion.Succeeded);
                Assert.NotEqual("", unknownVersion.FriendlyError);
                Assert.False(unknownVersion.RollBackOM(out error));

                PrepareUpgradeOM prepare = new PrepareUpgradeOM(ProductInitial.OnsiteManager, version, install, false);
                prepare.Prepare();
                Assert.True(prepare.Succeeded, prepare.FriendlyError);
                Assert.Equal(new Version(version), prepare.ProductVersionBeforeUpgrade);

                File.WriteAllText(config, "after a failed upgrade");
                Assert.True(prepare.RollBackOM(out error), error);
                Assert.Equal("before", File.ReadAllText(config));
            }
            finally
            {
                Directory.Delete(install, true);
                string backup = SetupHelper.GetBackupDir("OM", version);
                if (Directory.Exists(backup))
                {
                    Directory.Delete(backup, true);
                }
            }
        }

        [Fact]
        public void OMSettingsForTheServiceCenterAreTheMWConfigSettingsAndTheServiceAccount()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            try
            {
                NewOMDatabase(dir, "11.2.0", "77");
                DataTable settings = OMConfigurationUtil.GetOMSettings(@"DOMAIN\MWService", "Secret#1").Tables["OMSettings"];
                Assert.Equal(new[] { "BuildNumber=77", "VersionNumber=11.2.0", @"ServiceAccountUserName=DOMAIN\MWService", "ServiceAccountPassword=Secret#1" },
                    settings.Rows.Cast<DataRow>().Select(row => row["Name"] + "=" + row["Value"]));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
