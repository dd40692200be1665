/*
 * Tests the installer's helpers: connection strings, URL checks, registry access, the expert
 * system config file and package unpacking. Each test creates its own temporary folders, registry
 * keys or loopback listener and removes them in finally blocks or using statements. Registry
 * values under the shared install key are written inside RegistryValues scopes, so their disposal
 * is paired with each write.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using LANRITOR.Common;
using LANRITOR.Common.Configuration;
using LANRITOR.Common.Configuration.OM;
using LANRITOR.Setup;
using Microsoft.Win32;
using MWInstallManager.OMInstall;
using Xunit;

namespace MWInstallManager.Tests
{
    public class SettingsHelpersTests
    {
        /// <summary>
        /// The install key after 64-bit redirection; ServiceCenterTests uses it as well.
        /// </summary>
        internal static readonly string InstallKey = Utils.RegistryRedirectionFor64bitMode(MWProductKey.RegRootKeyInstall);

        [Fact]
        public void DefaultOMConnectionStringIsTheLocalOMExpressAndSqlLocalityFollowsTheServerName()
        {
            string defaultConnection = OMHelper.BuildOMDefaultConnectionString();
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(defaultConnection);
            Assert.Equal(@".\LPIMWOMEXPRESS", builder.DataSource);
            Assert.Equal("MWData", builder.InitialCatalog);
            Assert.True(builder.IntegratedSecurity);

            Assert.True(Utils.IsSQLServerLocal(defaultConnection, "OMBOX", "10.0.0.5"));
            Assert.True(Utils.IsSQLServerLocal(@"Data Source=tcp:ombox\SQL,1433;Initial Catalog=MWData", "OMBOX", "10.0.0.5"));
            Assert.True(Utils.IsSQLServerLocal("Data Source=10.0.0.5;Initial Catalog=MWData", "OMBOX", "10.0.0.5"));
            // A different host name is remote even with the same instance suffix.
            Assert.False(Utils.IsSQLServerLocal(@"Data Source=SQLHOST\SQL;Initial Catalog=MWData", "OMBOX", "10.0.0.5"));
        }

        [Fact]
        public void UrlIsValidWhenAnsweredOrWhenTheClientWebServiceAsksForCredentials()
        {
            int port = TestSupport.FreePort();
            string baseUrl = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            // Answers 200 only for /ok and 401 for every other path, so the test can tell the two
            // kinds of valid URL apart.
            Thread server = new Thread(() =>
            {
                try
                {
                    // Serves requests until listener.Stop makes GetContext throw, which ends the
                    // loop through the catch below.
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        context.Response.StatusCode = context.Request.Url.AbsolutePath == "/ok" ? 200 : 401;
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // the listener was stopped
                }
            });
            // A background thread cannot keep the test process alive if the loop never exits.
            server.IsBackground = true;
            server.Start();
            try
            {
                string message;
                Assert.True(OMHelper.IsURLValid(baseUrl + "ok", out message));
                Assert.Equal("", message);
                // A 401 is accepted for the client web service path, since that service asks for
                // credentials.
                Assert.True(OMHelper.IsURLValid(baseUrl + "ClientWebService/OMInstallerService.svc", out message));
                // The same 401 on any other path is invalid and yields a message.
                Assert.False(OMHelper.IsURLValid(baseUrl + "ScWebServices.asmx", out message));
                Assert.NotEqual("", message);
                // A value with no scheme is rejected with a message and never reaches the
                // listener.
                Assert.False(OMHelper.IsURLValid("sc.example.com", out message));
                Assert.NotEqual("", message);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void RegistryValuesReadBackMissingOnesReadEmptyAndSoftwareKeysAreRedirectedIn64BitMode()
        {
            // A unique key per run, so earlier runs or parallel tests cannot leave values behind.
            string key = @"SOFTWARE\MWInstallManager.Tests." + Guid.NewGuid();
            try
            {
                // A missing key and a missing value both read as "" rather than null.
                Assert.Equal("", Utils.ReadRegistryValue(key, "MachineGuid"));
                Utils.WriteRegistryValue(key, "MachineGuid", "8c1f0e52-5d0b-4f4e-a0f5-3f2f1f0e9a11");
                Assert.Equal("8c1f0e52-5d0b-4f4e-a0f5-3f2f1f0e9a11", Utils.ReadRegistryValue(key, "MachineGuid"));
                Assert.Equal("", Utils.ReadRegistryValue(key, "ObjectName"));
            }
            finally
            {
                // Passing false means no exception if the key was never created.
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }

            // A 64-bit process (pointer size 8) gets Wow6432Node inserted after Software; a 32-bit
            // process gets the path unchanged.
            Assert.Equal(IntPtr.Size == 8 ? @"Software\Wow6432Node\QuaveNo\Managed Workplace" : @"Software\QuaveNo\Managed Workplace",
                Utils.RegistryRedirectionFor64bitMode(@"Software\QuaveNo\Managed Workplace"));
            // Keys outside Software are not redirected.
            Assert.Equal(@"SYSTEM\CurrentControlSet\Services", Utils.RegistryRedirectionFor64bitMode(@"SYSTEM\CurrentControlSet\Services"));

            // the database wizard's button action lands in the install key, with this installer's version on "Next"
            using (new RegistryValues(InstallKey, "DBWizardAction", "DBCurrentVersion"))
            {
                // "Next" writes both the action and this assembly's file version under the install
                // key.
                OMHelper.WriteButtonActionValue("Next");
                Assert.Equal("Next", Utils.ReadRegistryValue(InstallKey, "DBWizardAction"));
                Assert.Equal(VersioningControl.GetCurrentRunningAssemblyFileVersion().ToString(), Utils.ReadRegistryValue(InstallKey, "DBCurrentVersion"));
            }
        }

        [Fact]
        public void ExpertSystemConfigKeysRoundTripAndAMissingConfigThrowsFileNotFound()
        {
            string omDir = NewTempDir();
            try
            {
                using (new RegistryValues(InstallKey, "Path"))
                {
                    Utils.WriteRegistryValue(InstallKey, "Path", omDir);
                    // Configurator locates bin\MWExpertSystem.exe.config under the install Path,
                    // so it throws FileNotFoundException until that file exists.
                    Assert.Throws<FileNotFoundException>(() => new Configurator().GetKey("MW/Primary", "ServiceCenterURL"));

                    Directory.CreateDirectory(Path.Combine(omDir, "bin"));
                    File.WriteAllText(Path.Combine(omDir, "bin", "MWExpertSystem.exe.config"),
                        "<configuration><configSections><sectionGroup name=\"MW\">" +
                        "<section name=\"Primary\" type=\"System.Configuration.NameValueSectionHandler\"/>" +
                        "<section name=\"General\" type=\"System.Configuration.NameValueSectionHandler\"/></sectionGroup></configSections>" +
                        "<MW><Primary><add key=\"DataConnectionString\" value=\"Data Source=.\\LPIMWOMEXPRESS;Initial Catalog=MWData\"/>" +
                        "<add key=\"ServiceCenterURL\" value=\"https://old/ScWebServices.asmx\"/></Primary>" +
                        "<General><add key=\"RemotingPort\" value=\"8100\"/></General></MW></configuration>");

                    Assert.Equal(@"Data Source=.\LPIMWOMEXPRESS;Initial Catalog=MWData", OmConfigurator.GetConnectionString());
                    Configurator configurator = new Configurator();
                    Assert.Equal("8100", configurator.GetKey("MW/General", "RemotingPort"));
                    // A key that is missing from the named section reads as null, even if another
                    // section has it.
                    Assert.Null(configurator.GetKey("MW/General", "ServiceCenterURL"));

                    // SetKey updates an existing key and adds a missing one, as AutoUpdateURL
                    // shows.
                    configurator.SetKey("MW/Primary", "ServiceCenterURL", "https://sc/ScWebServices.asmx");
                    configurator.SetKey("MW/Primary", "AutoUpdateURL", "https://sc/");
                    // A new Configurator reads the file again, proving the changes were saved and
                    // the General section was left alone.
                    Configurator reread = new Configurator();
                    Assert.Equal("https://sc/ScWebServices.asmx", reread.GetKey("MW/Primary", "ServiceCenterURL"));
                    Assert.Equal("https://sc/", reread.GetKey("MW/Primary", "AutoUpdateURL"));
                    Assert.Equal("8100", reread.GetKey("MW/General", "RemotingPort"));
                }
            }
            finally
            {
                Directory.Delete(omDir, true);
            }
        }

        [Fact]
        public void PackagesUnpackFrom7zAndZipIntoTheirFoldersReplacingOlderFiles()
        {
            string dir = NewTempDir();
            try
            {
                // The 7z archive ships in a Data folder beside the test assembly. Extraction keeps
                // its subfolders, such as Hotfix.
                string package7z = Path.Combine(Path.GetDirectoryName(typeof(SettingsHelpersTests).Assembly.Location), "Data", "package.7z");
                string omDir = Path.Combine(dir, "OM");
                Unzip.Unzip_7z(package7z, omDir);
                Assert.Equal("OM package\n", File.ReadAllText(Path.Combine(omDir, "OMSetup.txt")));
                Assert.Equal("hotfix\n", File.ReadAllText(Path.Combine(omDir, "Hotfix", "readme.txt")));

                string zip = Path.Combine(dir, "UltraVnc.zip");
                using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                {
                    AddEntry(archive, "winvnc.exe", "new");
                    AddEntry(archive, "scripts/connect.vbs", "script");
                }
                string vncDir = Path.Combine(dir, "MWUltraVnc");
                Directory.CreateDirectory(vncDir);
                // A pre-existing file that extraction must overwrite.
                File.WriteAllText(Path.Combine(vncDir, "winvnc.exe"), "old");
                Unzip.Unzip_zip(zip, vncDir);
                Assert.Equal("new", File.ReadAllText(Path.Combine(vncDir, "winvnc.exe")));
                // The entry name "scripts/connect.vbs" creates the scripts subfolder.
                Assert.Equal("script", File.ReadAllText(Path.Combine(vncDir, "scripts", "connect.vbs")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Disposing the writer closes the entry stream. In Create mode only one entry may be open
        /// at a time, so this must finish before the next CreateEntry.
        /// </summary>
        private static void AddEntry(ZipArchive archive, string name, string text)
        {
            using (StreamWriter writer = new StreamWriter(archive.CreateEntry(name).Open()))
            {
                writer.Write(text);
            }
        }

        /// <summary>
        /// Returns a new, unique folder under the temp path; callers delete it recursively in their
        /// finally blocks.
        /// </summary>
        private static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "MWInstallManager.Tests." + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
