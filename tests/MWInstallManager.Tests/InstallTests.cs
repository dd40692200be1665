/*
 * Runs the install flow end to end where it can: DM database upgrade by versioned script files,
 * the OM upgrade's reboot marks, a silent DM new install that downloads from a
 * StandInServiceCenter on a local port, a DM upgrade that stops at the OS check and reports to
 * that service, and a hotfix run with heavy output. Tests point SqlHelperGeneric's static instance
 * at a temp database, write scripts into UpgradeSQLCE.ScriptFolder, change
 * Environment.CurrentDirectory and registry values, and undo these in finally blocks. The database
 * instance, current folder and ConfigurationHelper's kept connection string are shared by the
 * whole process, so steps re-point the instance after calls that may move it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using LANRITOR.Common;
using LANRITOR.Common.OM;
using LANRITOR.Setup;
using LANRITOR.Business.Administration.Common.Install;
using Microsoft.Win32;
using Midalin.MW.Install.Business;
using Midalin.MW.Install.Business.PreUpgrade;
using Midalin.MW.OM.DataAccess;
using Midalin.MW.OMInstall.Business.UpgradeDatabase;
using MWInstallManager.RebootHandling;
using ServiceCenter;
using Xunit;

namespace MWInstallManager.Tests
{
    public class InstallTests
    {
        [Fact]
        public void DmDatabaseUpgradeRunsTheNewerScriptsInOrderRecordsEachVersionAndStopsAtAFailingScript()
        {
            string dir = Path.Combine(Path.GetTempPath(), "MWInstallManager.Tests." + Guid.NewGuid());
            string sdf = Path.Combine(dir, "MWData.sdf");
            Directory.CreateDirectory(dir);
            // Scripts are read from this folder; finally deletes its parent folder.
            Directory.CreateDirectory(UpgradeSQLCE.ScriptFolder);
            try
            {
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sdf, DatabaseType.SQLCE);
                Execute("CREATE TABLE SDFVersionInfo (Version NVARCHAR(50))");
                Execute("CREATE TABLE MWConfig (Name NVARCHAR(100) PRIMARY KEY, Value NVARCHAR(4000))");
                UpgradeSQLCE.UpdateVersionInfo("11.0.0.10");

                Script("10.0.0.1", "CREATE TABLE TooOld (Id INT)");
                // GO splits the script, so the column exists before the INSERT uses it.
                Script("11.2.0.5", "ALTER TABLE MWConfig ADD Note NVARCHAR(100)\nGO\nINSERT INTO MWConfig (Name, Note) VALUES ('Step', '11.2.0.5')");
                Script("11.2.0.20", "UPDATE MWConfig SET Value = '11.2.0.20' WHERE Note = '11.2.0.5'");
                Assert.True(UpgradeSQLCE.ExeDMUpgrade(sdf, "MWData"));
                Assert.Equal("11.2.0.20", OMCommonDataProvider.GetValueFromMWConfig("Step"));
                // The recorded version is that of the last script run.
                Assert.Equal("11.2.0.20", Scalar("SELECT Version FROM SDFVersionInfo"));
                // sqlite_master lists the database's tables; a count of zero shows the old script
                // never ran.
                Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM sqlite_master WHERE name = 'TooOld'"));

                // a script that fails stops the upgrade at the last version that went through
                Script("11.3.0.1", "UPDATE NoSuchTable SET Value = 1");
                Script("11.3.0.2", "DELETE FROM MWConfig");
                Assert.False(UpgradeSQLCE.ExeDMUpgrade(sdf, "MWData"));
                Assert.Equal("11.2.0.20", Scalar("SELECT Version FROM SDFVersionInfo"));
                Assert.Equal("11.2.0.20", OMCommonDataProvider.GetValueFromMWConfig("Step"));
            }
            finally
            {
                // Removes the parent of ScriptFolder, scripts included.
                Directory.Delete(Path.GetDirectoryName(UpgradeSQLCE.ScriptFolder), true);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void OMUpgradeRebootMarkIsSetBeforeTheRebootAndRemovedAfterIt()
        {
            // The RunOnce value BeforeReboot must write: the quoted installer path in the current
            // folder plus its argument.
            string runOnceCommand = "\"" + Path.Combine(Utils.GetCurrentDir(), "MWInstallManager.exe") + "\" RemoveMWInstallLauncherRebootPending";
            using (new RegistryValues(SettingsHelpersTests.InstallKey, OMUpgradeRebootHandling.RegKeyRebootPending))
            {
                try
                {
                    // BeforeReboot sets two marks, "true" under the install key and the RunOnce
                    // command under RunOnceKey, both named RegKeyRebootPending.
                    OMUpgradeRebootHandling.BeforeReboot();
                    Assert.Equal("true", Utils.ReadRegistryValue(SettingsHelpersTests.InstallKey, OMUpgradeRebootHandling.RegKeyRebootPending));
                    Assert.Equal(runOnceCommand, Utils.ReadRegistryValue(OMUpgradeRebootHandling.RunOnceKey, OMUpgradeRebootHandling.RegKeyRebootPending));

                    // AfterReboot returns 0 and removes both marks; removed values read as empty
                    // strings.
                    Assert.Equal(0, OMUpgradeRebootHandling.AfterReboot());
                    Assert.Equal("", Utils.ReadRegistryValue(SettingsHelpersTests.InstallKey, OMUpgradeRebootHandling.RegKeyRebootPending));
                    Assert.Equal("", Utils.ReadRegistryValue(OMUpgradeRebootHandling.RunOnceKey, OMUpgradeRebootHandling.RegKeyRebootPending));
                    // A second call with nothing pending still returns 0.
                    Assert.Equal(0, OMUpgradeRebootHandling.AfterReboot());
                }
                finally
                {
                    // The RegistryValues block covers only the install key's value, so the RunOnce
                    // value is removed here.
                    using (RegistryKey runOnce = Registry.LocalMachine.OpenSubKey(OMUpgradeRebootHandling.RunOnceKey, true))
                    {
                        runOnce.DeleteValue(OMUpgradeRebootHandling.RegKeyRebootPending, false);
                    }
                }
            }
        }

        private const string NdpKey = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP";

        [Fact]
        public void SilentDmNewInstallUnpacksTheScPackageThenFailsAtTheMsiOrFailsTheDownloadForAnUnknownVarDomainOrAnEmptyPackage()
        {
            string dir = Path.Combine(Path.GetTempPath(), "MWInstallManager.Tests." + Guid.NewGuid());
            string packages = Path.Combine(dir, "packages"), currentDir = Environment.CurrentDirectory;
            Directory.CreateDirectory(packages);
            // The package is served as OML.7z from the packages folder.
            File.Copy(Path.Combine(Utils.GetCurrentDir(), "Data", "dm-package.7z"), Path.Combine(packages, "OML.7z"));
            int port = TestSupport.FreePort();
            // Only var.example is a known var domain; unknown.example is rejected below.
            StandInServiceCenter sc = new StandInServiceCenter(port, packages, new[] { "var.example" });
            sc.Start();
            MWInstallResourceManager strings = new MWInstallResourceManager();
            // this machine as Windows with .NET 4.6 and 3.5 SP1 records them, so that the install goes on to the package
            bool ndpExisted = Registry.LocalMachine.OpenSubKey(NdpKey) != null;
            using (RegistryKey net4 = Registry.LocalMachine.CreateSubKey(NdpKey + "\\v4\\Full"))
            using (RegistryKey net35 = Registry.LocalMachine.CreateSubKey(NdpKey + "\\v3.5"))
            {
                try
                {
                    net4.SetValue("Release", 393295);
                    net35.SetValue("Install", 1);
                    net35.SetValue("SP", 1);
                    // Set inside try so finally always restores the original current folder.
                    Environment.CurrentDirectory = dir;

                    // downloaded into the current folder, unpacked (the MSI and its description found), then msiexec.exe is not here
                    Install install = SilentNewInstall(dir, port, "var.example");
                    Assert.False(install.InstallNow());
                    // Byte-for-byte equal, so the download brought the served package unchanged.
                    Assert.Equal(File.ReadAllBytes(Path.Combine(packages, "OML.7z")), File.ReadAllBytes(Path.Combine(dir, "OML.7z")));
                    Assert.True(install.MsiSetupExist);
                    Assert.Equal("MW2011 DM Package 7", install.MsiPackageDescription);
                    Assert.Equal(InstallPackageErrorCode.FailedToInstallMsi, install.ErrorCode);
                    Assert.Equal("MSI installation failed.", install.LastInstallationError);
                    // FriendlyError is the product name, a space, the resource text and a newline.
                    Assert.Equal(install.MWProductName + " " + strings.GetString("IDS_InstallationFailed") + Environment.NewLine, install.FriendlyError);

                    // Same package, but a var domain the service does not know.
                    install = SilentNewInstall(dir, port, "unknown.example");
                    Assert.False(install.InstallNow());
                    Assert.Equal(InstallPackageErrorCode.FailedToDownloadSecondaryPackage, install.ErrorCode);
                    Assert.Equal("Failed to download secondary package.", install.LastInstallationError);
                    // The friendly text joins the resource string, a fixed message and the
                    // service's own error, each line ending in a newline.
                    Assert.Equal(strings.GetString("IDS_FailedToDownloadSecondary") + " Error occurred while downloading secondary package."
                        + Environment.NewLine + "Error: Unknown VAR domain name 'unknown.example'." + Environment.NewLine, install.FriendlyError);

                    // an empty package, with no error text, is no download either
                    File.WriteAllBytes(Path.Combine(packages, "OML.7z"), new byte[0]);
                    install = SilentNewInstall(dir, port, "var.example");
                    Assert.False(install.InstallNow());
                    // Only the error code is checked for the empty package.
                    Assert.Equal(InstallPackageErrorCode.FailedToDownloadSecondaryPackage, install.ErrorCode);
                }
                finally
                {
                    // The current folder is restored before the service stops.
                    Environment.CurrentDirectory = currentDir;
                    sc.Stop();
                    if (!ndpExisted)
                    {
                        Registry.LocalMachine.DeleteSubKeyTree(NdpKey, false);
                    }
                    // Also removes the unzip folder the install unpacked into.
                    DeleteFolders(dir, Unzip.GetUnzipFolder());
                }
            }
        }

        [Fact]
        public void DmUpgradeStopsAtTheOsCheckHereAndReportsItToTheScItsStepsWorkOnACopyOfMWDataSdfCopiedBackWithTheVersion()
        {
            string dir = Path.Combine(Path.GetTempPath(), "MWInstallManager.Tests." + Guid.NewGuid());
            // MWData.sdf under dir\bin, where the config file and install path lead.
            string sdf = Path.Combine(dir, "bin", "MWData.sdf");
            Directory.CreateDirectory(Path.GetDirectoryName(sdf));
            Directory.CreateDirectory(UpgradeSQLCE.ScriptFolder);
            // Two RegistryValues blocks: one for the install key's values, one for
            // MWProductVersionBeforeUpgrade on the parent key.
            using (new RegistryValues(SettingsHelpersTests.InstallKey, "Path", "Version", "IsOML"))
            using (new RegistryValues("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager", "MWProductVersionBeforeUpgrade"))
            {
                try
                {
                    Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "Path", dir);
                    Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "Version", "11.2.0.30");
                    Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "IsOML", "true");
                    SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sdf, DatabaseType.OML);
                    Execute("CREATE TABLE SDFVersionInfo (Version NVARCHAR(50))");
                    UpgradeSQLCE.UpdateVersionInfo("11.0.0.10");
                    Execute("CREATE TABLE MWConfig (Name NVARCHAR(100) PRIMARY KEY, Value NVARCHAR(4000))");
                    OMCommonDataProvider.SetValueInMWConfig("PackageType", "OMLSilent");
                    Script("11.2.0.20", "CREATE TABLE NewIn11_2 (Id INT)");

                    // the Upgrade job as the program runs it, for a DM (so says the primary package's template) that the SC knows:
                    // it stops at the OS check, Environment.OSVersion being no Windows NT here, and reports that to the SC
                    Guid site = Guid.NewGuid();
                    int port = TestSupport.FreePort();
                    Directory.CreateDirectory(Path.Combine(dir, "sc"));
                    File.Copy(Path.Combine(Utils.GetCurrentDir(), "Data", "dm-package.7z"), Path.Combine(dir, "sc", "OML.7z"));
                    StandInServiceCenter sc = new StandInServiceCenter(port, Path.Combine(dir, "sc"), new[] { "var.example" });
                    // Registers the site GUID as a DeviceManager so the service knows this agent.
                    sc.Agents[site] = new DeviceManager { AgentGuid = site };
                    // The config gives the DM's database as a bare Data Source file and the
                    // service URL on the chosen port.
                    File.WriteAllText(Path.Combine(dir, "bin", "MWExpertSystem.exe.config"), "<configuration><MW><Primary>"
                        + "<add key=\"DataConnectionString\" value=\"Data Source=" + sdf + "\" />"
                        + "<add key=\"ServiceCenterURL\" value=\"http://localhost:" + port + "/scwebservices.asmx\" /></Primary></MW></configuration>");
                    // the DM's setup assembly, whose version the report gives: the installer's own stands for it
                    File.Copy(Path.Combine(Utils.GetCurrentDir(), "MWInstallManager.exe"), Path.Combine(dir, "bin", "LANRITOR.Setup.dll"));
                    File.WriteAllText(Path.Combine(dir, "MWTempalteInfo.xml"), "<MWTemplateInfo><Entry Key=\"PackageType\" Value=\"OMLSilent\" /></MWTemplateInfo>");
                    // InstallationID is the site GUID that the report carries as OMGuid.
                    OMCommonDataProvider.SetValueInMWConfig("InstallationID", site.ToString());
                    OMCommonDataProvider.SetValueInMWConfig("CustomerGuid", Guid.NewGuid().ToString());
                    OMCommonDataProvider.SetValueInMWConfig("VarDomainName", "var.example");
                    string currentDir = Environment.CurrentDirectory;
                    // Only the Install constructor runs with dir as the current folder; it is
                    // restored before InstallNow.
                    Environment.CurrentDirectory = dir;
                    sc.Start();
                    Install upgrade;
                    try
                    {
                        upgrade = new Install(new MWSettingDBProvider(), true);
                        Environment.CurrentDirectory = currentDir;
                        Assert.False(upgrade.InstallNow());
                    }
                    finally
                    {
                        // Restored again here in case the constructor throws.
                        Environment.CurrentDirectory = currentDir;
                        sc.Stop();
                    }
                    // IsOML comes from the "true" written to the install key.
                    Assert.True(upgrade.IsOML);
                    Assert.Equal(InstallPackageErrorCode.DeviceManagerOsIsNotSupported, upgrade.ErrorCode);
                    Assert.Equal(string.Format(new MWInstallResourceManager().GetString("IDS_NotSupportedOsForDM"), upgrade.MWProductName), upgrade.FriendlyError);
                    // Single requires exactly one report reaching the service.
                    DataRow report = sc.InstallReports.Single().Tables[0].Rows[0];
                    // The template GUID is a fixed value the test expects, checked with the site
                    // GUID, the error text and the numeric error code.
                    Assert.Equal(new object[] { site.ToString(), "5d9c3a0e-2b1f-4c8e-9a57-0f3e6d1b2c4a", upgrade.LastInstallationError, ((int)upgrade.ErrorCode).ToString() },
                        new[] { report["OMGuid"], report["TemplateGuid"], report["LastError"], report["ErrorCode"] });
                    Assert.Equal("Managed Workplace Device Manager require Vista SP2, Windows 7 SP1, and above.", upgrade.LastInstallationError);

                    // Install.HandleDMMsiSilentUpgrade's steps; its MSI is not there to run on this machine
                    PrepareUpgradeDM prepare = new PrepareUpgradeDM(ProductInitial.OM, "11.0.0.10", dir);
                    prepare.Prepare();
                    Assert.True(prepare.Succeeded);
                    // The upgrade runs on the copy; re-pointing at the original below shows
                    // NewIn11_2 is not yet there.
                    Assert.True(UpgradeSQLCE.ExeDMUpgrade(prepare.SdfFileUsedByUpgrade, "MWData"));
                    SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sdf, DatabaseType.OML);
                    Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM sqlite_master WHERE name = 'NewIn11_2'"));

                    // PostDMUpgrade copies the upgraded file back: the table appears and the
                    // version becomes the registry's 11.2.0.30.
                    new Install(new MWSettingDBProvider(), false).PostDMUpgrade(prepare, "11.0.0.10");
                    // Re-pointed because the upgrade steps may have moved the static instance
                    // elsewhere.
                    SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sdf, DatabaseType.OML);
                    Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM sqlite_master WHERE name = 'NewIn11_2'"));
                    Assert.Equal("11.2.0.30", Scalar("SELECT Version FROM SDFVersionInfo"));

                    // from 6.2.0.596, a failing mending script stops the upgrade at the database, before its MSI
                    Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "Version", "6.2.0.596");
                    // Writes the mending script under the file name constant for 6.2.0.596.
                    File.WriteAllText(Path.Combine(UpgradeSQLCE.ScriptFolder, UpgradeSQLCE.ScriptFileFor6_2_0_596), "UPDATE NoSuchTable SET Value = 1");
                    // Calls the private method on the earlier Install object through reflection;
                    // it returns false and sets the error code.
                    Assert.False((bool)typeof(Install).GetMethod("HandleDMMsiSilentUpgrade", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(upgrade, null));
                    Assert.Equal(InstallPackageErrorCode.UpgradeFailedOnDbUpgrade, upgrade.ErrorCode);
                }
                finally
                {
                    // Removes the backup folders for both start versions, the unzip and Packages
                    // folders and the relative bin\MWUltraVnc folder.
                    DeleteFolders(Path.GetDirectoryName(UpgradeSQLCE.ScriptFolder), dir, SetupHelper.GetBackupDir(ProductInitial.OM.ToString(), "11.0.0.10"),
                        SetupHelper.GetBackupDir(ProductInitial.OM.ToString(), "6.2.0.596"),
                        Unzip.GetUnzipFolder(), Path.Combine(Utils.GetCurrentDir(), "Packages"), "bin\\MWUltraVnc");
                    File.Delete(Path.Combine(Utils.GetCurrentDir(), "OML.7z"));
                    // GetOMConnectionString keeps its first answer for the run (as ComponentUltraVnc its folder: relative when
                    // an earlier test had no install path)
                    typeof(ConfigurationHelper).GetField("omConnectionString", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                    // Removes the OMDesktop Run value the upgrade may add, in the path
                    // RegistryRedirectionFor64bitMode gives.
                    using (RegistryKey run = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run"), true))
                    {
                        if (run != null)
                        {
                            run.DeleteValue("OMDesktop", false);
                        }
                    }
                }
            }
        }

        // the hotfix program's output is read while it runs: one that writes more than a pipe holds still ends
        [Fact]
        public void HotfixThatWritesMuchOutputEnds()
        {
            string dir = Path.Combine(Path.GetTempPath(), "MWInstallManager.Tests." + Guid.NewGuid());
            string hotfix = Path.Combine(dir, "LPIOML_Hotfix.exe");
            Directory.CreateDirectory(dir);
            // seq 100000 writes 588,895 bytes to stdout and again to stderr, far beyond a pipe
            // buffer, so the run ends only if both are read while it runs.
            TestSupport.WriteScript(hotfix, "seq 100000\nseq 100000 >&2\n");
            using (new RegistryValues(SettingsHelpersTests.InstallKey, "SilentHotfix"))
            {
                try
                {
                    // Any Install object will do here; its hotfix path is set directly.
                    Install install = SilentNewInstall(dir, TestSupport.FreePort(), "var.example");
                    install.HotfixExeFullPath = hotfix;
                    MethodInfo installHotfix = typeof(Install).GetMethod("InstallHotfix", BindingFlags.NonPublic | BindingFlags.Instance);
                    // One null argument; Task.Run lets a hang fail after the 60 s wait instead of
                    // blocking the test run.
                    Task<object> run = Task.Run(() => installHotfix.Invoke(install, new object[1]));
                    Assert.True(run.Wait(60000), "the hotfix run did not end");
                    Assert.True((bool)run.Result);
                }
                finally
                {
                    DeleteFolders(dir);
                }
            }
        }

        /// <summary>
        /// Rewrites MWSetting.xml on each call with the given port and var domain and a new
        /// customer GUID, so each Install reads the latest values.
        /// </summary>
        private static Install SilentNewInstall(string dir, int port, string varDomain)
        {
            string xml = Path.Combine(dir, "MWSetting.xml");
            File.WriteAllText(xml, "<MWSetting>" +
                "<Entry Key=\"PackageType\" Value=\"OMLSilent\" />" +
                "<Entry Key=\"SCMessagingURL\" Value=\"http://localhost:" + port + "/scwebservices.asmx\" />" +
                "<Entry Key=\"VarDomainName\" Value=\"" + varDomain + "\" />" +
                "<Entry Key=\"CustomerGuid\" Value=\"" + Guid.NewGuid() + "\" /></MWSetting>");
            return new Install(new MWSettingXMLProvider(xml), false) { IsSilentNewInstall = true };
        }

        /// <summary>
        /// Skips folders that do not exist; relative paths are taken from the current folder.
        /// </summary>
        private static void DeleteFolders(params string[] folders)
        {
            foreach (string folder in folders)
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        private static void Execute(string sql)
        {
            SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery(sql), -1);
        }

        /// <summary>
        /// COUNT(*) comes back as a long (hence the 0L and 1L checks) and Version as a string.
        /// </summary>
        private static object Scalar(string sql)
        {
            return SqlHelperGeneric.ExecuteScalar(new ParameterizedQuery(sql));
        }

        /// <summary>
        /// The file name is the version plus .sql, which the upgrade uses to choose and order the
        /// scripts.
        /// </summary>
        private static void Script(string version, string sql)
        {
            File.WriteAllText(Path.Combine(UpgradeSQLCE.ScriptFolder, version + ".sql"), sql);
        }
    }
}
