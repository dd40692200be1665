using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using LANRITOR.Common;
using LANRITOR.Common.OM;
using LANRITOR.Common.OMInstall;
using Microsoft.Win32;
using Midalin.MW.OM.DataAccess;
using MWInstallManager.OMInstall;
using MWInstallManager.OMInstallUI;
using MWInstallManager.OMInstallUI.Assets;
using MWInstallManager.OMInstallUI.InstallationSteps;
using ServiceCenter;
using Xunit;

namespace MWInstallManager.Tests
{
    // The wizard's rules that need no WPF type, through its view model: the communication and registration steps'
    // checks against the Service Center stand-in (stubs/ServiceCenter) on a free loopback port, and which steps each
    // install type shows. An installed OM in a temporary folder (install key Path, MWExpertSystem.exe.config naming
    // the stand-in, MWData.sdf) serves configuration and registration; InstallPreference.xml shipped beside the program,
    // the new install.
    public class WizardTests : IDisposable
    {
        private readonly string omDir = Path.Combine(Path.GetTempPath(), "MWInstallManager.Tests." + Guid.NewGuid());
        private readonly string preference = Path.Combine(Utils.GetCurrentDir(), "InstallPreference.xml");
        private readonly string shipped;
        /// <summary>
        /// This snapshot is taken as a field initializer, before the constructor overwrites Path.
        /// </summary>
        private readonly RegistryValues installKey = new RegistryValues(SettingsHelpersTests.InstallKey, "Path");
        private readonly string proxyKey = Utils.RegistryRedirectionFor64bitMode(@"Software\QuaveNo\Managed Workplace");
        /// <summary>
        /// This is true when proxy settings existed before the test; Dispose then leaves the Proxy
        /// values alone.
        /// </summary>
        private readonly bool proxySet;
        private readonly StandInServiceCenter sc;
        private readonly string scMessagingUrl;

        public WizardTests()
        {
            // The shipped text is read before Package rewrites the file, and Dispose writes it
            // back.
            shipped = File.ReadAllText(preference);
            proxySet = !string.IsNullOrEmpty(Utils.ReadRegistryValue(proxyKey, "ProxyEnabled"));
            int port = TestSupport.FreePort();
            scMessagingUrl = "http://127.0.0.1:" + port + "/SCMessaging/ScWebServices.asmx";
            Directory.CreateDirectory(Path.Combine(omDir, "bin"));
            // an on-premise Service Center (not hosted) has the one VAR domain "Default"
            sc = new StandInServiceCenter(port, omDir, new[] { "Default" });
            sc.Start();

            string sdf = Path.Combine(omDir, "bin", "MWData.sdf");
            Utils.WriteRegistryValue(SettingsHelpersTests.InstallKey, "Path", omDir);
            File.WriteAllText(Path.Combine(omDir, "bin", "MWExpertSystem.exe.config"), "<configuration><MW><Primary>" +
                "<add key=\"DataConnectionString\" value=\"Data Source=" + sdf + "\" />" +
                "<add key=\"ServiceCenterURL\" value=\"" + scMessagingUrl + "\" /></Primary></MW></configuration>");
            // The cached connection string may still name an earlier test's folder. It is cleared
            // after the config is written so the next read picks up this sdf.
            ResetConnectionString();
            SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(sdf, DatabaseType.SQLCE);
            // MWConfig must exist in the SQL CE file before SetValueInMWConfig can write to it.
            SqlHelperGeneric.ExecuteNonQuery(new ParameterizedQuery("CREATE TABLE MWConfig (Name NVARCHAR(100) PRIMARY KEY, Value NVARCHAR(4000))"), -1);
            OMCommonDataProvider.SetValueInMWConfig("VarDomainName", "var.example");
            Package(false);
        }

        // the shipped preferences, with where the package came from and a folder for SQL Express (its default is under
        // %ProgramFiles%)
        private void Package(bool downloadedFromSC)
        {
            // This inserts IsDownloadedFromSC as the first child and relies on the shipped file
            // containing exactly "<InstallPreference>". The bool is written as "True" or "False".
            File.WriteAllText(preference, shipped.Replace("<InstallPreference>", "<InstallPreference><IsDownloadedFromSC>" + downloadedFromSC + "</IsDownloadedFromSC>"));
            new InstallPreferenceXmlProvider(preference).SaveSettingValue(EComponentProductName.SQLExpress, EComponentSettingName.DestinationFolder, omDir);
        }

        public void Dispose()
        {
            sc.Stop();
            // the communication step saves the proxy settings
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(proxyKey, true))
            {
                // Values are deleted only when no proxy setting existed before and the key is
                // there. Otherwise the list is empty and nothing is touched.
                foreach (string name in proxySet || key == null ? new string[0] : key.GetValueNames().Where(n => n.StartsWith("Proxy")))
                {
                    key.DeleteValue(name);
                }
            }
            installKey.Dispose();
            // The cache is cleared again so the next test does not reuse a string that points at
            // the folder deleted below.
            ResetConnectionString();
            File.WriteAllText(preference, shipped);
            Directory.Delete(omDir, true);
        }

        [Fact]
        public void CommunicationSettingsAcceptAnAnsweringServiceCenterOnly()
        {
            CommunicationSettingsSummary summary = new OMInstallUIViewModel(new OmInstallManager(OMInstallManagerType.OMConfiguration))
                .InstallationSummary.CommunicationSettingsSummary;
            Assert.Equal(scMessagingUrl, summary.SCMessagingURL);
            Assert.True(summary.Validate());

            // malformed or empty: refused before any call
            foreach (string url in new[] { "not a url", "" })
            {
                summary.SCMessagingURL = url;
                Assert.False(summary.Validate());
                Assert.Equal("SCMessagingURLInvalid", summary.SCMessagingURLErrorKey);
                Assert.NotEmpty(ResourceWrapper.ErrorsResourceManager.GetString(summary.SCMessagingURLErrorKey));
            }

            // well formed, but no Service Center answers there
            summary.SCMessagingURL = "http://127.0.0.1:" + TestSupport.FreePort() + "/SCMessaging";
            Assert.False(summary.Validate());
            Assert.False(summary.SCMessagingURLValid);
            Assert.StartsWith("Failed", summary.SCMessagingServiceCommunicationFriendlyError);
        }

        [Fact]
        public void RegistrationAcceptsOnlyAVarDomainTheServiceCenterKnows()
        {
            // the Service Center is not hosted: its VAR domain is Default, whatever the database says, and read-only
            RegistrationSummary summary = new OMInstallUIViewModel(new OmInstallManager(OMInstallManagerType.OMRegistration))
                .InstallationSummary.RegistrationSummary;
            Assert.Equal("Default", summary.VarDomain);
            Assert.True(summary.VarDomainReadOnly);
            Assert.True(summary.Validate());

            foreach (string varDomain in new[] { "unknown.example", "" })
            {
                summary.VarDomain = varDomain;
                Assert.False(summary.Validate());
                Assert.Equal("VarDomainInvalid", summary.VarDomainErrorKey);
                Assert.NotEmpty(ResourceWrapper.ErrorsResourceManager.GetString(summary.VarDomainErrorKey));
            }
        }

        [Theory]
        [InlineData(OMInstallManagerType.OMConfiguration, InstallStep.ServiceAccount)]
        [InlineData(OMInstallManagerType.OMRegistration, InstallStep.Registration)]
        public void ConfigurationAndRegistrationShowTheAccountCommunicationAndRegistrationSteps(OMInstallManagerType type, InstallStep first)
        {
            OMInstallUIViewModel wizard = new OMInstallUIViewModel(new OmInstallManager(type));

            // Both types show the same steps; they differ only in where the wizard starts.
            Assert.Equal(new[] { InstallStep.ServiceAccount, InstallStep.CommunicationSettings, InstallStep.Registration,
                InstallStep.Installation, InstallStep.Finished }, Shown(wizard));
            Assert.Equal(first, wizard.CurrentInstallStep);
            Assert.Equal(InstallStepState.Current, wizard.CurrentInstallationStep.State);
        }

        // A package downloaded from a Service Center starts with the install options (default mode); another starts
        // in advanced mode, past them. Advanced mode shows the folder, components, communication and network steps.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void NewInstallShowsFolderComponentsCommunicationAndNetworkInAdvancedModeOnly(bool downloadedFromSC)
        {
            Package(downloadedFromSC);
            OMInstallUIViewModel wizard = new OMInstallUIViewModel(new OmInstallManager(OMInstallManagerType.OMNewInstall));
            InstallOptionsSummary options = wizard.InstallationSummary.InstallOptionsSummary;
            InstallStep[] advanced = { InstallStep.InstallationFolder, InstallStep.OptionalComponents,
                InstallStep.CommunicationSettings, InstallStep.NetworkConfiguration };
            InstallStep[] always = { InstallStep.ServiceAccount, InstallStep.PreInstallation, InstallStep.Installation, InstallStep.Finished };

            Assert.Equal(!downloadedFromSC, options.IsAdvanced);
            // Shown lists steps in the wizard's order, so sorting by enum value matches it only
            // while InstallStep is declared in that same order.
            Assert.Equal((downloadedFromSC ? new[] { InstallStep.InstallOptions } : advanced).Concat(always).OrderBy(s => s).ToArray(), Shown(wizard));

            options.IsAdvanced = !options.IsAdvanced;
            // Switching modes makes a downloaded package show every advanced step, and makes the
            // other package hide them all.
            Assert.Equal(downloadedFromSC ? advanced : new InstallStep[0], Shown(wizard).Intersect(advanced).ToArray());

            // its system checks run on a thread; this machine is no supported Windows: they end the wizard
            Assert.True(SpinWait.SpinUntil(() => wizard.CurrentInstallStep == InstallStep.Finished, TimeSpan.FromMinutes(1)));
            Assert.True(wizard.InstallationSummary.FinishedSummary.FatalErrorOccurred);
        }

        private static InstallStep[] Shown(OMInstallUIViewModel wizard)
        {
            InstallationStep[] steps = { wizard.InstallOptions, wizard.InstallationFolder, wizard.OptionalComponents,
                wizard.ServiceAccount, wizard.CommunicationSettings, wizard.NetworkConfiguration, wizard.PreInstallation,
                wizard.Registration, wizard.Installation, wizard.Finished };
            // A step counts as shown unless its summary sets SkipStep.
            return steps.Where(s => !s.Summary.SkipStep).Select(s => s.Step).ToArray();
        }

        // GetOMConnectionString keeps its first answer for the run
        private static void ResetConnectionString()
        {
            // The private static field is found by name. If it is renamed, GetField returns null
            // and this line throws.
            typeof(ConfigurationHelper).GetField("omConnectionString", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
