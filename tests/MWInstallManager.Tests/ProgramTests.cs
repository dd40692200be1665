/*
 * Runs MWInstallManager.exe as a separate mono process for each command, then checks its exit
 * code, its log under the temporary TMPDIR, the registry values it writes and what the local
 * Service Center recorded. Because xUnit builds a new instance for each test, every test gets its
 * own folder, database, ports and Service Center from the constructor, and Dispose undoes all of
 * it. The constructor saves the registry values before writing any of them, so Dispose can restore
 * them. Run waits up to two minutes for the process, and Log reads the log file that this TMPDIR
 * leads to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using LANRITOR.Business.Administration.Common.Install;
using LANRITOR.Common;
using LANRITOR.Common.OM;
using LANRITOR.Setup;
using Microsoft.Win32;
using Midalin.MW.Install.Business;
using Midalin.MW.OM.DataAccess;
using ServiceCenter;
using Xunit;

namespace MWInstallManager.Tests
{
    // each job as the program is run: `mono MWInstallManager.exe <command>` in a temporary working folder and TMPDIR,
    // with a Device Manager "installed" in that folder (registry Path, MWExpertSystem.exe.config, MWData.sdf) whose
    // Service Center URL names the Service Center stand-in (stubs/ServiceCenter) on a free loopback port; the stand-in
    // serves Data/dm-package.7z as the Device Manager package
    public class ProgramTests : IDisposable
    {
        private const string RunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
        private const string RunOnceKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce";
        private const string NdpKey = "SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full";
        private const string VcFailure = "Failed to install Microsoft Visual C++ redistributable package.";
        /// <summary>
        /// These value names are saved in both install keys, with and without 64-bit redirection,
        /// so whatever a run writes under them is restored by Dispose.
        /// </summary>
        private static readonly string[] ExitInfo = { "DmExitCode", "DmErrorCode", "DmExitError", "DmSilentMode", "DmSilentNewInstallOMGuid", "DmSilentNewInstallDeviceGuid", "OMNewInstallUI_RebootPending", "MWInstallLauncherRebootPending", "Path", "Version", "IsOML", "MachineGuid" };
        /// <summary>
        /// The program under test is the assembly holding CommonConst, and its folder also supplies
        /// Data/dm-package.7z and receives the Unzip folder that Dispose removes.
        /// </summary>
        private static readonly string Exe = typeof(CommonConst).Assembly.Location;

        private readonly string dir = Path.Combine(Path.GetTempPath(), "MWInstallManager.ProgramTests." + Guid.NewGuid());
        private readonly List<RegistryValues> registry = new List<RegistryValues>();
        // the OM jobs save what they learn (IsHosted) in the preferences beside the program
        private readonly PreferenceFile preferences = new PreferenceFile();
        private readonly StandInServiceCenter sc;
        /// <summary>
        /// The remoting port is written into the configuration, and the OM uninstall test starts
        /// expert-system remoting on it.
        /// </summary>
        private readonly int remotingPort = TestSupport.FreePort();
        /// <summary>
        /// The InstallationID stored in MWConfig is what the uninstall notifications and the OM
        /// registrations are expected to carry.
        /// </summary>
        private readonly Guid installationId = Guid.NewGuid();

        public ProgramTests()
        {
            // The RegistryValues are created before anything below writes to the registry, so they
            // hold the machine's original values.
            registry.Add(new RegistryValues(SettingsHelpersTests.InstallKey, ExitInfo));
            registry.Add(new RegistryValues(MWProductKey.RegRootKeyInstall, ExitInfo));
            registry.Add(new RegistryValues(NdpKey, "Release"));
            registry.Add(new RegistryValues(RunOnceKey, "MWInstallLauncherRebootPending"));
            registry.Add(new RegistryValues(Utils.RegistryRedirectionFor64bitMode(RunKey), "ShowDmManualInstallResultAfterReboot"));

            int port = TestSupport.FreePort();
            string scMessagingUrl = "http://127.0.0.1:" + port + "/SCMessaging/scwebservices.asmx";
            Directory.CreateDirectory(Path.Combine(dir, "packages"));
            // The package is served under the name OML.7z, and a silent DM install downloads it
            // into the working folder, where one test finds it.
            File.Copy(Path.Combine(Path.GetDirectoryName(Exe), "Data", "dm-package.7z"), Path.Combine(dir, "packages", "OML.7z"));
            sc = new StandInServiceCenter(port, Path.Combine(dir, "packages"), new[] { "var.example" });
            sc.Start();

            string bin = Path.Combine(dir, "bin");
            string sdf = Path.Combine(bin, "MWData.sdf");
            Directory.CreateDirectory(bin);
            Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "Path", dir);
            Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "Version", "9.1.0.5");
            File.WriteAllText(Path.Combine(bin, "MWExpertSystem.exe.config"), "<configuration><MW><Primary>" +
                "<add key=\"DataConnectionString\" value=\"Data Source=" + sdf + "\" /><add key=\"ServiceCenterURL\" value=\"" + scMessagingUrl + "\" />" +
                "</Primary><General><add key=\"RemotingPort\" value=\"" + remotingPort + "\" /></General></MW></configuration>");
            SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sdf, DatabaseType.SQLCE);
            SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery("CREATE TABLE MWConfig (Name NVARCHAR(100) PRIMARY KEY, Value NVARCHAR(4000))"), -1);
            OMCommonDataProvider.SetValueInMWConfig("InstallationID", installationId.ToString());
            OMCommonDataProvider.SetValueInMWConfig("TemplateGuid_Setup", Guid.NewGuid().ToString());

            // the silent DM install's settings; .NET 4.6 counts as installed so that no download is tried
            File.WriteAllText(Path.Combine(dir, "MWSetting.xml"), "<MWSetting>" +
                "<Entry Key=\"PackageType\" Value=\"OMLSilent\" /><Entry Key=\"SCMessagingURL\" Value=\"" + scMessagingUrl + "\" />" +
                "<Entry Key=\"VarDomainName\" Value=\"var.example\" /><Entry Key=\"CustomerGuid\" Value=\"" + Guid.NewGuid() + "\" /></MWSetting>");
            // This Release value is put back at Dispose from the value saved earlier in the
            // constructor.
            Utils.WriteRegistryValue(NdpKey, "Release", "394802");
        }

        public void Dispose()
        {
            // The Service Center is stopped first, then the registry and preferences are restored,
            // and the working folder is deleted; an Unzip folder a run left beside the program is
            // removed if present.
            sc.Stop();
            registry.ForEach(r => r.Dispose());
            preferences.Dispose();
            Directory.Delete(dir, true);
            string unzip = Path.Combine(Path.GetDirectoryName(Exe), "Unzip");
            if (Directory.Exists(unzip))
            {
                Directory.Delete(unzip, true);
            }
        }

        // the silent DM install gets its package from the Service Center, then stops at the Visual C++ 2005 SP1
        // redistributable (vcredist_x64.exe, a Windows installer) that the package does not hold
        [Theory]
        [InlineData()]
        [InlineData("NewInstall")]
        public void DmNewInstallIsSilentWhenDmSilentModeIsTrue(params string[] args)
        {
            // With DmSilentMode "true", both no command and "NewInstall" take the silent DM path,
            // and the run sets the mode back to "false".
            Utils.WriteRegistryValue(MWProductKey.RegRootKeyInstall, "DmSilentMode", "true");

            // Exit code 1 comes from the failed Visual C++ install, which is also written into the
            // exit info in both keys.
            Assert.Equal(1, Run(args));

            Assert.Contains("Start silent Managed Workplace Device Manager new install.", Log());
            Assert.Contains("[FATAL] Failed to install Microsoft Visual C++ 2005 SP1 redistributable package.", Log());
            Assert.True(File.Exists(Path.Combine(dir, "OML.7z")));
            AssertExitInfo(VcFailure, InstallPackageErrorCode.NewInstallFailDueToFailedToInstallVC);
            Assert.Equal("false", SetupHelper.ReadRegistryValue(MWProductKey.RegRootKeyInstall, "DmSilentMode"));
        }

        [Fact]
        public void DmSilentNewInstallWithGuidsReportsItsStepsToTheServiceCenter()
        {
            Guid omGuid = Guid.NewGuid();
            // Both GUIDs are given as arguments, so each step is reported under omGuid: launched,
            // download done, then the VC failure, in that order.
            Assert.Equal(1, Run("DMSilentNewInstall", omGuid.ToString(), Guid.NewGuid().ToString()));

            AssertReported(omGuid, InstallPackageErrorCode.MWInstallManagerWasLaunched, InstallPackageErrorCode.SecondaryPackageDownloadSucceeded, InstallPackageErrorCode.NewInstallFailDueToFailedToInstallVC);
            AssertExitInfo(VcFailure, InstallPackageErrorCode.NewInstallFailDueToFailedToInstallVC);
        }

        [Fact]
        public void DmSilentNewInstallWithoutGuidsReportsNothing()
        {
            Assert.Equal(1, Run("DMSilentNewInstall"));

            Assert.Contains("[WARN] both OMGuid and DeviceGuid parameters are not provided.", Log());
            // Without GUIDs the same install runs, but the Service Center receives no reports at
            // all.
            Assert.Empty(sc.InstallReports);
            AssertExitInfo(VcFailure, InstallPackageErrorCode.NewInstallFailDueToFailedToInstallVC);
        }

        [Fact]
        public void MWInstallLauncherDmNewInstallTakesTheGuidsFromTheRegistry()
        {
            Guid omGuid = Guid.NewGuid();
            // This command takes the OM and device GUIDs from the install key in place of
            // arguments.
            Utils.WriteRegistryValue(MWProductKey.RegRootKeyInstall, "DmSilentNewInstallOMGuid", omGuid.ToString());
            Utils.WriteRegistryValue(MWProductKey.RegRootKeyInstall, "DmSilentNewInstallDeviceGuid", Guid.NewGuid().ToString());

            Assert.Equal(1, Run("MWInstallLauncherDMNewInstall"));

            AssertReported(omGuid, InstallPackageErrorCode.MWInstallManagerWasLaunched, InstallPackageErrorCode.SecondaryPackageDownloadSucceeded, InstallPackageErrorCode.NewInstallFailDueToFailedToInstallVC);
        }

        // run from the primary package (MWTempalteInfo.xml) over the installed DM: it stops at the OS check (no Windows
        // NT here) before any download, then finds no MWExpertSystem service to start
        [Fact]
        public void UpgradeOfTheDeviceManagerStopsAtTheOsCheck()
        {
            // IsOML "true" marks the installed product as the Device Manager, which the upgrade
            // then targets.
            Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "IsOML", "true");
            File.WriteAllText(Path.Combine(dir, CommonConst.XmlFileNameMWTempalteInfo), "<MWTemplateInfo><Entry Key=\"PackageType\" Value=\"OMLSilent\" /></MWTemplateInfo>");

            Assert.Equal(1, Run("Upgrade"));

            Assert.Contains("[INFO] Upgrade InstallNow() started -Managed Workplace Device Manager", Log());
            Assert.DoesNotContain("Downloading", Log());
            Assert.Contains("[FATAL] Failed to upgrade Managed Workplace Device Manager", Log());
            Assert.Contains("[FATAL] One-click upgrade: Windows Service MWExpertSystem does not exist.", Log());
        }

        [Fact]
        public void RemoveMWInstallLauncherRebootPendingClearsTheMarkOfTheUpgrade()
        {
            // the mark OMUpgradeRebootHandling.BeforeReboot leaves; no MWInstallLauncher service is found here
            Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "MWInstallLauncherRebootPending", "true");
            // The RunOnce entry must be removed along with the flag, or the command would run
            // again at the next logon.
            Utils.WriteRegistryValue(RunOnceKey, "MWInstallLauncherRebootPending", "MWInstallManager.exe RemoveMWInstallLauncherRebootPending");

            Assert.Equal(0, Run("RemoveMWInstallLauncherRebootPending"));

            Assert.Contains("Removed the pending MWInstallLauncher removal.", Log());
            // A missing value reads back as "", so these checks show that both values were
            // deleted.
            Assert.Equal("", Utils.ReadRegistryValue(SettingsHelpersTests.InstallKey, "MWInstallLauncherRebootPending"));
            Assert.Equal("", Utils.ReadRegistryValue(RunOnceKey, "MWInstallLauncherRebootPending"));
        }

        [Fact]
        public void DmUninstallNotificationReachesTheServiceCenter()
        {
            // The notification sends the InstallationID from MWConfig, and that ID must be the
            // only DM uninstall the Service Center records.
            Assert.Equal(0, Run("DMUninstallNotification"));

            Assert.Equal(new[] { installationId }, sc.DeviceManagerUninstalls);
            Assert.Contains("Notified Service Center about the Device Manager uninstall - " + installationId, Log());
        }

        [Fact]
        public void OmUninstallNotificationReachesTheServiceCenterAndTheExpertSystem()
        {
            // Mono registers one TcpChannel per process: the stand-in's is taken away again
            sc.StartExpertSystemRemote(remotingPort);
            try
            {
                Assert.Equal(0, Run("OMUninstallNotification"));
            }
            finally
            {
                ChannelServices.UnregisterChannel(ChannelServices.GetChannel("tcp"));
            }

            Assert.Equal(new[] { installationId }, sc.OnsiteManagerUninstalls);
            // Exactly one uninstall call reaches the expert-system remoting endpoint on the
            // configured port.
            Assert.Equal(1, sc.ExpertSystemUninstallCalls);
        }

        // the new install stops at its start-up checks (SQL Server 2014 Express and the OM need a Windows version; about
        // 15 s); the registrations re-register the installed OM (known to the
        // Service Center) with the version of the registry
        [Theory]
        [InlineData("OMSilentNewInstall", "[FATAL] OM silent new install - system requirements not met", null)]
        [InlineData("OMSilentRegistration", "[INFO] OM silent registration succeeded.", "9.1.0.5")]
        [InlineData("OMNewInstallAfterReboot", "[INFO] OM new install after reboot succeeded.", "9.1.0.5")]
        public void OmJobsWithoutTheWizardLogTheirResult(string command, string result, string registeredVersion)
        {
            // The agent is known to the Service Center beforehand with no version, so Version
            // stays null unless a run re-registers it.
            sc.Agents[installationId] = new OnsiteManager { AgentGuid = installationId };

            Assert.Equal(0, Run(command));

            Assert.Contains(result, Log());
            // The registrations send the registry Version written in the constructor, while the
            // failed new install leaves it null.
            Assert.Equal(registeredVersion, ((OnsiteManager)sc.Agents[installationId]).Version);
        }

        [Fact]
        public void DmResultAfterRebootWaitsWhileTheDotNetRebootIsPending()
        {
            string runKey = Utils.RegistryRedirectionFor64bitMode(RunKey);
            // A pending reboot mark makes the job keep its Run entry for the next start and not
            // show the progress bar.
            Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "OMNewInstallUI_RebootPending", "1");
            Utils.WriteRegistryValue(runKey, "ShowDmManualInstallResultAfterReboot", "MWInstallManager.exe ShowDmManualInstallResultAfterReboot");

            Assert.Equal(0, Run("ShowDmManualInstallResultAfterReboot"));

            Assert.NotEqual("", Utils.ReadRegistryValue(runKey, "ShowDmManualInstallResultAfterReboot"));
            Assert.DoesNotContain("ShowProgressBarAfterReboot", Log());
        }

        [Fact]
        public void UnknownCommandIsRecordedAsAnInvalidCommandLineParameter()
        {
            Assert.Equal(1, Run("NoSuchCommand"));

            Assert.Contains("[FATAL] Invalid command line parameter.", Log());
            // An unknown command exits with 1 and writes the invalid-parameter text and code into
            // the exit info.
            AssertExitInfo("Invalid command line parameter.", Install.ERR_NUM.ERR_INVALID_COMMAND_LINE_PARAMETER);
        }

        private void AssertReported(Guid omGuid, params InstallPackageErrorCode[] codes)
        {
            // The first row of each report's first table is filtered by OMGuid, and the ErrorCode
            // sequence must match in order and in count.
            Assert.Equal(codes.Select(c => (int)c), sc.InstallReports.Select(r => r.Tables[0].Rows[0])
                .Where(r => r["OMGuid"].ToString() == omGuid.ToString()).Select(r => Convert.ToInt32(r["ErrorCode"])));
        }

        // the exit info is written to the install key both with and without the 64-bit redirection
        private static void AssertExitInfo(string exitError, Enum errorCode)
        {
            foreach (string key in new[] { MWProductKey.RegRootKeyInstall, SettingsHelpersTests.InstallKey })
            {
                // DmExitCode is "1" for every failure asserted through this helper.
                Assert.Equal("1", Utils.ReadRegistryValue(key, "DmExitCode"));
                Assert.Equal(exitError, Utils.ReadRegistryValue(key, "DmExitError"));
                Assert.Equal(Convert.ToInt32(errorCode).ToString(), Utils.ReadRegistryValue(key, "DmErrorCode"));
            }
        }

        private int Run(params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args))
            {
                WorkingDirectory = dir,
                UseShellExecute = false
            };
            // TMPDIR sends the program's temporary files, its log included, under the test folder
            // where Log reads them.
            start.EnvironmentVariables["TMPDIR"] = Path.Combine(dir, "tmp");
            using (Process process = Process.Start(start))
            {
                // After 120000 ms (two minutes) the process is killed and the test fails with a
                // timeout, so a hung run cannot block the test run.
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException("MWInstallManager.exe " + string.Join(" ", args) + " did not end");
                }
                return process.ExitCode;
            }
        }

        private string Log()
        {
            return File.ReadAllText(Path.Combine(dir, "tmp", "LANRITOR", "LanritorSetup.log"));
        }
    }
}
