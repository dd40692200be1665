/*
 * Tests the install components that fetch, run and size prerequisites, and MBSA detection. The
 * .NET 4.6 download is served by a local HttpListener at a URL written into a temporary
 * InstallSupport.xml. Installers run as scripts written to the component's package path. Required
 * time and disk space are checked against both a written and the shipped support file. The MBSA
 * test creates and removes a real uninstall entry in the registry. Each test works in its own
 * temporary folder, and the Packages folder the components write under Utils.GetCurrentDir() is
 * removed after each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LANRITOR.Common;
using LANRITOR.Common.OMInstall;
using Microsoft.Win32;
using Midalin.MW.Install.Business;
using Midalin.MW.Install.Business.Component;
using MWInstallManager.OMInstall;
using Xunit;

namespace MWInstallManager.Tests
{
    public class ComponentTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance gets a fresh folder
        /// and no test sees files left by another.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ComponentTests_" + Guid.NewGuid().ToString("N"));

        public ComponentTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
            // Downloads and installer scripts land in Packages under the current directory rather
            // than in _dir, so it is removed here too; otherwise a later test could find an
            // earlier package already in place.
            string packages = Path.Combine(Utils.GetCurrentDir(), "Packages");
            if (Directory.Exists(packages)) Directory.Delete(packages, true);
        }

        /// <summary>
        /// Each call overwrites the same InstallSupport.xml in _dir and wraps the given Group
        /// elements in the root element; an empty string gives a file with no products at all.
        /// </summary>
        private InstallSupportXmlProvider Support(string products)
        {
            string path = Path.Combine(_dir, "InstallSupport.xml");
            File.WriteAllText(path, "<InstallSupport>" + products + "</InstallSupport>");
            return new InstallSupportXmlProvider(path);
        }

        [Fact]
        public void DotNetDownloadFetchesThePackageFromTheSupportXmlUrlAndFailsWithoutAUrl()
        {
            int port = TestSupport.FreePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string requested = null;
            // The server answers exactly one request, records its path and sends a fixed body, so
            // a second request from the component would never be answered.
            Task server = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                requested = context.Request.Url.AbsolutePath;
                byte[] body = Encoding.ASCII.GetBytes("MZ dotnet installer");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            try
            {
                string url = "http://127.0.0.1:" + port + "/ndp46.exe";
                // Both the x64 and the x86 URL point to the same address, so the test passes
                // whichever architecture the component picks.
                ComponentDotNet46 dotNet = new ComponentDotNet46(new InstallPreferenceXmlProvider(Path.Combine(_dir, "p.xml")), Support(
                    "<Group Name=\"DOT_NET\"><Product Name=\"DOT_NET_46\"><Setting Name=\"URL_X64\" Value=\"" + url
                    + "\" /><Setting Name=\"URL_X86\" Value=\"" + url + "\" /></Product></Group>"));

                // Download runs on its own task so a hanging request fails the test after 30
                // seconds instead of blocking it.
                Task<bool> download = Task.Run(() => dotNet.Download());
                Assert.True(download.Wait(30000));
                Assert.True(download.Result);
                Assert.Equal("/ndp46.exe", requested);
                // The package is saved under a fixed file name in Packages, not under the URL's
                // name: here the request was for ndp46.exe, but the file is
                // NDP46-KB3045560-Web.exe.
                Assert.Equal(Path.Combine(Utils.GetCurrentDir(), "Packages", "NDP46-KB3045560-Web.exe"), dotNet.PackageFilePath);
                Assert.Equal("MZ dotnet installer", File.ReadAllText(dotNet.PackageFilePath));
            }
            finally
            {
                // Closing in finally frees the port even when an assertion above throws.
                listener.Close();
            }

            // the shipped InstallSupport.xml names no .NET download: the download fails and the job reports it
            ComponentDotNet46 shipped = new ComponentDotNet46();
            Assert.False(shipped.Download());
        }

        [Fact]
        public void DotNetInstallerThatExitsWithZeroLeavesNoError()
        {
            // No products are needed, since running the installer reads no setting.
            ComponentDotNet46 dotNet = new ComponentDotNet46(new InstallPreferenceXmlProvider(Path.Combine(_dir, "p.xml")), Support(""));
            // The script is put at the path the component runs, so Install starts it instead of a
            // real .NET installer.
            TestSupport.WriteScript(dotNet.PackageFilePath, "exit 0\n");

            Process installer = new Process();
            dotNet.Install(installer);
            // ExitCode can be read only after the process has exited, so this also shows that
            // Install started the process and waited for it.
            Assert.Equal(0, installer.ExitCode);
            Assert.Null(dotNet.GetLastError());
            Assert.False(dotNet.RequireReboot());
        }

        [Fact]
        public void RequiredTimeAndDiskSpaceComeFromTheSupportXmlAndMissingValuesCountAsNone()
        {
            InstallPreferenceXmlProvider preferences = new InstallPreferenceXmlProvider(Path.Combine(_dir, "p.xml"));
            InstallSupportXmlProvider support = Support(
                "<Group Name=\"Platform\"><Product Name=\"WindowsInstaller\"><Setting Name=\"RequiredTime\" Value=\"600\" />"
                + "<Setting Name=\"RequiredDiskSpace\" Value=\"2.5\" /></Product></Group>"
                + "<Group Name=\"DOT_NET\"><Product Name=\"DOT_NET_46\"><Setting Name=\"AVERAGE_INSTALL_TIME\" Value=\"1200\" />"
                + "<Setting Name=\"DISK_SPACE\" Value=\"\" /></Product></Group>");

            ComponentWindowsInstaller installer = new ComponentWindowsInstaller(preferences, support);
            // The Platform group's RequiredTime and RequiredDiskSpace are read as written: 600
            // becomes the number 600, and disk space stays the string "2.5".
            Assert.Equal(600, installer.GetRequiredTimeInSeconds());
            Assert.Equal("2.5", installer.GetRequiredDiskSpace());
            ComponentDotNet46 dotNet = new ComponentDotNet46(preferences, support);
            Assert.Equal(1200, dotNet.GetRequiredTimeInSeconds());
            // DOT_NET_46 uses other setting names (AVERAGE_INSTALL_TIME, DISK_SPACE), and its
            // empty DISK_SPACE gives null rather than an empty string.
            Assert.Null(dotNet.GetRequiredDiskSpace());
            ComponentSqlStudio studio = new ComponentSqlStudio(preferences, support);
            // The file has no product for SQL Studio, so both values fall back to 0 and null.
            Assert.Equal(0, studio.GetRequiredTimeInSeconds());
            Assert.Null(studio.GetRequiredDiskSpace());

            // the install adds up every component's time: the shipped file must give each one
            InstallSupportXmlProvider shipped = MWComponent.CreateSupportProvider();
            foreach (MWComponent component in new MWComponent[]
            {
                new ComponentDotNet46(preferences, shipped), new ComponentWindowsInstaller(preferences, shipped),
                new ComponentSqlStudio(preferences, shipped), new ComponentSupportTools(preferences, shipped),
                new ComponentPowerShell(preferences, shipped), new ComponentMBSA(preferences, shipped)
            })
            {
                Assert.Equal(0, component.GetRequiredTimeInSeconds());
            }
            // The shipped file is also read for the MBSA download address in the
            // WindowsFeatureComponent group.
            Assert.Equal("http://www.microsoft.com/en-us/download/details.aspx?id=7558", shipped.GetSettingValue(
                EInstallSupportGroupName.WindowsFeatureComponent, EInstallSupportProductName.MBSA, EInstallSupportSettingName.DownloadUrl));
        }

        [Fact]
        public void MbsaIsFoundThroughItsUninstallEntryAndItsPathIsSavedForTheExpertSystem()
        {
            const string entry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{MBSA-TEST}";
            const string installKey = @"SOFTWARE\Level Platforms\Managed Workplace\Onsite Manager\Install";
            // Both checks run before the entry exists, so the test needs a machine with no MBSA
            // uninstall entry.
            Assert.False(ComponentMBSA.IsMBSAOK());
            Assert.Equal("", ComponentMBSA.GetMBSAInstallationPath());
            try
            {
                // Only DisplayName and InstallLocation are written; the test shows that these two
                // values are enough for detection and for Configure.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(entry))
                {
                    key.SetValue("DisplayName", "Microsoft Baseline Security Analyzer 2.3");
                    key.SetValue("InstallLocation", @"C:\Program Files\Microsoft Baseline Security Analyzer 2\");
                }
                string found;
                Assert.True(ComponentMBSA.IsMBSAOK(out found));
                // The out value is the key path of the matching entry, compared without regard to
                // case.
                Assert.Equal(entry, found, ignoreCase: true);
                // Configure works with null providers and copies InstallLocation into
                // MBSAInstallationPath under the Onsite Manager Install key, which is read back
                // below.
                Assert.True(new ComponentMBSA(null, null).Configure());
                Assert.Equal(@"C:\Program Files\Microsoft Baseline Security Analyzer 2\", SetupHelper.ReadRegistryValue(installKey, "MBSAInstallationPath"));
            }
            finally
            {
                // The false argument keeps the cleanup from throwing when the entry was never
                // created.
                Registry.LocalMachine.DeleteSubKeyTree(entry, false);
                // The Install key is opened through Utils.RegistryRedirectionFor64bitMode and may
                // be absent; only the value is removed, and the key itself stays.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode(installKey), true))
                {
                    if (key != null) key.DeleteValue("MBSAInstallationPath", false);
                }
            }
        }
    }
}
