/*
 * Tests the components an Onsite Manager install or upgrade adds: GPMC, .NET 3.5, WSMan, SQL
 * Express, the Onsite Manager package, and how UpgradeComponent reports a failed GPMC. The Windows
 * edition the components read is set through registry values, and these are disposed after each
 * test. The Windows programs the components run cannot start here, so the tests check the program
 * and arguments left in the Process's StartInfo and the "could not be started" error. The package
 * test starts a StandInServiceCenter on a free port and points the component's preferences at its
 * scwebservices.asmx. Each test has its own temporary folder, which is removed together with the
 * Packages folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LANRITOR.Common;
using LANRITOR.Common.OMInstall;
using Microsoft.Win32;
using Midalin.MW.Install.Business.Component;
using Midalin.MW.Install.Business.PreUpgrade;
using Midalin.MW.OMInstall.Business35.Component;
using MWInstallManager.OMInstall;
using ServiceCenter;
using Xunit;

namespace MWInstallManager.Tests
{
    public class ComponentUpgradeTests : IDisposable
    {
        /// <summary>
        /// The product name and version are read under this key, and the workstation or server
        /// product type under ProductOptionsKey.
        /// </summary>
        private const string WindowsKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private const string ProductOptionsKey = @"SYSTEM\CurrentControlSet\Control\ProductOptions";

        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ComponentUpgradeTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Holds every RegistryValues handle the test created, in the order they were set; Dispose
        /// disposes each one after the test.
        /// </summary>
        private readonly List<RegistryValues> _registry = new List<RegistryValues>();

        public ComponentUpgradeTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            _registry.ForEach(values => values.Dispose());
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
            string packages = Path.Combine(Utils.GetCurrentDir(), "Packages");
            if (Directory.Exists(packages)) Directory.Delete(packages, true);
        }

        // the Windows the components read from the registry: its product type, name and version
        private void Windows(string productType, string productName, string version)
        {
            _registry.Add(RegistryValues.Set(ProductOptionsKey, "ProductType", productType));
            _registry.Add(RegistryValues.Set(WindowsKey, "ProductName", productName, "CurrentVersion", version,
                "CurrentMajorVersionNumber", null, "CurrentMinorVersionNumber", null, "CSDVersion", null));
        }

        /// <summary>
        /// Each read makes a new provider over the same p.xml, so a setting saved through one
        /// provider reaches another only through the file.
        /// </summary>
        private InstallPreferenceXmlProvider Preferences
        {
            get { return new InstallPreferenceXmlProvider(Path.Combine(_dir, "p.xml")); }
        }

        /// <summary>
        /// The three rows cover a Windows 7 workstation (6.1), a 2012 R2 server (6.3) and a 2008
        /// server (6.0). Each row gives the program and arguments expected for GPMC and then for
        /// .NET 3.5; dism adds /All only on the 6.3 server.
        /// </summary>
        [Theory]
        [InlineData("WinNT", "Windows 7 Professional", "6.1", "wusa.exe", "Windows6.1-KB958830-x64-RefreshPkg.msu\" /quiet /norestart",
            "dism.exe", "/Online /Enable-Feature /FeatureName:NetFx3 /Quiet /NoRestart")]
        [InlineData("ServerNT", "Windows Server 2012 R2 Standard", "6.3", "dism.exe",
            "/Online /Enable-Feature /FeatureName:GroupPolicy-ServerManagement-Tools-UI /All /Quiet /NoRestart",
            "dism.exe", "/Online /Enable-Feature /FeatureName:NetFx3 /All /Quiet /NoRestart")]
        [InlineData("ServerNT", "Windows Server (R) 2008 Standard", "6.0", "ServerManagerCmd.exe", "-install GPMC",
            "dotnetfx35.exe", "/q /norestart")]
        public void GpmcAndDotNet35InstallThroughTheWindowsProgramOfTheOsWhichDoesNotStartHere(string productType, string productName,
            string version, string gpmcProgram, string gpmcArguments, string dotNetProgram, string dotNetArguments)
        {
            Windows(productType, productName, version);
            InstallSupportXmlProvider support = MWComponent.CreateSupportProvider();

            ComponentGpmc gpmc = new ComponentGpmc(Preferences, support);
            Process gpmcProcess = new Process();
            gpmc.Install(gpmcProcess);
            // Only the file name is compared, because the folder in front of it depends on the
            // machine.
            Assert.Equal(gpmcProgram, Path.GetFileName(gpmcProcess.StartInfo.FileName));
            // EndsWith is used because the arguments begin with a path: on Windows 7 the .msu path
            // is quoted, and the expected tail starts inside those quotes.
            Assert.EndsWith(gpmcArguments, gpmcProcess.StartInfo.Arguments);
            Assert.Contains("could not be started", gpmc.GetLastError());
            Assert.False(gpmc.RequireReboot());
            Assert.False(gpmc.IsInstallOK());
            // a workstation downloads the administration tools package (the shipped file names no URL), a server has the feature
            Assert.Equal(productType != "WinNT", gpmc.Download());

            ComponentDotNet35 dotNet = new ComponentDotNet35(Preferences, support);
            Process dotNetProcess = new Process();
            dotNet.Install(dotNetProcess);
            Assert.Equal(dotNetProgram, Path.GetFileName(dotNetProcess.StartInfo.FileName));
            Assert.Equal(dotNetArguments, dotNetProcess.StartInfo.Arguments);
            Assert.Contains("could not be started", dotNet.GetLastError());
            Assert.False(dotNet.IsInstallOK());
            // .NET 3.5 reports a successful download exactly when dism enables it, which holds for
            // the two rows with dism.exe; the 2008 row, which runs dotnetfx35.exe, returns false.
            Assert.Equal(dotNetProgram == "dism.exe", dotNet.Download());
        }

        [Fact]
        public void WSManIsEnabledByDismAndConfiguredByWinRMBothOfWhichFailHereAndTheComputerIsNoDomainMember()
        {
            ComponentWSMan wsMan = new ComponentWSMan(Preferences, MWComponent.CreateSupportProvider());
            // Download succeeds with no file at all, since the feature is enabled by dism and
            // needs no package.
            Assert.True(wsMan.Download());
            Process process = new Process();
            wsMan.Install(process);
            Assert.Equal("dism.exe", Path.GetFileName(process.StartInfo.FileName));
            Assert.Contains("/FeatureName:WinRM-IIS-Ext", process.StartInfo.Arguments);
            // Configure runs winrm.cmd, and that failure is what GetLastError reports afterwards.
            Assert.False(wsMan.Configure());
            Assert.Contains("winrm.cmd could not be started", wsMan.GetLastError());
            Assert.False(wsMan.IsInstallOK());

            // WMI is not here: no domain, so neither the wizard nor the upgrade installs the console
            Assert.False(ComponentGpmc.IsPartOfDomain());
            Assert.False(DetectGpmcInstallationStatus.IsGpmcOK());
        }

        [Fact]
        public void UpgradeReportsAFailedGpmcAsAnErrorOrAsAManualStepAndADMUpgradeLeavesItAlone()
        {
            Windows("ServerNT", "Windows Server 2012 R2 Standard", "6.3");

            // The same 2012 R2 server is used for all three cases, so the GPMC step runs dism,
            // which fails here. The second constructor argument is false in the first two cases
            // and true in the third.
            UpgradeComponent integral = new UpgradeComponent("11.0.0.0", false);
            integral.InstallGpmc(true);
            Assert.True(integral.GpmcInstallFailed);
            Assert.False(integral.RequireRebootByGpmc);
            // Passing true to InstallGpmc makes the failure an error: the friendly text starts
            // with the fixed sentence and carries the component's own "dism.exe could not be
            // started" message.
            Assert.StartsWith("Failed to install Group Policy Management Console. ", integral.FriendlyError);
            Assert.Contains("dism.exe could not be started", integral.FriendlyError);

            UpgradeComponent optional = new UpgradeComponent("11.0.0.0", false);
            optional.InstallGpmc(false);
            Assert.True(optional.GpmcInstallFailed);
            // Passing false still marks GPMC as failed, but the text asks for a manual install.
            Assert.Contains("please install it manually", optional.FriendlyError);

            UpgradeComponent dm = new UpgradeComponent("11.0.0.0", true);
            dm.InstallGpmc(true);
            // With true as the constructor's second argument, InstallGpmc does nothing: no failure
            // is recorded and no text is set.
            Assert.False(dm.GpmcInstallFailed);
            Assert.Null(dm.FriendlyError);
        }

        [Fact]
        public void SqlExpressInstallsTheOMInstanceFromThePackageOfTheOsArchitectureIntoAValidFolderOnly()
        {
            string support = Path.Combine(_dir, "InstallSupport.xml");
            File.WriteAllText(support, "<InstallSupport><Group Name=\"SQLComponent\"><Product Name=\"SQLExpressServer\">"
                + "<Setting Name=\"x64DownloadUrlKey\" Value=\"http://localhost/x64\" /><Setting Name=\"x86DownloadUrlKey\" Value=\"http://localhost/x86\" />"
                + "</Product></Group></InstallSupport>");
            InstallPreferenceXmlProvider preferences = Preferences;
            // The path is saved with a trailing backslash; the /INSTANCEDIR argument checked below
            // has the same folder without it. For example, a saved "<dir>\" gives
            // /INSTANCEDIR="<dir>".
            preferences.SaveSettingValue(EComponentProductName.MicrosoftSqlExpress, EComponentSettingName.InstallPath, _dir + "\\");
            ComponentSqlExpress sql = new ComponentSqlExpress(preferences, new InstallSupportXmlProvider(support));

            string arch = Environment.Is64BitOperatingSystem ? "x64" : "x86";
            // The URL is chosen by the OS architecture, so the expected value follows
            // Environment.Is64BitOperatingSystem.
            Assert.Equal("http://localhost/" + arch, sql.DownloadUrlKey);
            Process process = new Process();
            // Process.Start throws Win32Exception because the setup file does not exist, but
            // StartInfo is already filled in and can be checked afterwards.
            Assert.Throws<Win32Exception>(() => sql.Install(process)); // the SQL Express setup is not here
            string package = Environment.Is64BitOperatingSystem ? "SQLEXPR_x64_ENU.exe" : "SQLEXPR32_x86_ENU.exe";
            // The package is looked up under Packages\<arch> in the current directory, with a file
            // name that also differs per architecture.
            Assert.Equal(Path.Combine(Utils.GetCurrentDir(), "Packages", arch, package), process.StartInfo.FileName);
            string arguments = process.StartInfo.Arguments;
            Assert.StartsWith("/Q /ACTION=Install /FEATURES=SQLEngine /IAcceptSQLServerLicenseTerms=true /SECURITYMODE=SQL", arguments);
            Assert.Contains("/INSTANCENAME=LPIMWOMEXPRESS /SQLSVCACCOUNT=\"NT AUTHORITY\\NETWORK SERVICE\" /SAPWD=", arguments);
            Assert.EndsWith("/SQLSYSADMINACCOUNTS=\"BUILTIN\\Administrators\" /INSTANCEDIR=\"" + _dir + "\"", arguments);

            // a folder that is no full path is refused before anything starts
            preferences.SaveSettingValue(EComponentProductName.MicrosoftSqlExpress, EComponentSettingName.InstallPath, "SQL\\Data");
            ComponentSqlExpress invalid = new ComponentSqlExpress(preferences, new InstallSupportXmlProvider(support));
            Process notStarted = new Process();
            invalid.Install(notStarted);
            Assert.Equal("The destination folder of Microsoft SQL Server 2014 Express is invalid: SQL\\Data", invalid.GetLastError());
            // FileName keeps the empty default of ProcessStartInfo, which shows that nothing was
            // set up or started.
            Assert.Equal("", notStarted.StartInfo.FileName);
        }

        [Fact]
        public void OnsiteManagerPackageComesFromTheServiceCenterIntoThePackageFolderOrTheScErrorIsItsLastError()
        {
            string packages = Path.Combine(_dir, "sc"), unzip = Path.Combine(Utils.GetCurrentDir(), "Packages", "unzip");
            Directory.CreateDirectory(packages);
            // The test package is copied in as OM.7z so the file name matches the Onsite Manager
            // package type requested from the Service Center.
            File.Copy(Path.Combine(Utils.GetCurrentDir(), "Data", "package.7z"), Path.Combine(packages, "OM.7z"));
            Directory.CreateDirectory(unzip);
            // A file from an earlier run is placed in the unzip folder, so the assertion below can
            // show that the folder is emptied before unpacking.
            File.WriteAllText(Path.Combine(unzip, "stale.txt"), "from an earlier run");
            int port = TestSupport.FreePort();
            StandInServiceCenter sc = new StandInServiceCenter(port, packages, new[] { "var.example" });
            sc.Start();
            string currentDir = Environment.CurrentDirectory;
            // The downloaded OM.7z is saved in the current directory, so the directory is switched
            // to _dir and switched back in finally, where the Service Center is also stopped.
            Environment.CurrentDirectory = _dir;
            try
            {
                ComponentOnsiteManager om = DownloadedFromSC(port, "var.example");
                Assert.True(om.Download(), om.GetLastError());
                Assert.True(File.Exists(Path.Combine(_dir, "OM.7z")));
                // unpacked beside the component's MSI (Packages\\unzip), the folder cleaned first
                Assert.Equal(new[] { Path.Combine("Hotfix", "readme.txt"), "OMSetup.txt" },
                    Directory.GetFiles(unzip, "*", SearchOption.AllDirectories).Select(f => f.Substring(unzip.Length + 1)).OrderBy(f => f));

                // "other.example" is not among the Service Center's VAR domains, so the download
                // fails with the error text the Service Center sent back.
                ComponentOnsiteManager unknown = DownloadedFromSC(port, "other.example");
                Assert.False(unknown.Download());
                Assert.Equal("Unknown VAR domain name 'other.example'.", unknown.GetLastError());
            }
            finally
            {
                Environment.CurrentDirectory = currentDir;
                sc.Stop();
            }
        }

        private ComponentOnsiteManager DownloadedFromSC(int port, string varDomain)
        {
            // The preferences file is named after the domain, so the two components in the test
            // read separate files. Each file sets the package to come from the Service Center, its
            // messaging URL on the given port, and the VAR domain name.
            string xml = Path.Combine(_dir, varDomain + ".xml");
            File.WriteAllText(xml, "<InstallPreference><IsDownloadedFromSC>true</IsDownloadedFromSC><SCMessagingUrl>http://localhost:" + port
                + "/scwebservices.asmx</SCMessagingUrl><VarDomainName>" + varDomain + "</VarDomainName></InstallPreference>");
            return new ComponentOnsiteManager(new InstallPreferenceXmlProvider(xml), MWComponent.CreateSupportProvider());
        }
    }
}
