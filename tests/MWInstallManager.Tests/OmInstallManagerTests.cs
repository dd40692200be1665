/*
 * Runs the Onsite Manager install classes against a Service Center started on a free loopback
 * port, temporary folders and a file-based OM database reached through SqlHelperGeneric. The
 * classes covered are OmInstallManager, RegisterOM, UpgradeSQLExpress, PrepareUpgradeOM and
 * OMConfigurationUtil. Tests that change shared state put it back in finally blocks or by
 * disposing PreferenceFile and RegistryValues. ConfigurationHelper's static omConnectionString is
 * cleared by reflection so that a configuration written by the test is read afresh.
 * SqlHelperGeneric must be pointed at a database before MWConfig is read or written, which
 * NewOMDatabase does and which some tests repeat inline.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using LANRITOR.Business.Administration.Common.Install;
using LANRITOR.Common;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;
using Microsoft.Win32;
using Midalin.MW.Install.Business;
using Midalin.MW.Install.Business.PreUpgrade;
using Midalin.MW.Install.Business.UpgradeDatabase;
using Midalin.MW.OM.Business.Common;
using Midalin.MW.OM.DataAccess;
using Midalin.MW.OMInstall.Business.PreUpgrade;
using Midalin.MW.OMInstall.Business.UpgradeDatabase;
using MWInstallManager.OMInstall;
using MWInstallManager.OMInstallUI;
using ServiceCenter;
using Xunit;

namespace MWInstallManager.Tests
{
    public class OmInstallManagerTests
    {
        /// <summary>
        /// The one VAR domain name the Service Center is started with; "unknown.example" is used
        /// below as a name it refuses.
        /// </summary>
        private const string KnownVar = "var.example";

        [Fact]
        public void CommunicationAndVarDomainNamesAreCheckedWithTheServiceCenter()
        {
            // The Service Center listens on a port found free just before, and it knows only
            // KnownVar.
            int port = TestSupport.FreePort();
            StandInServiceCenter sc = new StandInServiceCenter(port, Path.GetTempPath(), new[] { KnownVar });
            sc.Start();
            using (new PreferenceFile())
            {
                try
                {
                    OmInstallManager manager = new OmInstallManager(OMInstallManagerType.OMNewInstall);
                    // The URL stops at /SCMessaging, while the failing check below names the full
                    // .asmx path on a port with no listener, so that failure comes from the
                    // missing listener and not from the path's form.
                    manager.SCMessagingUrl = "http://127.0.0.1:" + port + "/SCMessaging";
                    string error;
                    // The manager's error text is passed as the assertion message so that a
                    // failure shows the manager's own reason.
                    Assert.True(manager.IsCommunicationOK(manager.SCMessagingUrl, out error), error);
                    Assert.True(manager.IsVarDomainNameValid(KnownVar, out error), error);
                    Assert.False(manager.IsVarDomainNameValid("unknown.example", out error));
                    // A name of only whitespace is refused just as an unknown name is.
                    Assert.False(manager.IsVarDomainNameValid(" ", out error));

                    // A second FreePort call gives a port nobody listens on; the check must fail
                    // and fill error with a non-empty reason.
                    Assert.False(manager.IsCommunicationOK("http://127.0.0.1:" + TestSupport.FreePort() + "/SCMessaging/ScWebServices.asmx", out error));
                    Assert.NotEqual("", error);
                }
                finally
                {
                    // Stopping in finally frees the port even when an assertion above throws.
                    sc.Stop();
                }
            }
        }

        [Fact]
        public void RegistrationReachesTheServiceCenterThatThenFindsTheOMInstalledOnAnotherMachine()
        {
            int port = TestSupport.FreePort();
            string scMessagingUrl = "http://127.0.0.1:" + port + "/SCMessaging/ScWebServices.asmx";
            // CreateDirectory returns the bin folder, and Parent is the unique root, so dir holds
            // bin and one recursive delete in finally removes the config and the database too.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "bin")).Parent.FullName;
            string sdf = Path.Combine(dir, "bin", "MWData.sdf");
            StandInServiceCenter sc = new StandInServiceCenter(port, dir, new[] { KnownVar });
            sc.Start();
            // the registration keeps ObjectName in the install key without the 64-bit redirection, MachineGuid with it
            string[] plainValues = { "ObjectName" };
            // Each saved value is null when ObjectName is absent, so that finally can either
            // delete it or set it back.
            object[] saved = Array.ConvertAll(plainValues, name => Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + MWProductKey.RegRootKeyInstall, name, null));
            using (new PreferenceFile())
            using (new RegistryValues(SettingsHelpersTests.InstallKey, "Path", "Version", "MachineGuid"))
            {
                try
                {
                    // The registry Path names the install root, and the configuration is written
                    // under its bin folder, which is where the registration finds the database and
                    // the Service Center URL.
                    Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "Path", dir);
                    Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "Version", "11.2.0.1");
                    File.WriteAllText(Path.Combine(dir, "bin", "MWExpertSystem.exe.config"), "<configuration><MW><Primary>" +
                        "<add key='DataConnectionString' value='Data Source=" + sdf + "' /><add key='ServiceCenterURL' value='" + scMessagingUrl + "' />" +
                        "</Primary><General><add key='RemotingPort' value='8009' /></General></MW></configuration>");
                    // The cached connection string is cleared so the configuration just written is
                    // read; it is cleared again in finally so later tests do not reach this
                    // database.
                    typeof(ConfigurationHelper).GetField("omConnectionString", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                    // The OM database is selected and given the MWConfig table before any MWConfig
                    // value is set.
                    SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sdf, DatabaseType.OM);
                    SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery("CREATE TABLE MWConfig (Name NVARCHAR(100) PRIMARY KEY, Value NVARCHAR(4000))"), -1);
                    Guid site = Guid.NewGuid();
                    // The InstallationID becomes the key under which the Service Center keeps the
                    // agent and its site settings (sc.Agents[site], sc.SiteSettings[site]).
                    OMCommonDataProvider.SetValueInMWConfig("InstallationID", site.ToString());

                    // the machine's GUID, kept where the product keeps its settings, is the one registered
                    Guid machine = Guid.NewGuid();
                    Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "MachineGuid", machine.ToString());

                    // the OM's database is the one its configuration names; the services are not here and do not start
                    RegisterOM registration = new RegisterOM { SCMessagingUrl = scMessagingUrl, VarDomain = KnownVar, MWServiceUserName = @".\MWService", SendInstallationInfoToSC = false };
                    bool serviceOK;
                    // Register returns success and reports service start-up separately through
                    // serviceOK, so the registration can succeed while serviceOK is false.
                    Assert.True(registration.Register(out serviceOK), registration.LastError);
                    Assert.False(serviceOK);
                    // A successful registration records "true" under Registered in MWConfig; the
                    // second attempt sets it back to "false" first so its failure can be seen
                    // leaving it unchanged.
                    Assert.Equal("true", OMCommonDataProvider.GetValueFromMWConfig("Registered"));

                    OnsiteManager registered = (OnsiteManager)sc.Agents[site];
                    // The registered agent carries the VAR from VarDomain, the default OM name as
                    // Company, this machine's name and empty contact fields.
                    Assert.Equal(new[] { KnownVar, OmInstallManager.OnsiteManagerDefaultName, Environment.MachineName, "", "" },
                        new[] { registered.VarCode, registered.Company, registered.InstallMachineName, registered.ContactName, registered.ContactEmail });
                    Assert.Equal(machine, registered.InstallMachineGuid);
                    Assert.Equal(machine.ToString(), Utils.GetMachineGuidFromRegistry());
                    // The service account user name reaches the Service Center as a Value row of
                    // the site's OMSettings table.
                    Assert.Contains(sc.SiteSettings[site].Tables["OMSettings"].Rows.Cast<DataRow>(), row => (string)row["Value"] == @".\MWService");

                    // the same OM checked from this machine is no other install; from another machine it is
                    OmInstallManager manager = new OmInstallManager(OMInstallManagerType.OMNewInstall);
                    manager.SCMessagingUrl = scMessagingUrl;
                    manager.VarDomainName = KnownVar;
                    manager.CustomerGuid = site.ToString();
                    // With MachineGuid still the one registered, the Service Center sees this
                    // machine as the existing install, so no other install is reported.
                    Assert.False(manager.CheckForExistingOMInstallation().DoesOMAlreadyExist);
                    // A fresh MachineGuid makes this machine look like a different one, and the
                    // Service Center then reports the registered install with its machine name and
                    // site name.
                    Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "MachineGuid", Guid.NewGuid().ToString());
                    SCOmInstallCheckResponse check = manager.CheckForExistingOMInstallation();
                    Assert.True(check.Success && check.DoesOMAlreadyExist);
                    Assert.Equal(Environment.MachineName, check.ExistingInstallMachineName);
                    Assert.Equal(registered.Company, check.ExistingOMSiteName);

                    // a site the Service Center refuses (unknown VAR): its answer is the registration's error
                    SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sdf, DatabaseType.OM);
                    OMCommonDataProvider.SetValueInMWConfig("Registered", "false");
                    registration.VarDomain = "unknown.example";
                    Assert.False(registration.Register(out serviceOK));
                    // The Service Center's refusal text is what LastError carries.
                    Assert.Contains("Unknown VAR domain name 'unknown.example'", registration.LastError);
                    Assert.Equal("false", OMCommonDataProvider.GetValueFromMWConfig("Registered"));
                }
                finally
                {
                    sc.Stop();
                    // CreateSubKey opens the key or creates it, and DeleteValue with false does
                    // not throw when the value is already gone.
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(MWProductKey.RegRootKeyInstall))
                    {
                        for (int i = 0; i < plainValues.Length; i++)
                        {
                            if (saved[i] == null)
                            {
                                key.DeleteValue(plainValues[i], false);
                            }
                            else
                            {
                                key.SetValue(plainValues[i], saved[i]);
                            }
                        }
                    }
                    typeof(ConfigurationHelper).GetField("omConnectionString", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                    // One recursive delete removes the root, bin, the configuration and the .sdf.
                    Directory.Delete(dir, true);
                }
            }
        }

        [Fact]
        public void StartupChecksRefuseAFolderWithoutADriveAndAnUnsupportedSystem()
        {
            using (new PreferenceFile())
            {
                OmInstallManager manager = new OmInstallManager(OMInstallManagerType.OMNewInstall);
                manager.PreferenceProvider.EnableAutoInstall(EComponentProductName.OnsiteManager, true);
                manager.DestinationFolder_OM = "FolderWithoutDrive";
                manager.DestinationFolder_SqlExpress = "SqlFolderWithoutDrive";
                string error;
                // Both invalid paths are reported in one error text, so the check does not stop at
                // the first bad path.
                Assert.False(manager.OnStartupValidateDestinationPath(out error));
                Assert.Contains("The path FolderWithoutDrive is invalid.", error);
                Assert.Contains("The path SqlFolderWithoutDrive is invalid.", error);

                // this machine is not Windows: the OM's system requirement is not met
                Assert.False(manager.OnStartupValidationFatal(out error));
                // The expected text is built from the same resource string and product name, so
                // the test follows wording changes in the resources.
                Assert.Contains(string.Format(new MWInstallResourceManager().GetString("IDS_NotSupportedOsForOM"), "MIDALIN Managed Workplace 11.2.0 - Onsite Manager"), error);
            }
        }

        // SQL Server is not here: a connection string naming an .sdf reaches the SQL CE stand-in (SQLite) instead
        private static string NewOMDatabase(string dir, string versionNumber, string buildNumber)
        {
            // Each call makes a uniquely named .sdf, so a test can hold several databases in one
            // folder without clashes.
            string connectionString = "Data Source=" + Path.Combine(dir, Guid.NewGuid() + ".sdf");
            SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(connectionString, DatabaseType.OM);
            SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery("CREATE TABLE MWConfig (Name NVARCHAR(100) PRIMARY KEY, Value NVARCHAR(4000))"), -1);
            // The version and build written here are what ExeOMUpgrade compares, for example
            // "9.8.7" with "1234" selecting 9.8.7.xml; SqlHelperGeneric is left pointing at the
            // new database.
            OMCommonDataProvider.SetValueInMWConfig("VersionNumber", versionNumber);
            OMCommonDataProvider.SetValueInMWConfig("BuildNumber", buildNumber);
            return connectionString;
        }

        [Fact]
        public void OMDatabaseUpgradeRunsTheScriptsOfItsReleaseXmlInOrderAndStopsAtTheFirstFailure()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            UpgradePath upgradePath = new UpgradePath(DBProductInitial.SqlOm);
            // The scripts and the XML go into the real upgrade folder of UpgradePath and not into
            // dir, so finally removes them on their own.
            string scripts = Directory.CreateDirectory(Path.Combine(upgradePath.UpgradeFolder, "9.8.7")).FullName;
            string xml = Path.Combine(upgradePath.UpgradeFolder, "9.8.7.xml");
            try
            {
                // b.sql holds two batches split by GO, a CREATE TABLE followed by an INSERT of 1,
                // and it is listed first in the XML although "a.sql" sorts before it, so the run
                // order comes from the XML.
                File.WriteAllText(Path.Combine(scripts, "b.sql"), "CREATE TABLE Step (N INT)\r\nGO\r\nINSERT INTO Step VALUES (1)\r\n");
                File.WriteAllText(Path.Combine(scripts, "a.sql"), "INSERT INTO Step VALUES (2)");
                File.WriteAllText(Path.Combine(scripts, "bad.sql"), "INSERT INTO NoSuchTable VALUES (3)");
                File.WriteAllText(Path.Combine(scripts, "c.sql"), "INSERT INTO Step VALUES (4)");
                File.WriteAllText(xml, @"<DBUpgrade><Script File='9.8.7\b.sql' /><Script File='9.8.7\a.sql' /><Script File='9.8.7\bad.sql' /><Script File='9.8.7\c.sql' /></DBUpgrade>");

                // any build of release 9.8.7 is upgraded by 9.8.7.xml; other releases and non-versions have none
                Assert.Equal(xml, upgradePath.GetDBUpgradeXmlPathForSQL("9.8.7.1234"));
                // A build of another release has no XML and yields an empty path, and so does "."
                // with no version parts.
                Assert.Equal("", upgradePath.GetDBUpgradeXmlPathForSQL("9.8.6.1234"));
                Assert.Equal("", upgradePath.GetDBUpgradeXmlPathForSQL("."));

                string connectionString = NewOMDatabase(dir, "9.8.7", "1234");
                // The run goes b (creates Step, inserts 1), a (inserts 2), then bad fails on a
                // missing table, so c never runs and the result is false.
                Assert.False(UpgradeSQLExpress.ExeOMUpgrade(connectionString, "MWData"));
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(connectionString, DatabaseType.OM);
                // group_concat over rows ordered by rowid gives insertion order, so "1,2" proves
                // both the XML order and the stop before c.
                Assert.Equal("1,2", SqlHelperGeneric.ExecuteScalar(new ParameterizedQuery("SELECT group_concat(N) FROM (SELECT N FROM Step ORDER BY rowid)")));

                // a release with no upgrade XML is refused; a database of this installer's version needs no upgrade
                Assert.False(UpgradeSQLExpress.ExeOMUpgrade(NewOMDatabase(dir, "9.8.6", "1234"), "MWData"));
                Version current = VersioningControl.GetCurrentRunningAssemblyFileVersion();
                string currentRelease = string.Format("{0}.{1}.{2}", current.Major, current.Minor, current.Build);
                // A database at the running installer's Major.Minor.Build with its Revision as
                // build has nothing to upgrade and returns true.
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
            // The bin and Parent step gives an install root with bin inside, where the
            // configuration is kept.
            string install = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "bin")).Parent.FullName;
            string config = Path.Combine(install, "bin", "MWExpertSystem.exe.config");
            File.WriteAllText(config, "before");
            // A random revision gives a version of its own, so the backup folder named after it is
            // unlikely to meet another run's and can be removed in finally.
            string version = "7.7.7." + new Random().Next(1, 60000);
            try
            {
                string error;
                // With an empty version, Prepare fails with a non-empty FriendlyError, and
                // RollBackOM then has nothing to put back and returns false.
                PrepareUpgradeOM unknownVersion = new PrepareUpgradeOM(ProductInitial.OM, "", install, false);
                unknownVersion.Prepare();
                Assert.False(unknownVersion.Succeeded);
                Assert.NotEqual("", unknownVersion.FriendlyError);
                Assert.False(unknownVersion.RollBackOM(out error));

                PrepareUpgradeOM prepare = new PrepareUpgradeOM(ProductInitial.OnsiteManager, version, install, false);
                prepare.Prepare();
                Assert.True(prepare.Succeeded, prepare.FriendlyError);
                Assert.Equal(new Version(version), prepare.ProductVersionBeforeUpgrade);

                // The configuration is changed after Prepare, and the rollback bringing "before"
                // back shows that Prepare kept a copy of the install.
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
                // The MWConfig rows come from the database NewOMDatabase has just selected, and
                // the two service account values follow them as given, password included.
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
