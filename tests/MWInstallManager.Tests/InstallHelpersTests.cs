/*
 * Tests the install helpers: the template-info and install-preference XML providers, SetupHelper's
 * registry reads and writes, hidden process runs, folder cleanup, detection of an installed OM
 * through its uninstall entry, and the SQL Express checks. xUnit builds a new instance for each
 * test, so each test gets its own temp folder, made in the constructor and deleted in Dispose.
 * Registry tests write under HKLM and remove what they wrote in finally blocks, clearing both the
 * plain and the Wow6432Node view where SetupHelper's writes may land.
 */
using System;
using System.Diagnostics;
using System.IO;
using LANRITOR.Common.OMInstall;
using Microsoft.Win32;
using Midalin.MW.Install.Business;
using Xunit;

namespace MWInstallManager.Tests
{
    public class InstallHelpersTests : IDisposable
    {
        /// <summary>
        /// Relative HKLM path where SetupHelper keeps ProductCode and IsOML; cleanup rebuilds it
        /// under both registry views.
        /// </summary>
        private const string InstallKey = "SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install";
        /// <summary>
        /// The trailing backslash lets a product code be appended directly as the subkey name.
        /// </summary>
        private const string UninstallKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\";
        private const string SqlKey = "SOFTWARE\\Microsoft\\Microsoft SQL Server\\";
        /// <summary>
        /// A new GUID per instance, so parallel or repeated tests never share the folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "InstallHelpersTests_" + Guid.NewGuid().ToString("N"));

        public InstallHelpersTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void TemplateInfoOfAPackageIsReadByKey()
        {
            // The file name constant is used as spelled, so the provider reads the file it
            // expects.
            string path = Path.Combine(_dir, CommonConst.XmlFileNameMWTempalteInfo);
            File.WriteAllText(path, "<MWTemplateInfo><Entry Key=\"PackageType\" Value=\"OMLSilent\" />"
                + "<Entry Key=\"TemplateGuid_Setup\" Value=\"3f2504e0-4f89-11d3-9a0c-0305e82c3301\" /></MWTemplateInfo>");

            MWTemplateInfoProvider template = new MWTemplateInfoProvider(path);

            Assert.Equal("OMLSilent", template.GetValue("PackageType"));
            Assert.Equal("3f2504e0-4f89-11d3-9a0c-0305e82c3301", template.GetValue("TemplateGuid_Setup"));
            // A key with no entry reads as an empty string.
            Assert.Equal("", template.GetValue("TemplateGuid_Hotfix"));
        }

        [Fact]
        public void PreferencesReadEmptyWhenMissingAndSavedValuesAreSeenByLaterReads()
        {
            string path = Path.Combine(_dir, "InstallPreference.xml");
            File.WriteAllText(path, "<InstallPreference><IsDownloadedFromSC>true</IsDownloadedFromSC>"
                + "<Component Name=\"OnsiteManager\" AutoInstall=\"true\" /></InstallPreference>");
            // The provider is built on the file path, which lets later providers re-read what this
            // one saves.
            InstallPreferenceXmlProvider preferences = new InstallPreferenceXmlProvider(path);

            Assert.True(preferences.IsDownloadedFromSC);
            Assert.True(preferences.IsAutoInstallEnabled(EComponentProductName.OnsiteManager));
            // A component with no Component element reads as not auto-installed.
            Assert.False(preferences.IsAutoInstallEnabled(EComponentProductName.MBSA));
            Assert.Equal("", preferences.SCMessagingUrl);
            // A setting never saved reads as an empty string.
            Assert.Equal("", preferences.GetSettingValue(EComponentProductName.OnsiteManager, EComponentSettingName.CustomerGuid));

            preferences.SaveSettingValue(EComponentProductName.OnsiteManager, EComponentSettingName.DestinationFolder, @"C:\OM");
            preferences.SaveSettingValue(EComponentProductName.SQLExpress, EComponentSettingName.DestinationFolder, @"D:\SQL");
            preferences.EnableAutoInstall(EComponentProductName.MBSA, true);
            preferences.SCMessagingUrl = "https://sc.example.com/ScWebServices.asmx";
            preferences.VarDomainName = "VarOne";
            // The same instance sees its own saves at once.
            Assert.Equal(@"C:\OM", preferences.GetSettingValue(EComponentProductName.OnsiteManager, EComponentSettingName.DestinationFolder));
            Assert.True(preferences.IsAutoInstallEnabled(EComponentProductName.MBSA));

            // A new provider on the same path sees every change above, so each save and property
            // set must already be written to the file.
            InstallPreferenceXmlProvider fresh = new InstallPreferenceXmlProvider(path);
            Assert.Equal(@"C:\OM", fresh.GetSettingValue(EComponentProductName.OnsiteManager, EComponentSettingName.DestinationFolder));
            // the SQL Express component reads the folder the wizard saved for SQL Express
            Assert.Equal(@"D:\SQL", fresh.GetSettingValue(EComponentProductName.MicrosoftSqlExpress, EComponentSettingName.InstallPath));
            Assert.True(fresh.IsAutoInstallEnabled(EComponentProductName.MBSA));
            Assert.Equal("https://sc.example.com/ScWebServices.asmx", fresh.SCMessagingUrl);
            Assert.Equal("VarOne", fresh.VarDomainName);
            // The original IsDownloadedFromSC survives the rewrites of the file.
            Assert.True(fresh.IsDownloadedFromSC);

            fresh.EnableAutoInstall(EComponentProductName.MBSA, false);
            string copy = Path.Combine(_dir, "InstallPreferenceXml_NewInstall.log");
            fresh.CreatePreferenceXmlFile(copy);
            // Disabling on the second provider is written to the original path as well, as a third
            // provider reads it back as false.
            Assert.False(new InstallPreferenceXmlProvider(path).IsAutoInstallEnabled(EComponentProductName.MBSA));
            // CreatePreferenceXmlFile writes a separate file that carries the same values, here
            // VarDomainName.
            Assert.Equal("VarOne", new InstallPreferenceXmlProvider(copy).VarDomainName);
        }

        [Fact]
        public void RegistryValuesAreReadBackAndMissingOnesReadEmpty()
        {
            // A random subkey under a test-only parent, removed whole in finally.
            string key = "SOFTWARE\\QuaveNoTests\\" + Guid.NewGuid().ToString("N");
            try
            {
                // A key that does not exist reads as an empty string.
                Assert.Equal("", SetupHelper.ReadRegistryValue(key, "DmSilentMode"));

                SetupHelper.WriteRegistryValue(key, "DmSilentMode", "true");
                // A DWord may be given as the string "1" or as an int; both read back as decimal
                // text.
                SetupHelper.WriteRegistryValue(key, "DmExitCode", "1", RegistryValueKind.DWord);
                SetupHelper.WriteRegistryValue(key, "DmErrorCode", (int)InstallPackageErrorCode.FailedToInstallMsi, RegistryValueKind.DWord);

                Assert.Equal("true", SetupHelper.ReadRegistryValue(key, "DmSilentMode"));
                Assert.Equal("1", SetupHelper.ReadRegistryValue(key, "DmExitCode"));
                Assert.Equal(((int)InstallPackageErrorCode.FailedToInstallMsi).ToString(), SetupHelper.ReadRegistryValue(key, "DmErrorCode"));
                // A missing value in an existing key also reads as an empty string.
                Assert.Equal("", SetupHelper.ReadRegistryValue(key, "DmExitError"));
            }
            finally
            {
                // false stops DeleteSubKeyTree from throwing when the key is absent; both views
                // are cleared in case the writes were redirected.
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\QuaveNoTests", false);
                Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\Wow6432Node\\QuaveNoTests", false);
            }
        }

        [Fact]
        public void HiddenProcessGivesItsExitCodeAndCleanFolderEmptiesTheFolder()
        {
            // The shell writes its working folder to ran.txt and exits with 3; the returned value
            // is that exit code, and the file landing in _dir shows the working folder was
            // applied.
            int exitCode = SetupHelper.StartHiddenProcess("/bin/sh", "-c \"pwd > ran.txt; exit 3\"", _dir);

            Assert.Equal(3, exitCode);
            Assert.True(File.Exists(Path.Combine(_dir, "ran.txt")));

            Directory.CreateDirectory(Path.Combine(_dir, "unzip", "bin"));
            // CleanFolder removes files and nested folders (unzip\bin here) but keeps the folder
            // itself.
            SetupHelper.CleanFolder(_dir);
            Assert.True(Directory.Exists(_dir));
            Assert.Empty(Directory.GetFileSystemEntries(_dir));
        }

        [Fact]
        public void InstalledOMIsFoundThroughItsProductCodeAndComparedWithThisVersion()
        {
            // Uppercase GUID in braces, the form used as the uninstall subkey name.
            string productCode = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            // The installer's own file version is what IsThisOMInstalled and IsNewerOMInstalled
            // compare against.
            Version thisVersion = new Version(FileVersionInfo.GetVersionInfo(typeof(SetupHelper).Assembly.Location).FileVersion);
            try
            {
                SetupHelper.WriteRegistryValue(InstallKey, "ProductCode", productCode);
                // A ProductCode with no matching uninstall entry does not count as installed.
                Assert.False(SetupHelper.IsOMInstalled());
                Assert.False(SetupHelper.IsThisOMInstalled());

                using (RegistryKey entry = Registry.LocalMachine.CreateSubKey(UninstallKey + productCode))
                {
                    // DisplayVersion equal to this version: installed, this version, not newer.
                    entry.SetValue("DisplayVersion", thisVersion.ToString());
                    Assert.True(SetupHelper.IsOMInstalled());
                    Assert.True(SetupHelper.IsThisOMInstalled());
                    Assert.False(SetupHelper.IsNewerOMInstalled());
                    // With no IsOML value, the OM is not an OML.
                    Assert.False(SetupHelper.IsOMLInstalled());

                    entry.SetValue("DisplayVersion", new Version(thisVersion.Major + 1, 0, 0).ToString());
                    SetupHelper.WriteRegistryValue(InstallKey, "IsOML", "True");
                    Assert.False(SetupHelper.IsThisOMInstalled());
                    Assert.True(SetupHelper.IsNewerOMInstalled());
                    Assert.True(SetupHelper.IsOMLInstalled());
                }
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(UninstallKey + productCode, false);
                foreach (string software in new[] { "SOFTWARE\\", "SOFTWARE\\Wow6432Node\\" })
                {
                    // Substring(9) drops the nine characters of "SOFTWARE\" so the same key can be
                    // opened under both views; only the two values written are removed, not the
                    // key.
                    using (RegistryKey install = Registry.LocalMachine.OpenSubKey(software + InstallKey.Substring(9), true))
                    {
                        // A view where the key was never made returns null and is skipped.
                        if (install == null) continue;
                        install.DeleteValue("ProductCode", false);
                        install.DeleteValue("IsOML", false);
                    }
                }
            }
        }

        [Fact]
        public void SqlExpressInstanceIsJudgedByItsVersionAndServiceFailuresAreReported()
        {
            try
            {
                bool isManageable;
                // With no instance-name entry nothing is installed, and the version check passes
                // when there is nothing to judge.
                Assert.False(RequiredComponentsCommon.IsSQLExpressInstalled(out isManageable));
                Assert.True(RequiredComponentsCommon.IsSQLExpressVersionOK());

                // The instance name maps to the instance id MSSQL.7, whose Setup\Version is read
                // next.
                Registry.LocalMachine.CreateSubKey(SqlKey + "Instance Names\\SQL").SetValue(RequiredComponentsCommon.OMDefaultSQLInstanceName, "MSSQL.7");
                Registry.LocalMachine.CreateSubKey(SqlKey + "MSSQL.7\\Setup").SetValue("Version", "9.00.4035.00");
                // Version 9.00.4035.00 is rejected and 12.0.2000.8 accepted, both read from the
                // same Setup key.
                Assert.False(RequiredComponentsCommon.IsSQLExpressVersionOK());
                Registry.LocalMachine.CreateSubKey(SqlKey + "MSSQL.7\\Setup").SetValue("Version", "12.0.2000.8");
                Assert.True(RequiredComponentsCommon.IsSQLExpressVersionOK());

                // no Windows service manager here: the instance is found but cannot be managed
                Assert.True(RequiredComponentsCommon.IsSQLExpressInstalled(out isManageable));
                Assert.False(isManageable);
                // IsSQLExpressOK is false here although the instance is found.
                Assert.False(RequiredComponentsCommon.IsSQLExpressOK());

                string error;
                // A failed start returns false with the service name in the error text.
                Assert.False(SetupHelper.StartService("MWExpertSystem", out error));
                Assert.Contains("MWExpertSystem", error);
                // The same service is also reported as not existing.
                Assert.False(SetupHelper.DoesWindowServiceExist("MWExpertSystem"));
            }
            finally
            {
                // Only the subkeys this test made are removed, leaving the SQL Server key itself.
                Registry.LocalMachine.DeleteSubKeyTree(SqlKey + "Instance Names", false);
                Registry.LocalMachine.DeleteSubKeyTree(SqlKey + "MSSQL.7", false);
            }
        }
    }
}
