/*
 * Runs the Device Manager's Service Center calls against a Service Center served on a free
 * loopback port. Each test gets a fresh temporary install folder holding a package, a config file
 * and a SQL CE database. The install registry key points at that folder and version, and an
 * MWConfig table is created for the settings store. The cached connection string is cleared at
 * both setup and teardown so every test reads its own database. The tests then check what the
 * server recorded: uninstalls, registered agents and served packages.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LANRITOR.Business.Administration.Common.Install;
using LANRITOR.Common;
using LANRITOR.Common.OM;
using Midalin.MW.OM.DataAccess;
using ServiceCenter;
using Xunit;

namespace MWInstallManager.Tests
{
    // against the Service Center stand-in (stubs/ServiceCenter) on a free loopback port, with a Device Manager installed
    // in a temporary folder: its MWData.sdf and MWExpertSystem.exe.config, whose ServiceCenterURL names the stand-in
    public class ServiceCenterTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance; xUnit builds a new instance for each test, so the
        /// constructor and Dispose run once per test.
        /// </summary>
        private readonly string omDir = Path.Combine(Path.GetTempPath(), "MWInstallManager.Tests." + Guid.NewGuid());
        private readonly string packages;
        /// <summary>
        /// Paired with the Path and Version writes in the constructor; it is disposed in Dispose.
        /// </summary>
        private readonly RegistryValues installKey = new RegistryValues(SettingsHelpersTests.InstallKey, "Path", "Version");
        private readonly StandInServiceCenter sc;
        private readonly string scMessagingUrl;

        public ServiceCenterTests()
        {
            // One port is used both by the server and by the URL written into the config, so the
            // code under test reaches this server.
            int port = TestSupport.FreePort();
            scMessagingUrl = "http://127.0.0.1:" + port + "/SCMessaging/scwebservices.asmx";

            packages = Path.Combine(omDir, "packages");
            Directory.CreateDirectory(packages);
            // This text is what the download tests later read back from the saved package.
            File.WriteAllText(Path.Combine(packages, "OML.7z"), "device manager package");
            // "var.example" is the only VAR domain the server knows; the tests show matching
            // ignores case.
            sc = new StandInServiceCenter(port, packages, new[] { "var.example" });
            sc.Start();

            string bin = Path.Combine(omDir, "bin");
            string sdf = Path.Combine(bin, "MWData.sdf");
            Directory.CreateDirectory(bin);
            Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "Path", omDir);
            // This version string is what registration must report for the agent.
            Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "Version", "9.1.0.5");
            // The config supplies the database path, the Service Center URL and RemotingPort 9876,
            // which registration reports as the expert system port.
            File.WriteAllText(Path.Combine(bin, "MWExpertSystem.exe.config"), "<configuration><MW><Primary>" +
                "<add key=\"DataConnectionString\" value=\"Data Source=" + sdf + "\" />" +
                "<add key=\"ServiceCenterURL\" value=\"" + scMessagingUrl + "\" /><add key=\"RemotingPort\" value=\"9876\" />" +
                "</Primary><General /></MW></configuration>");
            // Must run before the database is set up, or a connection string cached by an earlier
            // test would point at a deleted database.
            ResetConnectionString();
            SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sdf, DatabaseType.SQLCE);
            // Settings written by SetValueInMWConfig and MWSettingDBProvider are stored in this
            // table, keyed by name.
            SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery("CREATE TABLE MWConfig (Name NVARCHAR(100) PRIMARY KEY, Value NVARCHAR(4000))"), -1);
        }

        /// <summary>
        /// Stops the server before deleting the folder it serves packages from, and clears the
        /// cached connection string so no later test reaches this database.
        /// </summary>
        public void Dispose()
        {
            sc.Stop();
            installKey.Dispose();
            ResetConnectionString();
            Directory.Delete(omDir, true);
        }

        [Fact]
        public void DeviceManagerUninstallIsReportedForTheInstallationIDOfItsDatabase()
        {
            Guid installationId = Guid.NewGuid();
            // The uninstall notice must carry the InstallationID read from this database.
            OMCommonDataProvider.SetValueInMWConfig("InstallationID", installationId.ToString());

            OMUninstallNotification.NotifySCAboutDMUninstall();

            Assert.Equal(new[] { installationId }, sc.DeviceManagerUninstalls);
        }

        [Fact]
        public void DeviceManagerPackageIsSavedForAKnownVarDomainOnly()
        {
            string currentDir = Environment.CurrentDirectory;
            // The package is saved relative to the current directory, which the assertion reads as
            // omDir; that directory is process-wide, so the finally block restores it.
            Environment.CurrentDirectory = omDir;
            try
            {
                string fileName, error;
                // "VAR.example" differs in case from the registered "var.example" and is still
                // accepted.
                Assert.True(SCMessaging.DownloadSecondaryPackage(scMessagingUrl, "VAR.example", Guid.NewGuid(), false, out fileName, out error));
                Assert.Equal("OML.7z", fileName);
                Assert.Equal("device manager package", File.ReadAllText(Path.Combine(omDir, fileName)));

                Assert.False(SCMessaging.DownloadSecondaryPackage(scMessagingUrl, "other.example", Guid.NewGuid(), false, out fileName, out error));
                Assert.Contains("Unknown VAR domain name 'other.example'.", error);
            }
            finally
            {
                Environment.CurrentDirectory = currentDir;
            }
        }

        [Fact]
        public void DeviceManagerRegistersThenDownloadsItsUpgradeAndAnUnknownOneCannotReRegister()
        {
            Guid installationId = Guid.NewGuid(), customer = Guid.NewGuid();
            MWSettingDBProvider settings = new MWSettingDBProvider();
            settings.SaveValue("InstallationID", installationId.ToString());
            settings.SaveValue(MWSettingEntryString.CustomerGuid, customer.ToString());
            settings.SaveValue(MWSettingEntryString.VarDomainName, "var.example");
            string error;

            // Registration takes the customer and VAR domain from the settings, the version from
            // the registry and the port from the config. The server keys the agent by the
            // InstallationID.
            Assert.True(new ConfigureOML(settings).RegisterOML(out error, false));
            DeviceManager registered = (DeviceManager)sc.Agents[installationId];
            Assert.Equal(customer, registered.CustomerGuid);
            Assert.Equal("var.example", registered.VarCode);
            Assert.Equal("9.1.0.5", registered.Version);
            Assert.Equal(9876, registered.MWExpertSystemPort);
            Assert.Equal("true", settings.GetValue("Registered"));

            // the upgrade package of the registered site comes by the URL the installer service gives
            string fileName, upgradeFile = Path.Combine(Utils.GetCurrentDir(), "OML.7z");
            try
            {
                // The upgrade path passes no domain and an empty GUID. The error text becomes the
                // assertion message, so a failure shows why.
                Assert.True(SCMessaging.DownloadSecondaryPackage(scMessagingUrl, null, Guid.Empty, true, out fileName, out error), error);
                Assert.Equal("device manager package", File.ReadAllText(upgradeFile));
            }
            finally
            {
                // The upgrade lands in Utils.GetCurrentDir(), outside omDir, so it is removed here
                // rather than by Dispose.
                File.Delete(upgradeFile);
            }

            ConfigureOML unknown = new ConfigureOML(settings);
            unknown.OMGuid = Guid.NewGuid();
            // An unknown agent GUID makes re-registration fail with the server's message, sets
            // Registered to "false" and adds no agent.
            Assert.False(unknown.RegisterOML(out error, true));
            Assert.Equal("Agent " + unknown.OMGuid + " is not registered with the Service Center.", error);
            Assert.Equal("false", settings.GetValue("Registered"));
            Assert.Single(sc.Agents);
        }

        // GetOMConnectionString keeps its first answer for the run
        private static void ResetConnectionString()
        {
            // Clears the private static cache by reflection; if the field is renamed, GetField
            // returns null and this line throws.
            typeof(ConfigurationHelper).GetField("omConnectionString", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
