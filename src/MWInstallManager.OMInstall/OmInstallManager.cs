/*
 * Installs the OM and its prerequisite components, runs the manual upgrade, and answers the setup
 * UI's questions about the machine, any existing MWData database and the service-center
 * connection. Install builds a component list from preferences and detection checks, may upgrade
 * an existing MWData database, then downloads, installs and configures each component in enum
 * order before it configures the service account and registers. OMManualUpgrade has its own
 * sequence: download, prepare, database upgrade, installer run, then a silent re-registration.
 * Progress goes out through the CurrentStatus setter, which raises the status event with a
 * remaining-seconds counter. Succeeded and FriendlyError are shared by every step, so each step
 * reads the result of the one before, and later steps overwrite or append to the message. Many
 * properties cache their first answer in instance or static fields, so later reads reuse it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Globalization;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using Midalin.MW.Install.Business.PreUpgrade;
using Midalin.MW.Install.Business;
using Midalin.MW.OM.Business.Common;
using Midalin.MW.OM.DataAccess;
using LANRITOR.Business.Administration.Common;
using LANRITOR.Business.Administration.Common.Install;
using LANRITOR.Common.OMInstall;
using LANRITOR.Common;
using LANRITOR.SetupWCFfProxy;
using System.Management;
using System.Diagnostics;

using System.Data;

using System.Configuration;
using Midalin.MW.Install.Business.Component;
using Midalin.MW.Install.Business.UpgradeDatabase;
using LANRITOR.Setup;
using Midalin.MW.OMInstall.Business35.Component;
using Midalin.MW.OMInstall.Business.PreUpgrade;


namespace MWInstallManager.OMInstall
{
    public class OmInstallManager
    {
        /// <summary>
        /// Component kinds in install order. GenerateMWComponentList walks Enum.GetValues, which
        /// returns members sorted by numeric value, so these numbers decide the order of download
        /// and install. No members use the values 1 and 4.
        /// </summary>
        private enum EComponentType
        {
            DotNet35 = 0,
            DotNet4 = 2,
            Mbsa = 3,
            WindowsInstaller = 5,
            SqlExpress = 6,
            PowerShell = 7,
            SqlTool = 8,
            WSMan = 9,
            Gpmc = 10,
            OM = 11,
            UltraVnc = 12,
        }

        /// <summary>
        /// Article title inserted into the unsupported-SQL-Express message and its log line in
        /// OnStartupValidationFatal.
        /// </summary>
        public static string KBTitleMigrateOM = "How to migrate an Onsite Manager";

        /// <summary>
        /// Product title used in status texts and error messages for download, upgrade,
        /// registration and OS support.
        /// </summary>
        private const string OnsiteManagerProductTitle = "MIDALIN Managed Workplace 11.2.0 - Onsite Manager";

        /// <summary>
        /// Components chosen by GenerateMWComponentList. Each call clears and rebuilds the list, so
        /// Install, the disk-space check and the path check each see the list as it stands at the
        /// time of their own call.
        /// </summary>
        List<MWComponent> components = new List<MWComponent>();
        public InstallPreferenceXmlProvider PreferenceProvider;
        public InstallSupportXmlProvider SupportProvider;

        private MWInstallResourceManager _resourceManager = null;
        /// <summary>
        /// Chosen once in the constructor. It decides which defaults the lazy properties load and
        /// which parts of Install run.
        /// </summary>
        private OMInstallUI.OMInstallManagerType currentType = OMInstallUI.OMInstallManagerType.OMNewInstall;

        /// <summary>
        /// Static caches: once filled, they hold for every manager instance in the process.
        /// </summary>
        private static bool? isOMAppliance = null;
        private static Version existingOmAppVersion = null;

        public delegate void InstallStartedEventHandler(object sender, InstallStartedEventArgs e);
        public delegate void InstallStatusChangedEventHandler(object sender, InstallStatusChangedEventArgs e);
        public delegate void InstallCompletedEventHandler(object sender, InstallCompletedEventArgs e);
        public delegate void RegisterCompletedEventHandler(object sender, RegisterCompletedEventArgs e);

        public event InstallStartedEventHandler InstallStartedEvent;
        /// <summary>
        /// TotalSeconds carries TotalRequiredTimeInSeconds when the install or upgrade starts.
        /// </summary>
        public class InstallStartedEventArgs : EventArgs
        {
            public int TotalSeconds { get; set; }
        }
        public event InstallStatusChangedEventHandler InstallStatusChangedEvent;
        public class InstallStatusChangedEventArgs : EventArgs
        {
            public string CurrentStatus { get; set;}
            /// <summary>
            /// Remaining-time estimate. Install lowers CurrentTotal after each finished component,
            /// and the next status change reports the new value.
            /// </summary>
            public int CurrentTotalSeconds { get; set; }
        }
        public event InstallCompletedEventHandler InstallCompletedEvent;
        public class InstallCompletedEventArgs : EventArgs
        {
            public bool InstallSucceeded { get; set; }
            public bool RebootPending { get; set; }
            public bool WSManRebootPending { get; set; }
            public string FriendlyError { get; set; }
        }
        public class ConfigureCompletedEventArgs : EventArgs
        {
            public bool Succeeded { get; set; }
            public string FriendlyError { get; set; }
        }
        public event RegisterCompletedEventHandler RegisterCompletedEvent;
        public class RegisterCompletedEventArgs : EventArgs
        {
            public bool Succeeded { get; set; }
            public string FriendlyError { get; set; }
        }

        private string currentStatus = "";
        /// <summary>
        /// Backing field for FriendlyError. GetSCInfo passes it as an out argument to
        /// IsCommunicationOK, so probing the service center there replaces whatever message was
        /// stored.
        /// </summary>
        private string friendlyError = "";

        private string title;
        private string titleOM;

        private string destinationFolder_sqlExpress;
        private string destinationFolder_om;
        private string mwServiceUserName = "";
        private string mwServicePwd = "";
        private string customerGuid;

        private string scMessagingUrl;

        /// <summary>
        /// Starts true and is recomputed by the SCMessagingUrl setter. When true, GetSCInfo fetches
        /// again even if scInfo is already cached.
        /// </summary>
        private bool isSCMessagingUrlChanged = true;

        private ProxyConfiguration proxyConfig = new ProxyConfiguration();

        /// <summary>
        /// Service-center info cached by IsCommunicationOK or GetSCInfo and reused by RegisterOM,
        /// so registration does not always query again.
        /// </summary>
        private SCInfo scInfo;

        /// <summary>
        /// Null means hosting is not yet known. The IsHosted getter then tries to learn it from the
        /// service center.
        /// </summary>
        private bool? isHosted;

        private string scVarDomainName;

        private bool autoRebootAfterInstallation = true;

        /// <summary>
        /// Null until the first read, which picks a value from currentType unless a caller has
        /// already set one.
        /// </summary>
        private bool? needToSaveUrlToConfigFile;

        /// <summary>
        /// Zero means not yet summed. The getter then adds up the times of the current component
        /// list.
        /// </summary>
        private int totalRequiredTimeInSeconds;

        /// <summary>
        /// Null until IsCommunicationOK runs. GetSCInfo probes the connection only while this is
        /// null, so a probe result is reused afterwards.
        /// </summary>
        private bool? isCommunicationOK;

        /// <summary>
        /// The install type is fixed for the object's life. The two providers created here back
        /// most setting properties, which read from or write to them directly.
        /// </summary>
        public OmInstallManager(OMInstallUI.OMInstallManagerType type)
        {
            this.currentType = type;
            _resourceManager = new MWInstallResourceManager();
            PreferenceProvider = MWComponent.CreatePreferenceProvider();
            SupportProvider = MWComponent.CreateSupportProvider();
        }

        /// <summary>
        /// Only the new-install and appliance-install types do work here. Every other type falls
        /// straight through to the finally block, which still raises the completed event.
        /// </summary>
        public void Install()
        {
            try
            {
                // Reset first so that a failure left over from an earlier call cannot stop this
                // run.
                Succeeded = true;

                if (currentType == OMInstallUI.OMInstallManagerType.OMNewInstall ||
                    currentType == OMInstallUI.OMInstallManagerType.OMApplianceInstall)
                {
                    // Writes the preferences in force to a log file in the setup log folder, as a
                    // record of the settings this install used.
                    PreferenceProvider.CreatePreferenceXmlFile(Path.Combine(LANRITOR.Setup.SetupLog.GetLanritorSetupLogFileDir(), "InstallPreferenceXml_NewInstall.log"));

                    // The list must exist before TotalRequiredTimeInSeconds is read, because that
                    // property sums the times of the listed components.
                    GenerateMWComponentList();

                    CurrentTotal = TotalRequiredTimeInSeconds;
                    OnInstallStartedEvent();

                    // HandleOmMigration changes Succeeded only when it actually runs the database
                    // upgrade. Otherwise the true set above stands.
                    HandleOmMigration(); // update MWData db, must be done before config/register.

                    if (!Succeeded) return;

                    // Cleared so that any message reported at the end comes from this run's
                    // component steps.
                    FriendlyError = "";

                    // One Process object is handed to every component install except WSMan, and it
                    // is disposed after the loop.
                    Process installProcess = new Process();

                    foreach (MWComponent component in components)
                    {
                        // WSMan is handled by DISM
                        if (component.GetType() == typeof(ComponentWSMan))
                        {
                            CurrentStatus = string.Format("{0} {1}",
                                _resourceManager.GetString("IDS_Installing"),
                                component.GetProductName());

                            // WSMan gets its own short-lived Process, followed by a WinRM
                            // configure step. Succeeded is then set to true whatever Install or
                            // Configure did, so this branch never stops the loop.
                            ComponentWSMan wsMan = component as ComponentWSMan;
                            Process p = new Process();
                            wsMan.Install(p);
                            p.Dispose();

                            CurrentStatus = string.Format("{0} {1}",
                                _resourceManager.GetString("IDS_Configuring"),
                                "WinRM");
                            wsMan.Configure();

                            this.Succeeded = true;
                            // A reboot need from WSMan is recorded in the static
                            // WSManRebootPending flag, and the run-once key is set before Install
                            // returns.
                            if (wsMan.RequireReboot())
                            {
                                WSManRebootPending = true;
                                LANRITOR.Common.OMInstall.OMInstallHelper.SetMWMDPrepRunOnceKey(false);
                            }
                        }
                        else
                        {
                            // A failed download stops the loop. DownloadComponent turns an
                            // UltraVnc download failure back into success, so that component alone
                            // never ends the install here.
                            DownloadComponent(component);

                            if (!Succeeded) break;

                            // InstallComponent sets Succeeded from IsInstallOK. A Windows
                            // Installer component that failed but needs a reboot, and an UltraVnc
                            // failure, both come back as success.
                            InstallComponent(component, installProcess);


                            // No need to handle reboot for Gpmc
                            if (!Succeeded && component.GetType() == typeof(ComponentGpmc))
                            {
                                LANRITOR.Setup.SetupLog.Fatal("Component " + component.GetType().ToString() + " installation failed.");
                                GpmcInstallFailed = true;
                                GpmcInstallErrorMessage = component.GetLastError();
                                continue; // continue to install next component even if install GPMC failed. Bug #37179 - GPMC is not integral part of install
                            }

                            if (!Succeeded)
                            {
                                LANRITOR.Setup.SetupLog.Fatal("Component " + component.GetType().ToString() + " installation failed.");
                                break;
                            }

                            // Configuration runs only after a successful install of the same
                            // component.
                            ConfigureComponent(component);

                            if (!Succeeded)
                            {
                                LANRITOR.Setup.SetupLog.Fatal("Component " + component.GetType().ToString() + " configuration failed.");
                                break;
                            }
                        }

                        // Only reached when the component finished without a break. For example, a
                        // remaining estimate of 900 s and a component of 300 s leave 600 s for the
                        // next status message.
                        CurrentTotal -= component.GetRequiredTimeInSeconds();
                    }
                    installProcess.Dispose();

                    // Still false here only when the loop ended through one of its break
                    // statements.
                    if (!Succeeded)
                    {
                        LANRITOR.Setup.SetupLog.Fatal("Skipped configuration and registration because of an error.");
                        return;
                    }
                    
                    // Configures the service account and registers the OM. For appliance installs
                    // this only sets a status message.
                    ConfigureAndRegisterOM();
                }
            }
            catch (Exception e)
            {
                // The exception text becomes the user message. The finally block raises the
                // completed event whether the run succeeded, failed or threw.
                LANRITOR.Setup.SetupLog.Fatal(string.Format("MWInstallManager - Install() - {0} exception: {1}", currentType.ToString(), e.ToString()));
                this.Succeeded = false;
                this.FriendlyError = e.Message;
            }
            finally
            {
                OnInstallCompletedEvent();
            }
        }

        /// <summary>
        /// Builds a ConfigureOM from the current URL, user name and password, which triggers their
        /// lazy defaults. Its result goes into Succeeded, and LastError is copied only on failure.
        /// The same value is returned, so callers can use either.
        /// </summary>
        public bool ConfigureMWServiceServiceAccount()
        {
            try
            {
                var configureOM = CreateConfigureOMInstance();
                Succeeded = configureOM.ConfigureServiceAccount();
                if (!Succeeded)
                {
                    FriendlyError = configureOM.LastError;
                }
            }
            catch (Exception e)
            {
                LANRITOR.Setup.SetupLog.Fatal(string.Format("MWInstallManager - ConfigureMWServiceServiceAccount() - {0} exception: {1}", currentType.ToString(), e.Message));
                this.Succeeded = false;
                this.FriendlyError = e.Message;
            }

            return Succeeded;
        }

        /// <summary>
        /// Runs RegisterOM and raises RegisterCompletedEvent from finally. The event fires after
        /// the return value is set, so subscribers see the final Succeeded and FriendlyError.
        /// </summary>
        public bool Register()
        {
            try
            {
                Succeeded = RegisterOM();
                return Succeeded;
            }
            catch (Exception e)
            {
                LANRITOR.Setup.SetupLog.Fatal(string.Format("MWInstallManager - Register() - {0} exception: {1}", currentType.ToString(), e.Message));
                this.Succeeded = false;
                this.FriendlyError = e.Message;

                return Succeeded;
            }
            finally
            {
                OnRegisterCompletedEvent();
            }
        }

        /// <summary>
        /// When true, MWServiceUserName and MWServicePassword for a new install come from the
        /// preference file instead of defaults.
        /// </summary>
        public bool IsSilentOMNewInstall { get; set; }

        public bool IsOMSilentRegistration { get; set; }

        /// <summary>
        /// Re-registers an existing site with ReRegisterSite, not Register, using the same settings
        /// RegisterOM passes. It optionally restarts the OM services afterwards. This method raises
        /// no event, so callers decide how to report the result.
        /// </summary>
        public bool SilentRegisterOM(bool restartOMServices=false)
        {
            try
            {
                RegisterOM regOM = new RegisterOM();

                regOM.SCMessagingUrl = this.SCMessagingUrl;
                regOM.VarDomain = this.VarDomainName;
                regOM.MWServiceUserName = this.MWServiceUserName;
                regOM.MWServicePassword = this.MWServicePassword;
                regOM.NeedToSaveUrlToConfigFile = this.NeedToSaveUrlToConfigFile;
                regOM.NeedToReboot = this.NeedToReboot;
                regOM.CustomerGuid = this.CustomerGuid;

                // The service-center URL is looked up only when the messaging URL will be written
                // to config. GetSCInfo may contact the service center to get it.
                if (this.NeedToSaveUrlToConfigFile)
                {
                    SCInfo scInfo = this.GetSCInfo();
                    if (scInfo != null)
                    {
                        regOM.SCUrl = scInfo.ScUrl;
                    }
                    else 
                    { 
                        LANRITOR.Setup.SetupLog.Warn("GetSCInfo() failed.");
                    }
                }
                LANRITOR.Setup.SetupLog.Info(string.Format("SilentRegisterOM() VarDomainName = {0}", regOM.VarDomain));
                LANRITOR.Setup.SetupLog.Info(string.Format("SilentRegisterOM() SCMessagingUrl = {0}", regOM.SCMessagingUrl));

                Succeeded = regOM.ReRegisterSite();

                if (!Succeeded)
                {
                    FriendlyError = regOM.LastError;
                }

                if (restartOMServices)
                {
                    // A restart failure marks the whole call failed and appends the restart error
                    // to any registration error already stored.
                    if (!regOM.ReStartOMServices())
                    {
                        Succeeded = false;
                        FriendlyError += regOM.LastError;
                    }
                }

                return Succeeded;
            }
            catch (Exception e)
            {
                LANRITOR.Setup.SetupLog.Fatal(string.Format("MWInstallManager - SilentRegisterOM() - {0} exception: {1}", currentType.ToString(), e.ToString()));
                this.Succeeded = false;
                this.FriendlyError = e.Message;
            }
            finally
            {
                LANRITOR.Setup.SetupLog.Info(string.Format("finally - SilentRegisterOM - {0} ", this.FriendlyError));
                // do not change install result 
            }
            // Reached only after the catch, since the try block returns on every other path.
            return Succeeded;
        }

        /// <summary>
        /// Upgrade order: preference snapshot, package download, saving the old version, prepare,
        /// MWData upgrade, WSMan, optional GPMC, installer run, UltraVnc, certificate, then silent
        /// re-registration with a service restart. Each failure returns early with its own message,
        /// and finally raises the completed event in every case.
        /// </summary>
        public bool OMManualUpgrade()
        {
            try
            {
                PreferenceProvider.CreatePreferenceXmlFile(Path.Combine(LANRITOR.Setup.SetupLog.GetLanritorSetupLogFileDir(), "InstallPreferenceXml_Upgrade.log"));

                ComponentOnsiteManager componentOM = new ComponentOnsiteManager(PreferenceProvider, SupportProvider);
                componentOM.IsUpgrade = true;
                // Only the OM component is timed here, plus 120 s for stopping and starting
                // services. For example, 600 s gives a 720 s estimate.
                TotalRequiredTimeInSeconds = componentOM.GetRequiredTimeInSeconds() + 120; // Add 120 seconds for service start/stop
                CurrentTotal = TotalRequiredTimeInSeconds;
                OnInstallStartedEvent();

                CurrentStatus = string.Format("{0} {1}", _resourceManager.GetString("IDS_Downloading"), OnsiteManagerProductTitle);
                Succeeded = componentOM.Download();

                if (!Succeeded)
                {
                    this.FriendlyError = string.Format("{0} {1}", _resourceManager.GetString("IDS_FailedToDownload"), OnsiteManagerProductTitle);

                    return Succeeded;
                }

                string productVersionBeforeUpgrade = "";
                // The installed version is saved to the registry before anything changes. If
                // reading it throws, the value saved by an earlier call is used instead, so a
                // rerun still knows the starting version.
                try
                {
                    productVersionBeforeUpgrade = Utils.GetInstalledOMProductVersion().ToString();
                    Utils.WriteRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager", "MWProductVersionBeforeUpgrade", productVersionBeforeUpgrade);
                }
                catch
                {
                    productVersionBeforeUpgrade = Utils.ReadRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager", "MWProductVersionBeforeUpgrade");
                    LANRITOR.Setup.SetupLog.Info(string.Format("Manual OM upgrade - Get existing OM product version from {0} registry. Version: {1} ", "MWProductVersionBeforeUpgrade", productVersionBeforeUpgrade));
                }

                this.CurrentStatus = string.Format(_resourceManager.GetString("IDS_Preparing"), productVersionBeforeUpgrade);
                string moveFromPath = Utils.GetOMInstallPath();
                // Preparation gets the product, the pre-upgrade version and the current install
                // path, and reports through its own Succeeded and FriendlyError.
                PrepareUpgradeOM prepareUpgradeOM = new PrepareUpgradeOM(ProductInitial.OnsiteManager, productVersionBeforeUpgrade, moveFromPath, false);
                prepareUpgradeOM.Prepare();
                Succeeded = prepareUpgradeOM.Succeeded;
                if (!Succeeded)
                {
                    this.FriendlyError = string.Format(_resourceManager.GetString("IDS_OMInstallFailedToPrepare"), prepareUpgradeOM.FriendlyError);

                    return Succeeded;
                }
                // The connection string comes from the existing configuration, and ExeOMUpgrade
                // runs against the MWData database.
                string connectionString = ConfigurationHelper.GetOMConnectionString(false);
                Succeeded = Midalin.MW.OMInstall.Business.UpgradeDatabase.UpgradeSQLExpress.ExeOMUpgrade(connectionString, "MWData");
                if (!Succeeded)
                {
                    this.FriendlyError = _resourceManager.GetString("IDS_FailedToUpgradeOMDB");

                    return Succeeded;
                }

                // UpgradeComponent drives the WSMan, GPMC and UltraVnc steps, using the version
                // captured before the upgrade.
                var ugc = new UpgradeComponent(productVersionBeforeUpgrade, false);
                CurrentStatus = string.Format("{0} WSMan", _resourceManager.GetString("IDS_Installing"));
                ugc.HandleWSMan();

                // GPMC is attempted only on domain members without a working GPMC. A failure here
                // does not change Succeeded; it is kept in the static GPMC fields so the completed
                // event can report it if the upgrade succeeds.
                if (ComponentGpmc.IsPartOfDomain() && !DetectGpmcInstallationStatus.IsGpmcOK())
                {
                    CurrentStatus = string.Format("{0} Group Policy Management Console...", _resourceManager.GetString("IDS_Installing"));
                    ugc.InstallGpmc(false); // Bug #37179 - GPMC is not integral part of install
                    this.FriendlyError = ugc.FriendlyError;
                    if (ugc.GpmcInstallFailed)
                    {
                        GpmcInstallFailed = true;
                        GpmcInstallErrorMessage = this.FriendlyError;
                    }

                    // Overwrites the static reboot flag with whether the GPMC install asked for a
                    // reboot.
                    IsMachineUnderRebootPending = ugc.RequireRebootByGpmc;
                }

                CurrentStatus = string.Format("{0} {1}", _resourceManager.GetString("IDS_UpgradingTo"), OnsiteManagerProductTitle);
                Process upgradeOMProcess = new Process();
                componentOM.Install(upgradeOMProcess);
                // WaitForExit takes milliseconds, so 1,800,000 ms is 30 minutes, and it returns
                // false on timeout. Success is still judged by IsInstallOK; the timeout only
                // chooses which failure message is shown.
                bool completed = upgradeOMProcess.WaitForExit(1800000); // 30 minutes
                
                Succeeded = componentOM.IsInstallOK();
                if (!Succeeded)
                {
                    if (!completed)
                    {
                        this.FriendlyError = _resourceManager.GetString("IDS_OMInstallFailedDueToTimeout");
                    }
                    else
                    {
                        this.FriendlyError = string.Format("{0} {1}", _resourceManager.GetString("IDS_FailedToUpgrade"), OnsiteManagerProductTitle);
                        this.FriendlyError += Environment.NewLine;
                        this.FriendlyError += Environment.NewLine;

                        FriendlyError += componentOM.GetLastError();
                    }

                    return Succeeded;
                }

                ugc.HandleUltraVnc();
                // The certificate step is told this is an upgrade and receives the old version
                // recorded by the prepare step.
                ConfigureCertificate.Configure(true, prepareUpgradeOM.ProductVersionBeforeUpgrade);

                CurrentStatus = string.Format("{0} {1}", _resourceManager.GetString("IDS_Registering"), OnsiteManagerProductTitle);
                // Services are restarted here so the upgraded OM starts with the new registration.
                Succeeded = SilentRegisterOM(restartOMServices: true);
            }
            catch (Exception e)
            {
                LANRITOR.Setup.SetupLog.Fatal(string.Format("MWInstallManager - OMManualUpgrade() - {0} exception: {1}", currentType.ToString(), e.ToString()));
                this.Succeeded = false;
                this.FriendlyError = e.Message;
            }
            finally
            {
                OnInstallCompletedEvent();
            }

            return Succeeded;
        }

        /// <summary>
        /// The setter logs each status and raises the status-changed event with the current
        /// CurrentTotal. Callers therefore update CurrentTotal before setting a status they want to
        /// carry the new remaining time.
        /// </summary>
        public string CurrentStatus
        {
            get { return currentStatus; }

            set
            {
                currentStatus = value;
                LANRITOR.Setup.SetupLog.Info(string.Format("UI Status: {0}", currentStatus));
                OnInstallStatusChangedEvent();
            }
        }

        public string FriendlyError
        {
            get { return friendlyError; }
            set { friendlyError = value; }
        }

        /// <summary>
        /// Shared result flag. Every step overwrites it, and the completed events report its final
        /// value.
        /// </summary>
        public bool Succeeded { get; set; }

        /// <summary>
        /// Static flags shared by every manager instance. Installs set the reboot and GPMC flags,
        /// CheckForExistingOMInstallation sets MachineGuid, and DelayRebootPending and the
        /// completed event read them.
        /// </summary>
        public static Guid MachineGuid { get; set; }
        public static bool IsMachineUnderRebootPending { get; set; }
        public static bool WSManRebootPending { get; set; }
        public static bool GpmcInstallFailed { get; set; }
        public static string GpmcInstallErrorMessage { get; set; }

        /// <summary>
        /// True when the Session Manager key has a PendingFileRenameOperations value of any
        /// content. A missing key or a read error gives false.
        /// </summary>
        public static bool PendingFileRenameOperationsExists

        {
            get
            {
                bool isPendingFileRenameExists = false;
                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Session Manager");
                    if (key != null)
                    {
                        object value = key.GetValue("PendingFileRenameOperations");
                        if (value != null)
                            isPendingFileRenameExists = true;
                        key.Close();
                    }
                }
                catch (Exception ex)
                {
                    LANRITOR.Setup.SetupLog.Warn("IsMachineUnderRebootPending() Exception: " + ex.ToString());
                }

                return isPendingFileRenameExists;
            }
        }

        /// <summary>
        /// Returns true when no reboot is pending at all. When one is pending, the result is
        /// whether DelayMachineRebootPending actually moved the pending rename value.
        /// </summary>
        public static bool DelayRebootPending()
        {
            bool isDelayed = true;
            if (OmInstallManager.IsMachineUnderRebootPending)
            {
                isDelayed = OmInstallManager.DelayMachineRebootPending();
            }

            return isDelayed;
        }
        /// <summary>
        /// Stores the AutoScan choice in the MW configuration after the connection string is set
        /// up. On failure it retries once without setting up the connection string again. A second
        /// failure is only logged, so install continues either way.
        /// </summary>
        private void SaveAutoScanSetting()
        {
            try
            {
                ConfigureOM.InitConnectionString(false);
                ConfigurationHelper.UpdateMWConfig("AutoScan", AutoScanLocalSubnet.ToString());
            }
            catch (Exception e)
            {
                LANRITOR.Setup.SetupLog.Warn(string.Format("SaveAutoScanSetting() to {0} exception: {1}", AutoScanLocalSubnet.ToString(), e));

                try
                {
                    ConfigurationHelper.UpdateMWConfig("AutoScan", AutoScanLocalSubnet.ToString());
                }
                catch (Exception e2)
                {
                    LANRITOR.Setup.SetupLog.Fatal(string.Format("SaveAutoScanSetting() to {0} exception: {1}", AutoScanLocalSubnet.ToString(), e2));
                }
            }            
        }

        /// <summary>
        /// Registers with the cached service-center info, fetching it first if needed. When no info
        /// can be had, registration still goes ahead without SCUrl and IsHosted, and a warning is
        /// logged. FriendlyError is set from LastError on success too, so it holds any text
        /// registration returns even when it succeeds.
        /// </summary>
        private bool RegisterOM()
        {
            RegisterOM regOM = new RegisterOM();

            regOM.SCMessagingUrl = this.SCMessagingUrl;
            regOM.CustomerGuid = this.CustomerGuid;

            if (scInfo == null)
            {
                scInfo = GetSCInfo();
            }

            if (scInfo != null)
            {
                regOM.SCUrl = scInfo.ScUrl;
                regOM.IsHosted = scInfo.IsHosted;
            }
            else
            {
                LANRITOR.Setup.SetupLog.Warn(string.Format("SC Communication is not OK with URL {0}", this.SCMessagingUrl));
            }

            regOM.VarDomain = this.VarDomainName;
            regOM.MWServiceUserName = this.MWServiceUserName;
            regOM.MWServicePassword = this.MWServicePassword;
            regOM.NeedToSaveUrlToConfigFile = this.NeedToSaveUrlToConfigFile;
            regOM.NeedToReboot = this.NeedToReboot;

            LANRITOR.Setup.SetupLog.Info(string.Format("RegisterOM() VarDomainName = {0}", regOM.VarDomain));
            LANRITOR.Setup.SetupLog.Info(string.Format("RegisterOM() SCMessagingUrl = {0}", regOM.SCMessagingUrl));

            bool rebootRequired;
            Succeeded = regOM.Register(out rebootRequired);

            if (!Succeeded)
            {
                // A generic localized message stands in when registration failed without giving a
                // reason.
                if (string.IsNullOrEmpty(regOM.LastError))
                {
                    FriendlyError = string.Format(_resourceManager.GetString("IDS_FailedToRegister"), OnsiteManagerProductTitle);
                }
                else
                {
                    FriendlyError = regOM.LastError;
                }
            }
            else
            {
                FriendlyError = regOM.LastError;
            }

            return Succeeded;
        }

        /// <summary>
        /// Set to true by HandleOmMigration after the existing MWData database was upgraded, and
        /// passed to the OM component before its install.
        /// </summary>
        private bool MWDBExists { get; set; }

        /// <summary>
        /// Decides, in enum order, which prerequisites and OM parts to install, based on
        /// preferences and on what is already present. Components that are not needed stay null and
        /// are skipped.
        /// </summary>
        private void GenerateMWComponentList()
        {
            components.Clear();

            EComponentType[] componentTypes = (EComponentType[])Enum.GetValues(typeof(EComponentType));
            foreach (EComponentType componentType in componentTypes)
            {
                MWComponent component = null;

                switch (componentType)
                {
                    // .NET 3.5 is considered only when SQL Management Studio auto-install is on.
                    // It is added when the SP1 check fails, or, on OS versions above 6.2, when the
                    // OS-specific check fails.
                    case EComponentType.DotNet35:
                        if (PreferenceProvider.IsAutoInstallEnabled(EComponentProductName.SQLExpressManagementStudio))
                        {
                            if (!CheckDotNetVersion.IsDotNet35P1OK())
                            {
                                component = new ComponentDotNet35(PreferenceProvider, SupportProvider);
                            }
                            else if (RequiredComponentsCommon.IsOSVersionAbove62() && !CheckDotNetVersion.IsDotNet35P1OKOnOSVersionAbove62())
                            {
                                component = new ComponentDotNet35(PreferenceProvider, SupportProvider);
                            }
                        }
                        break;

                    // Added whenever the .NET 4 check for OM fails, regardless of preferences. The
                    // component used is ComponentDotNet46.
                    case EComponentType.DotNet4:
                        if (!CheckDotNetVersion.IsDotNet4OKForOM())
                        {
                            component = new ComponentDotNet46(PreferenceProvider, SupportProvider);
                        }
                        break;

                    // NeedToInstallMBSA already includes the not-installed test, so the extra
                    // IsMBSAInstalled check gives the same result.
                    case EComponentType.Mbsa:
                        if (NeedToInstallMBSA && !IsMBSAInstalled)
                        {
                            component = new ComponentMBSA(PreferenceProvider, SupportProvider);
                        }
                        break;

                    // Windows Installer is needed only when SQL Express auto-install is on and the
                    // installed version fails its check.
                    case EComponentType.WindowsInstaller:
                        if (PreferenceProvider.IsAutoInstallEnabled(EComponentProductName.SQLExpress) && !RequiredComponentsCommon.IsWindowsInstallerOK())
                        {
                            component = new ComponentWindowsInstaller(PreferenceProvider, SupportProvider);
                        }
                        break;

                    // SQL Express is added whenever it is not detected, with no preference check.
                    case EComponentType.SqlExpress:
                        if (!IsSQLInstalled)
                        {
                            component = new ComponentSqlExpress(PreferenceProvider, SupportProvider);
                        }
                        break;

                    // PowerShell is tied to the SQL Management Studio preference and is added when
                    // the version-2 check fails.
                    case EComponentType.PowerShell:
                        if (PreferenceProvider.IsAutoInstallEnabled(EComponentProductName.SQLExpressManagementStudio) && !RequiredComponentsCommon.IsPowerShell_OK("2"))
                        {
                            component = new ComponentPowerShell(PreferenceProvider, SupportProvider);
                        }
                        break;

                    case EComponentType.SqlTool:
                        if (NeedToInstallSQLTools && !IsSQLToolsInstalled)
                        {
                            component = new ComponentSqlStudio(PreferenceProvider, SupportProvider);
                        }
                        break;

                    // WSMan, GPMC, OM and UltraVnc all depend on the OnsiteManager auto-install
                    // preference. GPMC also requires domain membership and a missing or broken
                    // GPMC.
                    case EComponentType.WSMan:
                        if (PreferenceProvider.IsAutoInstallEnabled(EComponentProductName.OnsiteManager))
                        {
                            component = new ComponentWSMan(PreferenceProvider, SupportProvider);
                        }
                        break;

                    case EComponentType.Gpmc:
                        if (PreferenceProvider.IsAutoInstallEnabled(EComponentProductName.OnsiteManager) && ComponentGpmc.IsPartOfDomain() && !DetectGpmcInstallationStatus.IsGpmcOK())
                        {
                            component = new ComponentGpmc(PreferenceProvider, SupportProvider);
                        }
                        break;

                    case EComponentType.OM:
                        if (PreferenceProvider.IsAutoInstallEnabled(EComponentProductName.OnsiteManager))
                        {
                            component = new ComponentOnsiteManager(PreferenceProvider, SupportProvider);
                        }
                        break;

                    case EComponentType.UltraVnc:
                        if (PreferenceProvider.IsAutoInstallEnabled(EComponentProductName.OnsiteManager))
                        {
                            component = new ComponentUltraVnc(PreferenceProvider, SupportProvider);
                        }
                        break;

                    // Every enum member has a case, so this is reached only if a member is added
                    // to EComponentType without a matching case.
                    default:
                        throw new Exception("Unrecognized component type was provided.");
                }

                if (component != null)
                {
                    LANRITOR.Setup.SetupLog.Info(string.Format("Adding {0}", componentType.ToString()));
                    components.Add(component);
                }
            }
        }

        /// <summary>
        /// Rebuilds the component list as a side effect, then adds up the required disk space of
        /// components that install onto the given drive root. A component without a destination
        /// folder counts against the system drive. Roots are compared case-insensitively, so "c:\"
        /// matches the DriveInfo name "C:\".
        /// </summary>
        private double GetTotalRequiredDiskSpace(string driveLetter)
        {
            double totalRequiredDiskSpace = 0;
            GenerateMWComponentList();
            foreach (MWComponent component in components)
            {
                string componentDrive = "";
                string destinationFolder = component.GetDestinationFolder();
                if (destinationFolder != null)
                {
                    componentDrive = Path.GetPathRoot(destinationFolder);
                }
                else
                {
                    componentDrive = Path.GetPathRoot(Environment.SystemDirectory);
                }

                if (componentDrive.Equals(driveLetter, StringComparison.OrdinalIgnoreCase))
                {
                    // The size text is parsed with the invariant culture. A non-numeric value
                    // throws, and IsDiskSpaceOK_Warning catches that for the drive being checked.
                    totalRequiredDiskSpace += double.Parse(component.GetRequiredDiskSpace(), CultureInfo.InvariantCulture);
                }
            }

            return totalRequiredDiskSpace;
        }

        /// <summary>
        /// True only when the OM install registry value holds exactly the string "1". A missing,
        /// empty or any other value means no pending reboot.
        /// </summary>
        private static bool IsRebootPendingFromDotNetInstallation
        {
            get
            {
                bool isPending = false;
                string isRebootNecessary = Utils.ReadRegistryValue(Utils.RegistryRedirectionFor64bitMode("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install"), CommonConst.OMNewInstallUI_RebootPending);
                if (String.IsNullOrEmpty(isRebootNecessary))
                {
                    isPending = false;
                }
                else if (isRebootNecessary == "1")
                {
                    isPending = true;
                }
                else
                {
                    isPending = false;
                }
                return isPending;
            }
        }

        /// <summary>
        /// Opens the Session Manager key writable and copies PendingFileRenameOperations to
        /// PendingFileRenameOperations1 before deleting the original. After that,
        /// PendingFileRenameOperationsExists reads false. The OM reboot-pending flag is set to 1
        /// whenever its key opens, even if nothing was moved. Returns true only when the value was
        /// moved, and errors are logged as warnings.
        /// </summary>
        private static bool DelayMachineRebootPending()
        {
            bool isDelayed = false;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Session Manager", true);
                if (key != null)
                {
                    object value = key.GetValue("PendingFileRenameOperations");
                    if (value != null)
                    {
                        key.SetValue("PendingFileRenameOperations1", value);
                        key.DeleteValue("PendingFileRenameOperations");
                        LANRITOR.Setup.SetupLog.Info("DelayMachineRebootPending() - removed PendingFileRenameOperations");
                        isDelayed = true;
                    }
                    key.Close();
                }

                key = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install"), true);
                if (key != null)
                {
                    key.SetValue(CommonConst.OMNewInstallUI_RebootPending, 1);
                    key.Close();
                    LANRITOR.Setup.SetupLog.Info("DelayMachineRebootPending() - added OMNewInstallUI_RebootPending");
                }
            }
            catch (Exception ex)
            {
                LANRITOR.Setup.SetupLog.Warn("DelayMachineUnderRebootPending() Exception: " + ex.ToString());
            }

            return isDelayed;
        }

        /// <summary>
        /// On a domain member the account is qualified with USERDOMAIN, so a domain of EXAMPLE
        /// gives "EXAMPLE\MWService". On a workgroup machine it stays "MWService".
        /// </summary>
        private string GetDefaultMWServiceAccountName()
        {
            string accountName = "MWService";
            if (IsDomainMachine)
            {
                accountName = Environment.GetEnvironmentVariable("USERDOMAIN") + "\\" + accountName;
            }

            return accountName;
        }

        /// <summary>
        /// Reading the three properties here fills their lazy defaults for the current install
        /// type.
        /// </summary>
        private ConfigureOM CreateConfigureOMInstance()
        {
            ConfigureOM configureOM = new ConfigureOM();
            configureOM.SCMessagingUrl = this.SCMessagingUrl;
            configureOM.MWServiceUserName = this.MWServiceUserName;
            configureOM.MWServicePassword = this.MWServicePassword;
            return configureOM;
        }

        /// <summary>
        /// The root must match the name of a ready drive. "D:\" passes only if D: is ready, while
        /// "D:folder" has the root "D:", which matches no DriveInfo name and fails.
        /// </summary>
        private bool IsPathDriveLetterValid(string path)
        {
            string pathRoot = Path.GetPathRoot(path);
            bool isValid = false;
            foreach (DriveInfo di in DriveInfo.GetDrives())
            {
                if (di.IsReady && pathRoot.Equals(di.Name, StringComparison.OrdinalIgnoreCase))
                {
                    isValid = true;
                    break;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Runs only for non-appliance installs that were flagged for database migration. Otherwise
        /// Succeeded is left untouched. The status shows the existing MWData version being
        /// upgraded.
        /// </summary>
        private void HandleOmMigration()
        {
            if (currentType != OMInstallUI.OMInstallManagerType.OMApplianceInstall && NeedToRunDBUpgradeForMigration)
            {
                MWDBExists = true;
                CurrentStatus = string.Format(_resourceManager.GetString("IDS_UpgradingDB"), ExistMWDataVersion);
                string connectionString = OMHelper.BuildOMDefaultConnectionString();
                ConfigureOM.InitConnectionString(false);
                Succeeded = Midalin.MW.OMInstall.Business.UpgradeDatabase.UpgradeSQLExpress.ExeOMUpgrade(connectionString, "MWData");
                if (!Succeeded)
                {
                    FriendlyError = _resourceManager.GetString("IDS_FailedToUpgradeOMDB");
                }
            }
        }

        /// <summary>
        /// Sets the status and downloads. Thrown errors are turned into a failed result. On failure
        /// it picks the message from the component's last error, or a generic unknown-error text.
        /// </summary>
        private void DownloadComponent(MWComponent aComponent)
        {
            string productName = aComponent.GetProductName();
            try
            {
                // MBSA shows a waiting message instead of a downloading message.
                if (aComponent.GetType() == typeof(ComponentMBSA))
                {
                    CurrentStatus = string.Format(_resourceManager.GetString("IDS_WaitingForInstalling"), productName);
                }
                else
                {
                    CurrentStatus = string.Format("{0} {1}", _resourceManager.GetString("IDS_Downloading"), productName);
                }

                Succeeded = aComponent.Download();
            }
            catch (Exception e)
            {
                LANRITOR.Setup.SetupLog.Fatal(string.Format("Exception occurred while downloading {0} - {1}", productName, e.ToString()));
                Succeeded = false;
            }

            if (!Succeeded)
            {
                string lastError = "";
                lastError = aComponent.GetLastError();
                if (!string.IsNullOrEmpty(lastError))
                {
                    FriendlyError = lastError;
                }
                else
                {
                    FriendlyError = _resourceManager.GetString("IDS_UnknownError");
                }

                // For the OM package the message is rebuilt from three localized parts, with the
                // component's last error inserted into the first one, even when that error is
                // empty.
                if (aComponent.GetType() == typeof(ComponentOnsiteManager))
                {
                    FriendlyError = string.Format(_resourceManager.GetString("IDS_FailedToDownloadOM"), lastError);
                    FriendlyError += Environment.NewLine;
                    FriendlyError += Environment.NewLine;
                    FriendlyError += _resourceManager.GetString("IDS_PleaseMakeSureOMPackageExists");
                    FriendlyError += Environment.NewLine;
                    FriendlyError += Environment.NewLine;
                    FriendlyError += _resourceManager.GetString("IDS_RecycleMWPool");
                    return;
                }

                // A failed UltraVnc download is logged and counted as success, so install
                // continues without it.
                if (aComponent.GetType() == typeof(ComponentUltraVnc))
                {
                    LANRITOR.Setup.SetupLog.Warn("Failed to download UltraVnc, please follow MW installation guide to manually download and install it.");
                    Succeeded = true;
                    return;
                }

                // Other components keep their error text followed by a blank line and a contact
                // message naming the product.
                FriendlyError += Environment.NewLine;
                FriendlyError += Environment.NewLine;
                FriendlyError += string.Format(_resourceManager.GetString("IDS_FailedToDownloadPleaseContact"), productName);
            }
        }

        /// <summary>
        /// Succeeded takes the component's Configure result. A thrown exception is logged and
        /// counted as success, so Install carries on to the next component.
        /// </summary>
        private void ConfigureComponent(MWComponent aComponent)
        {
            try
            {
                Succeeded = aComponent.Configure();
            }
            catch (Exception e)
            {
                LANRITOR.Setup.SetupLog.Fatal(string.Format("Exception occurred while configuring {0} - {1}", aComponent.GetProductName(), e.ToString()));
                Succeeded = true;
            }
        }

        /// <summary>
        /// Non-appliance installs set the installation ID, may save AutoScan, configure the service
        /// account, register only if the account step worked, and then configure the certificate
        /// whatever happened before. Succeeded ends as the result of the last of the account or
        /// registration steps that ran.
        /// </summary>
        private void ConfigureAndRegisterOM()
        {
            CurrentStatus = _resourceManager.GetString("IDS_ConfiguringWCFService");

            if (currentType != OMInstallUI.OMInstallManagerType.OMApplianceInstall)
            {
                ConfigureOM.InitConnectionString(false);

                Guid siteGuid = DataBaseUtil.GetSiteGUID();
                Guid customerSiteGuid;
                // The customer GUID becomes the installation ID only when the database has no site
                // GUID yet and the GUID text parses.
                if (siteGuid.CompareTo(Guid.Empty) == 0 && Guid.TryParse(CustomerGuid, out customerSiteGuid))
                {
                    ConfigurationHelper.SetInstallationID(customerSiteGuid);
                }

                // AutoScan is saved only for a fresh install. A migrated database keeps its own
                // setting.
                if (currentType != OMInstallUI.OMInstallManagerType.OMConfiguration
                    && currentType != OMInstallUI.OMInstallManagerType.OMRegistration
                    && currentType != OMInstallUI.OMInstallManagerType.OMManualUpgrade
                    && !NeedToRunDBUpgradeForMigration)
                {
                    SaveAutoScanSetting();
                }

                CurrentStatus = _resourceManager.GetString("IDS_ConfiguringAccount");
                Succeeded = ConfigureMWServiceServiceAccount();
                if (!Succeeded)
                {
                    // The utility hints are appended to the message already set by the failed
                    // step.
                    FriendlyError += Environment.NewLine;
                    FriendlyError += _resourceManager.GetString("IDS_LaunchConfigureOmUtility");
                }
                else
                {
                    CurrentStatus = string.Format("{0} {1}", _resourceManager.GetString("IDS_Registering"), OnsiteManagerProductTitle);
                    Succeeded = RegisterOM();
                    if (!Succeeded)
                    {
                        FriendlyError += Environment.NewLine;
                        FriendlyError += _resourceManager.GetString("IDS_LaunchRegisterOmUtility");
                    }
                }

                ConfigureCertificate.Configure(false, null);
            }
        }

        /// <summary>
        /// Installs one component with the shared Process. Thrown exceptions are only logged, and
        /// IsInstallOK decides the result either way. The OM component is told whether an upgraded
        /// MWData database exists.
        /// </summary>
        private void InstallComponent(MWComponent aComponent, Process installProcess)
        {
            string productName = aComponent.GetProductName();
            if (aComponent.GetType() != typeof(ComponentMBSA))
            {
                CurrentStatus = string.Format("{0} {1}", _resourceManager.GetString("IDS_Installing"), productName);
            }

            try
            {
                if (aComponent.GetType() == typeof(ComponentOnsiteManager))
                {
                    ComponentOnsiteManager omComponent = aComponent as ComponentOnsiteManager;
                    omComponent.MWDBExists = MWDBExists;
                    omComponent.Install(installProcess);
                }
                else
                {
                    aComponent.Install(installProcess);
                    // The reboot flag is sticky: once any non-OM component needs a reboot, later
                    // components cannot clear it.
                    if (!IsMachineUnderRebootPending)
                    {
                        IsMachineUnderRebootPending = aComponent.RequireReboot();
                    }
                }
            }
            catch (Exception e)
            {
                LANRITOR.Setup.SetupLog.Fatal(string.Format("Exception occurred while installing {0} - {1}", productName, e.ToString()));
            }

            Succeeded = aComponent.IsInstallOK();

            // A Windows Installer component that reports failure but needs a reboot counts as
            // installed.
            if (!Succeeded && aComponent.GetType() == typeof(ComponentWindowsInstaller) && aComponent.RequireReboot())
            {
                Succeeded = true;
            }

            if (!Succeeded)
            {
                // An UltraVnc install failure is logged and counted as success, like a failed
                // UltraVnc download.
                if (aComponent.GetType() == typeof(ComponentUltraVnc))
                {
                    LANRITOR.Setup.SetupLog.Warn("Failed to download UltraVnc, please follow MW installation guide to manually download and install it.");
                    Succeeded = true;
                    return;
                }

                // The component's own error text comes first, followed by a blank line. One extra
                // hint is then appended, chosen in this order: pending reboot, OM or .NET 4.6,
                // pending file renames when not canceled, .NET 3.5 on newer OS versions, SQL
                // Express, or the general manual-install hint.
                if (!string.IsNullOrEmpty(aComponent.GetLastError()))
                {
                    FriendlyError = aComponent.GetLastError();
                    FriendlyError += Environment.NewLine;
                    FriendlyError += Environment.NewLine;
                }

                if (IsMachineUnderRebootPending)
                {
                    FriendlyError += string.Format(_resourceManager.GetString("IDS_FailedToInstallWithRebootPending"), productName);
                    return;
                }

                if (aComponent.GetType() == typeof(ComponentOnsiteManager) || aComponent.GetType() == typeof(ComponentDotNet46))
                {
                    FriendlyError += _resourceManager.GetString("IDS_FailedToInstall") + " " + productName;
                    return;
                }

                if (!aComponent.IsInstallCanceled && PendingFileRenameOperationsExists)
                {
                    FriendlyError += string.Format(_resourceManager.GetString("IDS_FailedToInstallWithRebootPending"), productName);
                    return;
                }

                if (aComponent.GetType() == typeof(ComponentDotNet35) && RequiredComponentsCommon.IsOSVersionAbove62())
                {
                    FriendlyError += string.Format(_resourceManager.GetString("IDS_FailedToInstallPleaseManuallyInstall"), productName);
                    FriendlyError += Environment.NewLine;
                    FriendlyError += _resourceManager.GetString("IDS_MakeSureInstallAllDotNet35Components");
                    return;
                }

                if (aComponent.GetType() == typeof(ComponentSqlExpress))
                {
                    FriendlyError += string.Format(_resourceManager.GetString("IDS_FixEnvironmentOrManuallyInstall"), productName);
                    FriendlyError += Environment.NewLine;
                    FriendlyError += string.Format(_resourceManager.GetString("IDS_MakeSureInstallNamedInstance"), RequiredComponentsCommon.OMDefaultSQLInstanceName);
                    return;
                }

                FriendlyError += string.Format(_resourceManager.GetString("IDS_FailedToInstallPleaseManuallyInstall"), productName);
            }
        }

        public OMInstallUI.OMInstallManagerType OMInstallManagerType
        {
            get { return currentType; }
        }

        /// <summary>
        /// Read once per process from AppOMAppliance.config in the current directory. A missing
        /// file or key gives false. The cache is set to false before parsing, so if parsing throws
        /// on the first read, for example on the value "yes", later reads return false.
        /// </summary>
        public static bool IsOMAppliance
        {
            get
            {
                if (isOMAppliance == null)
                {
                    isOMAppliance = false;
                    string appConfigFilePath = Path.Combine(Utils.GetCurrentDir(), "AppOMAppliance.config");
                    if (File.Exists(appConfigFilePath))
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load(appConfigFilePath);
                        string nodeXPath = "//configuration/appSettings/add[@key='IsOMAppliance']";
                        XmlNode node = xmlDoc.SelectSingleNode(nodeXPath);
                        if (node != null)
                        {
                            string stringValue = node.Attributes.GetNamedItem("value").Value;
                            isOMAppliance = Convert.ToBoolean(stringValue);
                        }
                    }
                }

                return (bool)isOMAppliance;
            }
        }

        /// <summary>
        /// Cached once the installed-version lookup returns a value. A null result is looked up
        /// again on the next read.
        /// </summary>
        public static Version ExistingOmAppVersion
        {
            get
            {
                if (existingOmAppVersion == null)
                {
                    existingOmAppVersion = Utils.GetInstalledOMProductVersion();
                }

                return existingOmAppVersion;
            }
        }

        private static string onsiteManagerName = null;
        /// <summary>
        /// Builds the site name from the registered organization, the machine name, the DNS domain
        /// (or the user domain when there is no DNS domain) and the current local time in the
        /// current culture's format. The domain part is left out when it equals the machine name,
        /// as on a workgroup machine. For example, "Org", "SRV1" and "CORP.EXAMPLE" give "Org SRV1
        /// CORP.EXAMPLE &lt;time&gt;". The result is cut to 64 characters and kept until the setter
        /// replaces it.
        /// </summary>
        public static string OnsiteManagerDefaultName
        {
            get
            {
                if (string.IsNullOrEmpty(onsiteManagerName))
                {
                    StringBuilder siteName = new StringBuilder();
                    string delimiter = " ";
                    string orgName = GetRegisteredOrganization();
                    if (!string.IsNullOrEmpty(orgName))
                    {
                        siteName.Append(orgName);
                        siteName.Append(delimiter);
                    }

                    siteName.Append(Environment.MachineName);

                    string domainName = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
                    if (string.IsNullOrEmpty(domainName))
                    {
                        if (!Environment.MachineName.Equals(Environment.UserDomainName, StringComparison.OrdinalIgnoreCase))
                        {
                            siteName.Append(delimiter);
                            siteName.Append(Environment.UserDomainName);
                        }
                    }
                    else
                    {
                        if (!Environment.MachineName.Equals(domainName, StringComparison.OrdinalIgnoreCase))
                        {
                            siteName.Append(delimiter);
                            siteName.Append(domainName);
                        }
                    }

                    siteName.Append(delimiter);
                    siteName.Append(DateTime.Now);

                    LANRITOR.Setup.SetupLog.Info(string.Format("Auto generated site name: {0}", siteName.ToString()));
                    if (siteName.Length > 64)
                    {
                        onsiteManagerName = siteName.ToString().Substring(0, 64);
                    }
                    else
                    {
                        onsiteManagerName = siteName.ToString();
                    }
                }

                return onsiteManagerName;
            }

            set
            {
                onsiteManagerName = value;
            }
        }

        /// <summary>
        /// Reads the Windows registered organization. A missing key or value gives an empty string,
        /// and the result is trimmed.
        /// </summary>
        private static string GetRegisteredOrganization()
        {
            string orgName = "";
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            if (key != null)
            {
                object rawOrgName = key.GetValue("RegisteredOrganization");
                if (rawOrgName != null)
                {
                    orgName = rawOrgName.ToString();
                }
                key.Close();
            }

            return orgName.Trim();
        }

        private static bool? isDomainMachine = null;
        /// <summary>
        /// The domain check runs once per process. The domain role and any error text are logged on
        /// that first run.
        /// </summary>
        public static bool IsDomainMachine
        {
            get
            {
                if (isDomainMachine == null)
                {
                    string DomainRole = "";
                    string sError;
                    isDomainMachine = OMEnvironment.IsPartOfDomain(ref DomainRole, out sError);
                    if (!string.IsNullOrEmpty(DomainRole))
                    {
                        LANRITOR.Setup.SetupLog.Info(string.Format("DomainRole: {0}", DomainRole));
                    }
                    if (!string.IsNullOrEmpty(sError))
                    {
                        LANRITOR.Setup.SetupLog.Warn(string.Format("IsDomainMachine returned error: {0}", sError));
                    }
                }

                return (bool)isDomainMachine;
            }
        }

        /// <summary>
        /// The title is chosen from the install type on first read and cached for this instance.
        /// Types without a case keep the generic title.
        /// </summary>
        public string Title
        {
            get
            {
                if (string.IsNullOrEmpty(title))
                {
                    title = "Managed Workplace™ - Onsite Manager";

                    switch (currentType)
                    {
                        case OMInstallUI.OMInstallManagerType.OMNewInstall:
                            title = "Managed Workplace™ - Onsite Manager Setup";
                            break;

                        case OMInstallUI.OMInstallManagerType.OMManualUpgrade:
                            title = "Managed Workplace™ - Onsite Manager Upgrade";
                            break;
                        case OMInstallUI.OMInstallManagerType.OMApplianceInstall:
                            title = "Managed Workplace™ - Onsite Manager OMAppliance Setup";
                            break;

                        case OMInstallUI.OMInstallManagerType.OMConfiguration:
                        case OMInstallUI.OMInstallManagerType.OMRegistration:
                            title = "Managed Workplace™ - Onsite Manager Configuration";
                            break;

                        default:
                            break;
                    }
                }

                return title;
            }
        }

        /// <summary>
        /// The appliance type adds a localized suffix to the product title. The result is cached
        /// per instance.
        /// </summary>
        public string TitleOM
        {
            get
            {
                if (string.IsNullOrEmpty(titleOM))
                {
                    if (currentType == OMInstallUI.OMInstallManagerType.OMApplianceInstall)
                        titleOM = "MIDALIN Managed Workplace 11.2.0 - Onsite Manager " 
                            + _resourceManager.GetString("IDS_Appliance"); 
                    else
                        titleOM = "MIDALIN Managed Workplace 11.2.0 - Onsite Manager";
                }

                return titleOM;
            }
        }

        /// <summary>
        /// The getter asks a new SQL Express component for its destination folder and caches the
        /// answer. The setter writes the folder into the SQL Express preference setting.
        /// </summary>
        public string DestinationFolder_SqlExpress
        {
            get
            {
                if (string.IsNullOrEmpty(destinationFolder_sqlExpress))
                {
                    ComponentSqlExpress component = new ComponentSqlExpress(PreferenceProvider, SupportProvider);
                    destinationFolder_sqlExpress = component.GetDestinationFolder();
                }

                return destinationFolder_sqlExpress;
            }

            set
            {
                PreferenceProvider.SaveSettingValue(
                    EComponentProductName.SQLExpress,
                    LANRITOR.Common.OMInstall.EComponentSettingName.DestinationFolder,
                    value);
            }
        }

        public string DestinationFolder_OM
        {
            get
            {
                if (string.IsNullOrEmpty(destinationFolder_om))
                {
                    ComponentOnsiteManager component = new ComponentOnsiteManager(PreferenceProvider, SupportProvider);
                    destinationFolder_om = component.GetDestinationFolder();
                }

                return destinationFolder_om;
            }

            set
            {
                PreferenceProvider.SaveSettingValue(
                    EComponentProductName.OnsiteManager,
                    LANRITOR.Common.OMInstall.EComponentSettingName.DestinationFolder,
                    value);
            }
        }

        /// <summary>
        /// Queried again on every read. The manageability flag returned by the check is not used
        /// here.
        /// </summary>
        public bool IsSQLInstalled
        {
            get
            {
                bool IsManageable = true;
                return RequiredComponentsCommon.IsSQLExpressInstalled(out IsManageable);
            }
        }

        /// <summary>
        /// The getter combines the MBSA preference with detection. The setter only switches the
        /// auto-install preference.
        /// </summary>
        public bool NeedToInstallMBSA
        {
            get
            {
                return
                    PreferenceProvider.IsAutoInstallEnabled(EComponentProductName.MBSA)
                    && !IsMBSAInstalled;
            }
            set
            {
                PreferenceProvider.EnableAutoInstall(EComponentProductName.MBSA, value);
            }
        }

        public bool IsMBSAInstalled
        {
            get
            {
                return ComponentMBSA.IsMBSAOK();
            }
        }

        /// <summary>
        /// The getter combines the SQL Management Studio preference with detection. The setter only
        /// switches the auto-install preference.
        /// </summary>
        public bool NeedToInstallSQLTools
        {
            get
            {
                return
                    PreferenceProvider.IsAutoInstallEnabled(EComponentProductName.SQLExpressManagementStudio)
                    && !IsSQLToolsInstalled;
            }
            set
            {
                PreferenceProvider.EnableAutoInstall(EComponentProductName.SQLExpressManagementStudio, value);
            }
        }

        public bool IsSQLToolsInstalled
        {
            get
            {
                return RequiredComponentsCommon.IsSQLExpressManagementStudioOK();
            }

        }

        /// <summary>
        /// Refilled whenever empty. A silent new install takes the account from preferences, and an
        /// interactive new install uses the default account. Upgrade, configuration and
        /// registration use the existing service account, falling back to the default. Appliance
        /// installs leave it empty.
        /// </summary>
        public string MWServiceUserName
        {
            get
            {
                if (string.IsNullOrEmpty(mwServiceUserName))
                {
                    switch (currentType)
                    {
                        case OMInstallUI.OMInstallManagerType.OMNewInstall:
                            if (IsSilentOMNewInstall)
                            {
                                mwServiceUserName = PreferenceProvider.GetSettingValue(
                                    EComponentProductName.OnsiteManager,
                                    LANRITOR.Common.OMInstall.EComponentSettingName.OMServiceAccount);
                            }
                            else
                            {
                                mwServiceUserName = GetDefaultMWServiceAccountName();
                            }
                            break;
                        case OMInstallUI.OMInstallManagerType.OMManualUpgrade:
                        case OMInstallUI.OMInstallManagerType.OMConfiguration:
                        case OMInstallUI.OMInstallManagerType.OMRegistration:
                            mwServiceUserName = MWServiceAccount.GetServiceAccountUserName();
                            if (string.IsNullOrEmpty(mwServiceUserName))
                            {
                                mwServiceUserName = GetDefaultMWServiceAccountName();
                            }
                            else
                            {
                                //remove the prefix '.\'
                                mwServiceUserName = mwServiceUserName.TrimStart('.', '\\');

                            }
                            break;
                    }
                }

                return mwServiceUserName;
            }

            set { mwServiceUserName = value; }
        }

        /// <summary>
        /// Only a silent new install loads the password from preferences. Other types keep whatever
        /// a caller set.
        /// </summary>
        public string MWServicePassword
        {
            get
            {
                if (string.IsNullOrEmpty(mwServicePwd) && 
                    currentType == OMInstallUI.OMInstallManagerType.OMNewInstall
                    && IsSilentOMNewInstall)
                {
                    mwServicePwd = PreferenceProvider.GetSettingValue(
                        EComponentProductName.OnsiteManager,
                        LANRITOR.Common.OMInstall.EComponentSettingName.OMServicePassword);
                }

                return mwServicePwd;
            }

            set { mwServicePwd = value; }
        }

        /// <summary>
        /// Only a new install loads the customer GUID from preferences. Other types use what
        /// callers set.
        /// </summary>
        public string CustomerGuid
        {
            get
            {
                if (string.IsNullOrEmpty(customerGuid) &&
                    currentType == OMInstallUI.OMInstallManagerType.OMNewInstall)
                {
                    customerGuid = PreferenceProvider.GetSettingValue(
                        EComponentProductName.OnsiteManager,
                        LANRITOR.Common.OMInstall.EComponentSettingName.CustomerGuid);
                }

                return customerGuid;
            }

            set 
            { 
                customerGuid = value; 
            }
        }

        /// <summary>
        /// Loads the URL on first use from a source that depends on the install type, then makes
        /// sure it ends with the web-service page. For example, a URL ending in "/SCMessaging"
        /// becomes ".../SCMessaging/ScWebServices.asmx", while one already ending in that page, in
        /// any case, is left as it is.
        /// </summary>
        public string SCMessagingUrl
        {
            get
            {
                if (string.IsNullOrEmpty(scMessagingUrl))
                {
                    switch(currentType)
                    {
                        case OMInstallUI.OMInstallManagerType.OMNewInstall:
                        case OMInstallUI.OMInstallManagerType.OMApplianceInstall:
                            scMessagingUrl = PreferenceProvider.SCMessagingUrl;
                            break;

                        case OMInstallUI.OMInstallManagerType.OMManualUpgrade:
                            // for Manual Upgrade, get SCMessagingUrl from the existing config file first.
                            // If it is not available, get it from the registry SOFTWARE\QuaveNo\Managed Workplace\Onsite Manager TargetSCMessagingUrl.
                            string lanritorInstallPath = LANRITOR.Common.Utils.GetOMInstallPath();
                            // If the existing OM config file is found, its URL is also saved to
                            // the registry, so a later run can use it after that file is gone.
                            string mwExpertSystemConfigPath = Path.Combine(lanritorInstallPath, "bin\\MWExpertSystem.exe.config");
                            if (File.Exists(mwExpertSystemConfigPath))
                            {
                                scMessagingUrl = ConfigurationHelper.GetSCMessagingURLFromMWExpertSystemConfig();
                                LANRITOR.Common.Utils.WriteRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager", "TargetSCMessagingUrl", scMessagingUrl);
                            }
                            else
                            {
                                scMessagingUrl = Utils.ReadRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager", "TargetSCMessagingUrl");
                            }
                            break;

                        case OMInstallUI.OMInstallManagerType.OMConfiguration:
                        case OMInstallUI.OMInstallManagerType.OMRegistration:
                            scMessagingUrl = ConfigurationHelper.GetSCMessagingURLFromMWExpertSystemConfig();
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(scMessagingUrl))
                {
                    if (!scMessagingUrl.ToLower().EndsWith("/scwebservices.asmx"))
                    {
                        scMessagingUrl = scMessagingUrl + "/ScWebServices.asmx";
                    }
                }

                return scMessagingUrl;
            }

            // The change flag compares the trimmed old and new values case-insensitively. The
            // stored value has the page suffix added, so setting the same short URL twice still
            // counts as a change. The normalized URL is also copied into the preferences.
            set
            {
                if (scMessagingUrl == null || !scMessagingUrl.Trim().Equals(value.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    isSCMessagingUrlChanged = true;
                }
                else
                {
                    isSCMessagingUrlChanged = false;
                }
                scMessagingUrl = value;

                if (!string.IsNullOrEmpty(scMessagingUrl))
                {
                    if (!scMessagingUrl.ToLower().EndsWith("/scwebservices.asmx"))
                    {
                        scMessagingUrl = scMessagingUrl + "/ScWebServices.asmx";
                    }
                }
                PreferenceProvider.SCMessagingUrl = scMessagingUrl;
            }
        }

        /// <summary>
        /// The getter reloads the saved proxy settings on every read and copies them into the four
        /// proxy properties when a proxy is enabled. The setter builds a new configuration from
        /// those properties, so they must be assigned before UseProxy is set to true. It then makes
        /// sure the product registry key exists and saves. Errors are logged and swallowed.
        /// </summary>
        public bool UseProxy
        {
            get
            {
                proxyConfig.LoadSettings();
                if (proxyConfig.EnableProxy)
                {
                    ProxyAuthenticationMode = proxyConfig.AuthenticationType;
                    ProxyServerAddress = proxyConfig.ServerAddress;
                    ProxyAuthenticationUsername = proxyConfig.UserName;
                    ProxyAuthenticationPassword = proxyConfig.Password;
                }
                return proxyConfig.EnableProxy;
            }
            set
            {
                try
                {
                    this.proxyConfig = new ProxyConfiguration();
                    proxyConfig.EnableProxy = value;
                    if (proxyConfig.EnableProxy)
                    {
                        proxyConfig.AuthenticationType = ProxyAuthenticationMode;
                        proxyConfig.ServerAddress = ProxyServerAddress;
                        proxyConfig.UserName = ProxyAuthenticationUsername;
                        proxyConfig.Password = ProxyAuthenticationPassword;
                        LANRITOR.Setup.SetupLog.Info("ServerAddress = " + ProxyServerAddress);
                        LANRITOR.Setup.SetupLog.Info("AuthenticationType = " + ProxyAuthenticationMode.ToString());
                        LANRITOR.Setup.SetupLog.Info("UserName = " + ProxyAuthenticationUsername);
                    }

                    string SubKeyName = @"Software\QuaveNo\Managed Workplace";
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode(SubKeyName), false);
                    if (key == null)
                    {
                        key = Registry.LocalMachine.CreateSubKey(Utils.RegistryRedirectionFor64bitMode(SubKeyName));
                    }
                    // At this point, we should have a key (opened or new)
                    if (key != null)
                    {
                        key.Close();
                        proxyConfig.PersistSettings();
                    }
                }
                catch (Exception e)
                {
                    LANRITOR.Setup.SetupLog.Fatal("UseProxy exception:" + e.ToString());
                }
            }
        }

        public string ProxyServerAddress { get; set; }

        public System.Net.AuthenticationSchemes ProxyAuthenticationMode { get; set; }

        public string ProxyAuthenticationUsername { get; set; }

        public string ProxyAuthenticationPassword { get; set; }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the service center is queried when nothing is
        /// cached and a URL is known, or when something is cached and the URL has changed. The
        /// connection probe runs only once; IsCommunicationOK already stores scInfo, and a
        /// successful probe is followed by a second fetch here.
        /// </summary>
        public SCInfo GetSCInfo()
        {
            if (scInfo == null && !string.IsNullOrEmpty(SCMessagingUrl) || (scInfo != null && isSCMessagingUrlChanged == true))
            {
                if (isCommunicationOK == null)
                {
                    IsCommunicationOK(SCMessagingUrl, out friendlyError);
                }
                if (isCommunicationOK != null && (bool)isCommunicationOK)
                {
                    try
                    {
                        SetupAdminProxy adminProxy = new SetupAdminProxy(SCMessagingUrl);
                        scInfo = adminProxy.GetInstallerService().GetSCInfo();
                    }
                    catch (Exception e)
                    {
                        LANRITOR.Setup.SetupLog.Fatal("GetSCInfo() Exception: " + e.Message);
                    }
                }
            }

            return scInfo;
        }

        /// <summary>
        /// The getter asks the service center only while hosting is unknown, and it may still
        /// return null. The setter also stores the value in the preferences.
        /// </summary>
        public bool? IsHosted
        {
            get
            {
                if (isHosted == null)
                {
                    scInfo = GetSCInfo();
                    if (scInfo != null)
                    {
                        isHosted = scInfo.IsHosted;
                    }
                    else
                    {
                        isHosted = null;
                    }
                }

                return isHosted;
            }

            set
            {
                isHosted = value;
                PreferenceProvider.IsHosted = (bool)isHosted;
            }
        }

        /// <summary>
        /// Refilled whenever empty. New and appliance installs use the preference value only for
        /// packages downloaded from the service center. The other types read the database first and
        /// fall back to preferences. When the service center says the site is not hosted, the name
        /// becomes "Default". Reading IsHosted here may contact the service center.
        /// </summary>
        public string VarDomainName
        {
            get
            {
                if (string.IsNullOrEmpty(scVarDomainName))
                {
                    switch (currentType)
                    {
                        case OMInstallUI.OMInstallManagerType.OMNewInstall:
                        case OMInstallUI.OMInstallManagerType.OMApplianceInstall:
                            if (PreferenceProvider.IsDownloadedFromSC)
                            {
                                scVarDomainName = PreferenceProvider.VarDomainName;
                            }
                            else
                            {
                                scVarDomainName = string.Empty;
                            }

                            break;
                        case OMInstallUI.OMInstallManagerType.OMManualUpgrade:
                        case OMInstallUI.OMInstallManagerType.OMConfiguration:
                        case OMInstallUI.OMInstallManagerType.OMRegistration:
                            ConfigureOM configureOm = new ConfigureOM();
                            scVarDomainName = configureOm.GetVarDomainNameFromDB(); // first get var domain name from DB. bug #30813 Manual upgrading OM 2.0 - 4.0/11.0

                            if (string.IsNullOrEmpty(scVarDomainName))
                            {
                                scVarDomainName = PreferenceProvider.VarDomainName;
                            }
                            break;
                    }

                    if (IsHosted != null)
                    {
                        if (!((bool)IsHosted))
                        {
                            // bug #23451 
                            scVarDomainName = "Default";
                        }
                    }
                }

                return scVarDomainName;
            }

            set
            {
                scVarDomainName = value;
                PreferenceProvider.VarDomainName = scVarDomainName;
            }
        }

        public bool IsDownloadedFromSC
        {
            get
            {
                return PreferenceProvider.IsDownloadedFromSC;
            }
        }

        /// <summary>
        /// The VAR domain cannot be edited when the package came from the service center or when
        /// the type is registration only.
        /// </summary>
        public bool VarDomainReadOnly
        {
            get
            {
                if (IsDownloadedFromSC || currentType == OMInstallUI.OMInstallManagerType.OMRegistration)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The preference text is converted with Convert.ToBoolean, which gives false for null. The
        /// setter stores "True" or "False".
        /// </summary>
        public bool AutoScanLocalSubnet
        {
            get
            {
                return Convert.ToBoolean(
                    PreferenceProvider.GetSettingValue(
                    EComponentProductName.OnsiteManager,
                    LANRITOR.Common.OMInstall.EComponentSettingName.AutoScanLocalSubnet));
            }

            set
            {
                PreferenceProvider.SaveSettingValue(
                    EComponentProductName.OnsiteManager,
                    LANRITOR.Common.OMInstall.EComponentSettingName.AutoScanLocalSubnet,
                    value.ToString());
            }
        }

        public bool AutoRebootAfterInstallation
        {
            get 
            { 
                return autoRebootAfterInstallation; 
            }
            set 
            { 
                autoRebootAfterInstallation = value; 
            }
        }

        /// <summary>
        /// Uses the same test as the completed event's RebootPending: the registry flag or the
        /// static reboot flag.
        /// </summary>
        public bool NeedToReboot
        {
            get
            {
                return (IsRebootPendingFromDotNetInstallation || IsMachineUnderRebootPending);
            }
        }
        
        public static void Reboot()
        {
            global::MWInstallManager.Install.RebootMachine();
            
        }

        /// <summary>
        /// Decided once from the install type on first read unless a caller has set it. New
        /// install, manual upgrade and configuration save the URL; appliance and registration do
        /// not.
        /// </summary>
        public bool NeedToSaveUrlToConfigFile
        {
            get
            {
                if (needToSaveUrlToConfigFile == null)
                {
                    switch (currentType)
                    {
                        case OMInstallUI.OMInstallManagerType.OMNewInstall:
                        case OMInstallUI.OMInstallManagerType.OMManualUpgrade:
                        case OMInstallUI.OMInstallManagerType.OMConfiguration:
                            needToSaveUrlToConfigFile = true;
                            break;

                        case OMInstallUI.OMInstallManagerType.OMApplianceInstall:
                        case OMInstallUI.OMInstallManagerType.OMRegistration:
                            needToSaveUrlToConfigFile = false;
                            break;

                        default:
                            break;
                    }
                }

                return (bool)needToSaveUrlToConfigFile;
            }

            set
            {
                needToSaveUrlToConfigFile = value;
            }
        }

        public bool NeedToRunDBUpgradeForMigration { get; set; }

        /// <summary>
        /// Adds up the component times on first read, or on any read while the sum is still zero.
        /// For that reason GenerateMWComponentList must run first. The log shows whole minutes by
        /// integer division, so 150 s logs as 2.
        /// </summary>
        public int TotalRequiredTimeInSeconds
        {
            get
            {
                if (totalRequiredTimeInSeconds == 0)
                {
                    foreach (MWComponent component in components)
                    {
                        totalRequiredTimeInSeconds += component.GetRequiredTimeInSeconds();
                    }
                    LANRITOR.Setup.SetupLog.Info(string.Format("Total required time: {0} minutes", totalRequiredTimeInSeconds / 60));
                }

                return totalRequiredTimeInSeconds;
            }
            set { totalRequiredTimeInSeconds = value; }
        }

        public int CurrentTotal { get; set; }

        protected void OnInstallStartedEvent()
        {
            // We have an installstarted event subscriber so raise the event
            if (InstallStartedEvent != null)
            {
                InstallStartedEventArgs e = new InstallStartedEventArgs();
                e.TotalSeconds = TotalRequiredTimeInSeconds;
                InstallStartedEvent(this, e);
            }
        }

        /// <summary>
        /// RebootPending uses the same test as NeedToReboot. When the overall result is success but
        /// GPMC failed, the GPMC error replaces the message, so the user still learns of it.
        /// </summary>
        protected void OnInstallCompletedEvent()
        {
            // We have an installcompleted event subscriber so raise the event
            if (InstallCompletedEvent != null)
            {
                InstallCompletedEventArgs e = new InstallCompletedEventArgs();
                e.InstallSucceeded = this.Succeeded;
                e.FriendlyError = FriendlyError;
                e.RebootPending = (IsRebootPendingFromDotNetInstallation || IsMachineUnderRebootPending);
                e.WSManRebootPending = WSManRebootPending;

                if (GpmcInstallFailed && this.Succeeded) // Bug #37179 - GPMC is not integral part of install
                {
                    e.FriendlyError = GpmcInstallErrorMessage;
                }

                InstallCompletedEvent(this, e);
            }
        }

        protected void OnInstallStatusChangedEvent()
        {
            // We have an installstatus changed event subscriber so raise the event
            if (InstallStatusChangedEvent != null)
            {
                InstallStatusChangedEventArgs e = new InstallStatusChangedEventArgs();
                e.CurrentStatus = CurrentStatus;
                e.CurrentTotalSeconds = CurrentTotal;
                InstallStatusChangedEvent(this, e);
            }
        }

        protected void OnRegisterCompletedEvent()
        {
            // We have an register event subscriber so raise the event
            if (RegisterCompletedEvent != null)
            {
                RegisterCompletedEventArgs e = new RegisterCompletedEventArgs();
                e.Succeeded = this.Succeeded;
                e.FriendlyError = FriendlyError;
                RegisterCompletedEvent(this, e);
            }
        }


        /// <summary>
        /// Gathers every problem that blocks installation into one message, each part preceded by a
        /// blank line, and returns false if any was found. The SQL checks form one else-if chain,
        /// so at most one SQL message appears. An installed OM of unknown version is only logged
        /// and does not block.
        /// </summary>
        public bool OnStartupValidationFatal(out string notOkError)
        {
            notOkError = "";
            bool ok = true;
            StringBuilder sb = new StringBuilder();

            bool IsSQLInstanceManageable = false;
            bool isSQLExpressInstalled = RequiredComponentsCommon.IsSQLExpressInstalled(out IsSQLInstanceManageable);
            // A SQL Express instance that is installed but not manageable is reported with its
            // service name, built as "MSSQL$" plus the default instance name.
            if (isSQLExpressInstalled && !IsSQLInstanceManageable)
            {
                // { 1 } is not running. You must start the service with Windows Computer Management or SQL EXpress Configuration Manager.
                sb.Append(Environment.NewLine);
                sb.Append(Environment.NewLine);
                sb.Append(string.Format(_resourceManager.GetString("IDS_UnableToSQLExpressStartService"), "MSSQL$" + RequiredComponentsCommon.OMDefaultSQLInstanceName));
                ok = false;
            }
            else if (isSQLExpressInstalled && !RequiredComponentsCommon.IsSQLExpressVersionOK())
            {
                sb.Append(Environment.NewLine);
                sb.Append(Environment.NewLine);
                sb.Append(string.Format(_resourceManager.GetString("IDS_CheckKBMigrateOMFromPortal"), MWInstallManager.OMInstall.OmInstallManager.KBTitleMigrateOM));
                LANRITOR.Setup.SetupLog.Fatal(string.Format("The Onsite Manager installer has detected a version of SQL Express that is not supported. Please check the Knowledge Base article \"{0}\" in Partner Portal.", MWInstallManager.OMInstall.OmInstallManager.KBTitleMigrateOM));
                ok = false;
            }
            else if (isSQLExpressInstalled && !MWDataExist)
            {
                // bug #28019 - Check if all the required database files exist
                string dataPath = string.Empty;

                // SQL Express is present but MWData cannot be opened. If the database files are
                // still in the master database's folder, that folder is reported.
                if (DoesMWDataDBFileExist(out dataPath))
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(Environment.NewLine);
                    sb.Append(string.Format(_resourceManager.GetString("IDS_DetectedMWDataDatabaseFiles"), dataPath));
                    ok = false;
                }
            }
            else if (!isSQLExpressInstalled && !RequiredComponentsCommon.IsOSVersionOKForSQL2014Express())
            {
                sb.Append(Environment.NewLine);
                sb.Append(Environment.NewLine);
                
                string sqlServerName = "Microsoft SQL Server 2014 Express";

                sb.Append(string.Format(
                    OMInstallUI.Assets.ResourceWrapper.MasterPageResourceManager.GetString("SQLExpressOSRequirement"), 
                    sqlServerName));
                ok = false;
            }

            // The local-administrator check is made only on machines outside a domain.
            if (!OmInstallManager.IsDomainMachine && !OmInstallManager.IsLocalAdministrator())
            {
                sb.Append(Environment.NewLine);
                sb.Append(Environment.NewLine);
                sb.Append(_resourceManager.GetString("IDS_NotLocalAdmin"));
                ok = false;
            }

            if (!OSVersionHelper.IsSupportedOsForOM())
            {
                sb.Append(Environment.NewLine);
                sb.Append(Environment.NewLine);
                sb.Append(string.Format(_resourceManager.GetString("IDS_NotSupportedOsForOM"), OnsiteManagerProductTitle));
                ok = false;
            }

            // For an installed OM, a disabled service blocks first. After that come this version
            // already installed, a newer version, and one older than the minimum migration
            // version, in that order.
            if (IsOMInstalled)
            {
                // Refer to bug #25990 - Don’t allow install if MWExpertSvc is disabled
                if (IsServiceDisabled_MWExpertSystem)
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(Environment.NewLine);
                    sb.Append("MWExpertSystem");
                    sb.Append(_resourceManager.GetString("IDS_ServiceIsDisabled"));
                    ok = false;
                }
                else if (IsServiceDisabled_OMNetworkService)
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(Environment.NewLine);
                    sb.Append("OMNetworkService");
                    sb.Append(_resourceManager.GetString("IDS_ServiceIsDisabled"));
                    ok = false;
                }
                else if (IsThisOMInstalled)//OM is installed
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(Environment.NewLine);
                    sb.Append(_resourceManager.GetString("IDS_OMIsCurrentlyInstalled"));
                    ok = false;
                }
                else if (IsNewerOM) // if the found version is greater that our running version
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(Environment.NewLine);
                    sb.Append(_resourceManager.GetString("IDS_NewerOMFound"));
                    ok = false;
                }
                else if (IsObsoleteOM)// if the found version is older that our minimum migration version
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(Environment.NewLine);
                    sb.AppendFormat(_resourceManager.GetString("IDS_ObsoleteOMFound"), "MW2011 (6.2.0)", OnsiteManagerProductTitle);
                    ok = false;
                }
                else // OM with unknown version
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(Environment.NewLine);
                    sb.Append(_resourceManager.GetString("IDS_DetectedACorruptedOM"));
                    // Logs everything gathered so far, including any earlier messages, as a
                    // warning.
                    LANRITOR.Setup.SetupLog.Warn(sb.ToString());
                    // only a warning: ok keeps what the checks above found
                }
            }

            if (IsDMInstalled) // Is OM eComms Installed?
            {
                sb.Append(Environment.NewLine);
                sb.Append(Environment.NewLine);
                sb.Append(_resourceManager.GetString("IDS_DMInstalled"));
                ok = false;
            }

            if (OmInstallManager.IsOMAppliance)
            {
                if (!IsThisOMInstalled)
                {
                    if (IsOMInstalled)
                    {
                        sb.Append(Environment.NewLine);
                        sb.Append(Environment.NewLine);
                        sb.Append(_resourceManager.GetString("IDS_OMInstalledForAppliance"));
                        ok = false;
                    }
                    else if (MWDataExist)
                    {
                        sb.Append(Environment.NewLine);
                        sb.Append(Environment.NewLine);
                        sb.Append(_resourceManager.GetString("IDS_OMDBExistForAppliance"));
                        ok = false;
                    }
                }
            }
            else
            {
                Version existingVersion;
                //If old OM is installed
                bool detected = OmInstallManager.IsOMMigration(out existingVersion);
                // An orphaned MWData database blocks non-appliance installs when its version has
                // no upgrade path and is not the running version.
                if (detected && !IsSupportedOmDBUpgrade(existingVersion) && existingVersion != VersioningControl.GetCurrentRunningAssemblyFileVersion())
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(Environment.NewLine);

                    sb.Append(string.Format(_resourceManager.GetString("IDS_DetectedMWDataNotSupported"), existingVersion.ToString()));
                    ok = false;
                }
            }

            if (!ok)
            {
                notOkError = sb.ToString();
            }

            return ok;
        }


        /// <summary>
        /// Gathers non-blocking warnings. Domain-administrator rights are checked for new installs
        /// and configuration on domain members. Memory and CPU speed are checked for new and
        /// appliance installs.
        /// </summary>
        public bool OnStartupValidationWarning(out string notOkWarning)
        {
            notOkWarning = "";
            bool ok = true;
            StringBuilder sb = new StringBuilder();

            if (currentType == OMInstallUI.OMInstallManagerType.OMNewInstall ||
                currentType == OMInstallUI.OMInstallManagerType.OMConfiguration)
            {
                // Do the following checking for new install/upgrade only because this is the machine 
                // which the new OM sites will be created on.
                if (OmInstallManager.IsDomainMachine && !OmInstallManager.IsDomainAdministrator())
                {
                    sb.AppendFormat(_resourceManager.GetString("IDS_NotDomainAdmin"),
                        Environment.GetEnvironmentVariable("USERDOMAIN"));
                    ok = false;
                }
            }

            if (currentType == OMInstallUI.OMInstallManagerType.OMNewInstall ||
                currentType == OMInstallUI.OMInstallManagerType.OMApplianceInstall)
            {
                string availableMemory = "";
                string availableSpeed = "";
                // If memory fails, the clock check is skipped by the || operator. availableSpeed
                // then stays empty, and only the memory size is logged.
                if (!IsMemoryOK(out availableMemory) || !IsClockSpeedOK(out availableSpeed))
                {
                    LANRITOR.Setup.SetupLog.Warn(string.Format("Total Physical Memory: {0} GB.", availableMemory));
                    if(!string.IsNullOrEmpty(availableSpeed))
                    {
                        LANRITOR.Setup.SetupLog.Warn(string.Format("Max Clock Speed: {0} GHz.", availableSpeed));
                    }
                 
                    if (sb.Length > 0)
                    {
                        sb.Append(Environment.NewLine);
                        sb.Append(Environment.NewLine);
                    }

                    sb.AppendFormat(_resourceManager.GetString("IDS_NotOKSystemRequirement"),
                        Environment.GetEnvironmentVariable("USERDOMAIN"));
                    ok = false;
                }
            }

            if (!ok)
            {
                notOkWarning = sb.ToString();
            }

            return ok;
        }

        /// <summary>
        /// Returns true when MWData exists without an installed OM and its version is either the
        /// running version or has an upgrade path. The question text for the UI is set in both
        /// cases.
        /// </summary>
        public bool OnStartupHandleExistingMWDataDB(out string yesNoQuestion)
        {
            yesNoQuestion = "";
            bool needRunDBUpgrade = false;

            Version existingVersion;
            bool detected = OmInstallManager.IsOMMigration(out existingVersion);
            if (detected && existingVersion == VersioningControl.GetCurrentRunningAssemblyFileVersion())
            {
                yesNoQuestion = string.Format(_resourceManager.GetString("IDS_DetectedMWDataSupportedSameVersion"), existingVersion.ToString());
                LANRITOR.Setup.SetupLog.Info(yesNoQuestion);
                needRunDBUpgrade = true;
            }
            else if (detected && IsSupportedOmDBUpgrade(existingVersion))
            {
                yesNoQuestion = string.Format(_resourceManager.GetString("IDS_DetectedMWDataSupported"), existingVersion.ToString());
                LANRITOR.Setup.SetupLog.Info(yesNoQuestion);
                needRunDBUpgrade = true;
            }

            return needRunDBUpgrade;
        }

        /// <summary>
        /// Returns false only when SQL Management Studio is in the component list and the OS fails
        /// the SQL 2014 Express check.
        /// </summary>
        public bool OnStartupValidateOSVersionForSQLExpressManagedStudio()
        {
            bool ok = true;
            this.GenerateMWComponentList();
            foreach (MWComponent component in components)
            {
                if (component.GetType() == typeof(ComponentSqlStudio))
                {
                    if (!RequiredComponentsCommon.IsOSVersionOKForSQL2014Express())
                    {
                        ok = false;
                    }
                    break;
                }
            }

            return ok;
        }

        /// <summary>
        /// Components without a destination folder are skipped. An empty folder is reported by
        /// product name, and a folder whose root is missing or not a ready drive is reported by
        /// path. A relative path such as "folder" has an empty root and fails. The result is true
        /// only when nothing was reported.
        /// </summary>
        public bool OnStartupValidateDestinationPath(out string notOkError)
        {
            notOkError = "";
            StringBuilder msg = new StringBuilder();
            this.GenerateMWComponentList();
            foreach (MWComponent component in components)
            {
                string destinationPath = component.GetDestinationFolder();
                if (destinationPath != null)
                {
                    if (destinationPath.Length == 0)
                    {
                        msg.Append(Environment.NewLine);
                        msg.AppendFormat(_resourceManager.GetString("IDS_InvalidPath"), component.GetProductName());
                    }
                    else
                    {
                        string driveLetter = Path.GetPathRoot(destinationPath);

                        // The user might provide a path like genericdirectory without a drivelatter
                        if (String.IsNullOrEmpty(driveLetter) || !IsPathDriveLetterValid(driveLetter))
                        {
                            msg.Append(Environment.NewLine);
                            msg.AppendFormat(_resourceManager.GetString("IDS_InvalidPath"), destinationPath);
                        }
                    }
                }
            }

            notOkError = msg.ToString();
            return notOkError.Length == 0;
        }

        /// <summary>
        /// For each ready drive, free space is converted to whole gigabytes by integer division, so
        /// 5.9 GB free counts as 5. The drive fails when its components need more than that. Errors
        /// on one drive are logged and the other drives are still checked. The message starts with
        /// a header line followed by one line per failing drive.
        /// </summary>
        public bool IsDiskSpaceOK_Warning(out string notOkError)
        {
            bool ok = true;
            notOkError = "";

            StringBuilder sb = new StringBuilder();

            try
            {
                sb = sb.Append(_resourceManager.GetString("IDS_EnoughSpaceMustAvailable"));

                double totalRequiredDiskSpaceFromComponents = 0;
                foreach (DriveInfo di in DriveInfo.GetDrives())
                {
                    try
                    {
                        if (di.IsReady)
                        {
                            long availableSpaceInGB = di.AvailableFreeSpace;
                            availableSpaceInGB = availableSpaceInGB / 1024 / 1024 / 1024;

                            totalRequiredDiskSpaceFromComponents = GetTotalRequiredDiskSpace(di.Name);

                            if (totalRequiredDiskSpaceFromComponents > 0 && totalRequiredDiskSpaceFromComponents > Convert.ToDouble(availableSpaceInGB))
                            {
                                sb = sb.Append(Environment.NewLine);
                                sb = sb.AppendFormat(_resourceManager.GetString("IDS_DiskSpaceNotOK"),
                                    di.Name,
                                    string.Format("{0:N1}", totalRequiredDiskSpaceFromComponents.ToString()),
                                    string.Format("{0:N1}", availableSpaceInGB.ToString())
                                    );
                                ok = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LANRITOR.Setup.SetupLog.Warn("foreach AvailableFreeSpace() waringing: " + ex);
                        if (di != null)
                        {
                            LANRITOR.Setup.SetupLog.Warn("AvailableFreeSpace() drive name: " + di.Name);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LANRITOR.Setup.SetupLog.Warn("AvailableFreeSpace() waringing: " + e);
            }

            if (!ok)
            {
                notOkError = sb.ToString();
            }

            return ok;
        }

        public bool IsSCMessagingURLValid(string scMessagingUrl, out string friendlyError)
        {
            bool isValid = true;
            friendlyError = "";

            // IndexOf returns -1 when "/SCMessaging" is absent and 0 when the URL starts with it,
            // so only those URLs are probed. A URL containing it after the start is accepted
            // without contacting the service center.
            if (scMessagingUrl.IndexOf("/SCMessaging", StringComparison.OrdinalIgnoreCase) <= 0) // Bug #37113 The failed Communicate to SC issue will impact existing OM upgrade user.
            {
                if (!IsCommunicationOK(scMessagingUrl, out friendlyError))
                {
                    LANRITOR.Setup.SetupLog.Fatal(string.Format("Failed to communicate to Service Center - {0}.", friendlyError));
                    isValid = false;
                    // The probe's error text is logged, then replaced by the localized message
                    // with format examples.
                    friendlyError = _resourceManager.GetString("IDS_InvalidSCMessagingUrlWithExample")
                    + Environment.NewLine + "http://www.example.com/SCMessaging"
                    + Environment.NewLine + "https://203.0.113.30/SCMessaging";
                }
            }

            return isValid;
        }

        public bool IsMWServiceUserNameValid(string userName)
        {
            string sError;
            string DomainRole = "";
            bool isDomainMachine = OMEnvironment.IsPartOfDomain(ref DomainRole, out sError);

            bool isValid = true;
            if (!isDomainMachine)
            {
                string[] account = userName.Split('\\');
                if (account.Length == 2) // we've got machine\user -- or we've got .\user
                {
                    if (account[0] != "."
                        && !account[0].Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                        )
                    {
                        isValid = false;
                        LANRITOR.Setup.SetupLog.Fatal("A domain account is now allowed on a workgroup machine.");
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Strength is checked only on workgroup machines when the account does not exist yet. In
        /// that case the recommendation line is appended to friendlyError whether or not the check
        /// passed.
        /// </summary>
        public bool IsMWServicePasswordValid(string password, string username, out string friendlyError)
        {
            bool IsStrong = true;
            friendlyError = "";
            if (!IsDomainMachine && !MWServiceAccount.DoesMWServiceAccountExist(username))
            {
                IsStrong = IsStrongPassword(password, out friendlyError);
                friendlyError = friendlyError + Environment.NewLine;
                friendlyError = friendlyError + _resourceManager.GetString("IDS_RecommandedStrongPassword");
            }

            return IsStrong;
        }

        /// <summary>
        /// A password shorter than 7 characters fails at once. Otherwise the regex needs a digit, a
        /// lowercase and an uppercase letter, and a character from its special set. If the regex
        /// fails, the fallback checks run in order: a special character from a different set, then
        /// an uppercase letter, a lowercase letter and a digit using Char methods. Passing them all
        /// still returns true. For example, "Abcdef1~" fails the regex because '~' is not in its
        /// set, but passes the fallback.
        /// </summary>
        private bool IsStrongPassword(string password, out string friendlyError)
        {
            bool IsStrong = true;
            
            friendlyError = "";

            //Length requirements: minimum 7 or more characters. Updated by bug #23437
            if (password.Length < 7)
            {
                friendlyError = _resourceManager.GetString("IDS_PasswordInvalidLength");
                IsStrong = false;
                return IsStrong;
            }

            //#########  LEGEND  #########  
            //(?=.*\\d)     //must contain at least one digit 
            //(?=.*[a-z])   //must contain at least one lowercase character 
            //(?=.*[A-Z])   //must contain at least one uppercase character 
            //(?=.*[@'#.$;%^&+=!\"()*,-/:<>?]) // must contain at least one special character. 

            string RxPattern = @"^.*(?=.{7,})(?=.*\d)(?=.*[a-z])(?=.*[A-Z])(?=.*[@'#.$;%^&+=!\""()*,-/:<>?]).*$"; // 1 upper, 1 lower, 1 digit, 1 special 
            Regex regex = new Regex(RxPattern);
            if (!regex.IsMatch(password))
            {
                bool isUpper = false;
                bool isLower = false;
                bool isDigit = false;
                string specialChar = @"!@#$%^&~`(-){}_"".'";

                if (password.IndexOfAny(specialChar.ToCharArray()) == -1)
                {
                    friendlyError = _resourceManager.GetString("IDS_PasswordInvalidSpecial");
                    IsStrong = false;
                    return IsStrong;
                }

                foreach (char currentChar in password)
                {
                    if (!isUpper)
                        isUpper = Char.IsUpper(currentChar);
                    if (!isLower)
                        isLower = Char.IsLower(currentChar);
                    if (!isDigit)
                        isDigit = Char.IsNumber(currentChar);
                }

                if (!isUpper)
                {
                    friendlyError = _resourceManager.GetString("IDS_PasswordInvalidUppercase");
                    IsStrong = false;
                    return IsStrong;
                }

                if (!isLower)
                {
                    friendlyError = _resourceManager.GetString("IDS_PasswordInvalidLowercase");
                    IsStrong = false;
                    return IsStrong;
                }

                if (!isDigit)
                {
                    friendlyError = _resourceManager.GetString("IDS_PasswordInvalidNumeric");
                    IsStrong = false;
                    return IsStrong;
                }
            }
            return IsStrong;
        }

        /// <summary>
        /// Probes the service center and, on success, stores scInfo and sets IsHosted, which also
        /// writes it to the preferences. Null service or info, or an exception, sets the cached
        /// probe result to false. An exception message longer than 300 characters is cut to 300
        /// characters plus "..." without the localized prefix. Shorter messages get the prefix.
        /// </summary>
        public bool IsCommunicationOK(string scMessagingUrl, out string friendlyError)
        {
            friendlyError = "";
            isCommunicationOK = true;
            try
            {
                SetupAdminProxy adminProxy = new SetupAdminProxy(scMessagingUrl);
                IOMInstallerServiceV8 omInstallerService = adminProxy.GetInstallerService();
                if (omInstallerService != null)
                {
                    scInfo = omInstallerService.GetSCInfo();
                    if (scInfo != null)
                    {
                        IsHosted = scInfo.IsHosted;
                    }
                    else
                    {
                        LANRITOR.Setup.SetupLog.Fatal("IsCommunicationOK() scInfo is null.");
                        isCommunicationOK = false;
                        friendlyError = _resourceManager.GetString("IDS_FailedToCallSCWcf");
                    }
                }
                else
                {
                    LANRITOR.Setup.SetupLog.Fatal("IsCommunicationOK() omInstallerService is null.");
                    isCommunicationOK = false;
                    friendlyError = _resourceManager.GetString("IDS_FailedToCallSCWcf");
                }
            }
            catch (Exception e)
            {
                var exceptionMessage = e.Message;
                if (exceptionMessage.Length > 300)
                {
                    friendlyError = exceptionMessage.Substring(0, 300);
                    friendlyError = friendlyError + "...";
                }
                else
                {
                    friendlyError = _resourceManager.GetString("IDS_FailedToCallSCWcf") + " - " + e.Message;
                }
                LANRITOR.Setup.SetupLog.Fatal(string.Format("IsCommunicationOK() exception: {0}", e.Message));
                isCommunicationOK = false;
            }

            return (bool)isCommunicationOK;
        }

        /// <summary>
        /// A blank name fails without a message. Otherwise the service center decides, and a call
        /// failure returns false with the exception text.
        /// </summary>
        public bool IsVarDomainNameValid(string domainName, out string friendlyError)
        {
            friendlyError = "";
            bool isValid = true;

            if (string.IsNullOrWhiteSpace(domainName))
            {
                isValid = false;
            }
            else
            {
                try
                {
                    SetupAdminProxy adminProxy = new SetupAdminProxy(this.SCMessagingUrl);
                    isValid = adminProxy.GetInstallerService().IsVarDomainNameValid(domainName);
                }
                catch (Exception e)
                {
                    friendlyError = e.Message;
                    LANRITOR.Setup.SetupLog.Fatal(string.Format("IsVarDomainNameValid() exception: {0}", e.Message));
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// A migration means MWData is reachable while no OM service is installed. In every other
        /// case the version is 0.0.
        /// </summary>
        public static bool IsOMMigration(out Version existingDBVersion)
        {
            existingDBVersion = new Version();
            bool isMigration = false;
            if (!IsOMInstalled && MWDataExist)
            {
                isMigration = true;
                existingDBVersion = ExistMWDataVersion;
            }

            return isMigration;
        }

        private static bool? mwDataExist = null;
        /// <summary>
        /// Tries once per process to open MWData on the local named instance with Windows
        /// authentication. Success means the database exists. Any failure gives false. On success
        /// it also points the shared SQL helper at MWData and caches the version, but only when
        /// both MWConfig values are present; otherwise the cached version is 0.0.
        /// </summary>
        public static bool MWDataExist
        {
            get
            {
                if (mwDataExist == null)
                {
                    mwDataExist = false;

                    SqlConnectionStringBuilder connStrBuilder = new SqlConnectionStringBuilder();
                    connStrBuilder.IntegratedSecurity = true;
                    connStrBuilder.DataSource = @".\LPIMWOMEXPRESS";
                    connStrBuilder.InitialCatalog = "MWData";
                    using (SqlConnection conn = new SqlConnection(connStrBuilder.ConnectionString))
                    {
                        try
                        {
                            conn.Open();
                            mwDataExist = true;

                            if (existMWDataVersion == null)
                            {
                                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(connStrBuilder.ConnectionString, DatabaseType.MWData);

                                string existingVersion = OMCommonDataProvider.GetValueFromMWConfig("VersionNumber");
                                string existingBuild = OMCommonDataProvider.GetValueFromMWConfig("BuildNumber");
                                if (!string.IsNullOrEmpty(existingVersion) && !string.IsNullOrEmpty(existingBuild))
                                {
                                    string versionNumber = existingVersion + "." + existingBuild;
                                    LANRITOR.Setup.SetupLog.Info("ExistMWDataVersion: " + versionNumber);
                                    existMWDataVersion = new Version(versionNumber);
                                }
                                else
                                {
                                    existMWDataVersion = new Version();
                                }
                            }
                        }
                        catch
                        {
                            mwDataExist = false;
                        }
                    }
                }

                return (bool)mwDataExist;
            }
        }

        private static Version existMWDataVersion = null;
        /// <summary>
        /// Built as VersionNumber, then a dot, then BuildNumber from MWConfig, so "1.2.3" and "45"
        /// give 1.2.3.45. If that throws, the value stays null and is tried again on the next read.
        /// Returns null without a query when MWData does not exist.
        /// </summary>
        public static Version ExistMWDataVersion
        {
            get
            {
                if (MWDataExist && existMWDataVersion == null)
                {
                    SqlConnectionStringBuilder connStrBuilder = new SqlConnectionStringBuilder();
                    connStrBuilder.IntegratedSecurity = true;
                    connStrBuilder.DataSource = @".\LPIMWOMEXPRESS";
                    connStrBuilder.InitialCatalog = "MWData";
                    using (SqlConnection conn = new SqlConnection(connStrBuilder.ConnectionString))
                    {
                        try
                        {
                            conn.Open();

                            SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(connStrBuilder.ConnectionString, DatabaseType.MWData);

                            string existingVersion = OMCommonDataProvider.GetValueFromMWConfig("VersionNumber");
                            string existingBuild = OMCommonDataProvider.GetValueFromMWConfig("BuildNumber");
                            string versionNumber = existingVersion + "." + existingBuild;
                            LANRITOR.Setup.SetupLog.Info("ExistMWDataVersion: " + versionNumber);
                            existMWDataVersion = new Version(versionNumber);
                        }
                        catch(Exception e)
                        {
                            LANRITOR.Setup.SetupLog.Fatal("ExistMWDataVersion exception: " + e.ToString());
                            existMWDataVersion = null;
                        }
                    }
                }

                return existMWDataVersion;
            }
        }

        
        /// <summary>
        /// Bug #25990 - Don’t allow install if MWExpertSvc is disabled
        /// </summary>
        public static bool IsServiceDisabled_MWExpertSystem
        {
            get
            {
                return SetupHelper.IsServiceDisabled("MWExpertSystem");
            }
        }

        /// <summary>
        /// Bug #25990 - Don’t allow install if MWExpertSvc is disabled
        /// </summary>
        public static bool IsServiceDisabled_OMNetworkService
        {
            get
            {
                return SetupHelper.IsServiceDisabled("OMNetworkService");
            }
        }

        //# MW20 InstallShield Upgrade #8 - If OM eComms is not installed, MWData db normally is not available.
        public static bool IsOMInstalled
        {
            get
            {
                return SetupHelper.DoesWindowServiceExist(CommonConst.ServiceNameMWExpertSystem)
                    && !OMHelpers.IsOML();
            }
        }

        /// <summary>
        /// Checks if THIS OM is installed.
        /// </summary>
        public static bool IsThisOMInstalled
        {
            get
            {
                return SetupHelper.IsThisOMInstalled();
            }
        }

        private static bool? isOMUpgrade = null;
        /// <summary>
        /// Cached once: true for an installed OM of another version at or above the minimum upgrade
        /// version and below the running version.
        /// </summary>
        public static bool IsOMUpgrade
        {
            get
            {
                if (isOMUpgrade == null)
                {
                    isOMUpgrade = false;
                    if (IsOMInstalled && !IsThisOMInstalled && ExistingOmAppVersion != null
                        && ExistingOmAppVersion >= new Version(OMHelper.MinimumVersionForOmUpgrade)
                        && ExistingOmAppVersion < VersioningControl.GetCurrentRunningAssemblyFileVersion())
                    {
                        isOMUpgrade = true;
                    }
                }

                return (bool)isOMUpgrade;
            }
        }

        private static bool? isObsoleteOM = null;
        /// <summary>
        /// Cached once: true when the installed OM is older than the minimum upgrade version. A
        /// null installed version gives false.
        /// </summary>
        public static bool IsObsoleteOM
        {
            get
            {
                if (isObsoleteOM == null)
                {
                    isObsoleteOM = false;

                    // Check if the found version is older that our minimum migration version
                    if (IsOMInstalled && ExistingOmAppVersion != null
                        && ExistingOmAppVersion < new Version(OMHelper.MinimumVersionForOmUpgrade))
                    {
                        isObsoleteOM = true;
                    }
                }

                return (bool)isObsoleteOM;
            }
        }

        private static bool? isNewerOM = null;
        /// <summary>
        /// Cached once: true when the installed OM is newer than this installer's assembly file
        /// version.
        /// </summary>
        public static bool IsNewerOM
        {
            get
            {
                if (isNewerOM == null)
                {
                    isNewerOM = false;

                    // Check if the found version is greater that our running version
                    if (IsOMInstalled && ExistingOmAppVersion != null
                        && ExistingOmAppVersion > VersioningControl.GetCurrentRunningAssemblyFileVersion())
                    {
                        isNewerOM = true;
                    }
                }

                return (bool)isNewerOM;
            }
        }

        public static bool IsDMInstalled
        {
            get
            {
                return SetupHelper.DoesWindowServiceExist(CommonConst.ServiceNameMWExpertSystem)
                    && OMHelpers.IsOML();
            }
        }

        /// <summary>
        /// Supported exactly when an upgrade XML exists for this version string. A version equal to
        /// the running one is logged as information, and any other unsupported version is logged as
        /// fatal.
        /// </summary>
        private static bool IsSupportedOmDBUpgrade(Version existingDBVersion)
        {
            bool isSupported = false;
            Midalin.MW.Install.Business.UpgradeDatabase.UpgradePath upgradePath =
                new Midalin.MW.Install.Business.UpgradeDatabase.UpgradePath(DBProductInitial.SqlOm);
            string upgradeXmlPath = upgradePath.GetDBUpgradeXmlPathForSQL(existingDBVersion.ToString());
            if (!string.IsNullOrEmpty(upgradeXmlPath))
            {
                isSupported = true;
            }
            else
            {
                isSupported = false;
                if (existingDBVersion.Equals(VersioningControl.GetCurrentRunningAssemblyFileVersion()))
                {
                    LANRITOR.Setup.SetupLog.Info("OM Migration - Existing OM Database version is " + existingDBVersion.ToString());
                }
                else
                {
                    LANRITOR.Setup.SetupLog.Fatal("OM Database version " + existingDBVersion.ToString() + " is not supported by current database upgrade.");
                }
            }
            return isSupported;
        }

        public static bool IsMemoryOK(out string availableMemoryInGB)
        {
            availableMemoryInGB = "";
            bool ok = true;
            // Physical memory is measured in bytes.
            // minMemory = 1.5 x 1024 x 1024 x 1024 (to make it 1.5 GB)
            long minMemory = Convert.ToInt64((1.5 * 1024 * 1024 * 1024));
            ManagementObjectSearcher mosMemoryCollection = new ManagementObjectSearcher(@"root\CIMV2", "SELECT TotalPhysicalMemory FROM Win32_ComputerSystem");

            foreach (ManagementObject mo in mosMemoryCollection.Get())
            {
                long installedMemory = Convert.ToInt64(mo["TotalPhysicalMemory"]);
                if (minMemory > installedMemory)
                {
                    LANRITOR.Setup.SetupLog.Warn("Required memory: " + minMemory);
                    LANRITOR.Setup.SetupLog.Warn("Available memory: " + installedMemory);
                    ok = false;
                }

                // Bytes are divided three times by 1024 and shown with one decimal, so
                // 2,147,483,648 bytes shows as "2.0". Only the first WMI row is read.
                double installedMemoryInGB = installedMemory / 1024.0; // to KB
                installedMemoryInGB = installedMemoryInGB / 1024;   // to MB
                installedMemoryInGB = installedMemoryInGB / 1024;   // to GB

                availableMemoryInGB = string.Format("{0:N1}", installedMemoryInGB);

                //WMI collection contains only one node.
                break;
            }
            return ok;
        }

        public static bool IsClockSpeedOK(out string availableSpeedInGHz)
        {
            availableSpeedInGHz = "";
            bool ok = true;

            // requested 2GHz
            double minClockSpeedInGHz = 2;

            ManagementObjectSearcher mosProcessorCollection = new ManagementObjectSearcher(@"root\CIMV2", "SELECT MaxClockSpeed FROM Win32_Processor");

            foreach (ManagementObject mo in mosProcessorCollection.Get())
            {
                int installedClockSpeedInMHz = Convert.ToInt32(mo["MaxClockSpeed"]);
                // MaxClockSpeed is in MHz, so 1800 becomes 1.80 GHz and fails the 2 GHz minimum.
                // Only the first processor row is read.
                double installedClockSpeedInGHz = installedClockSpeedInMHz / 1000.00; // to GHz
                availableSpeedInGHz = string.Format("{0:N2}", installedClockSpeedInGHz);

                if (minClockSpeedInGHz > installedClockSpeedInGHz)
                {
                    LANRITOR.Setup.SetupLog.Warn("Required Clock Speed: " + minClockSpeedInGHz);
                    LANRITOR.Setup.SetupLog.Warn("Available Clock Speed: " + installedClockSpeedInMHz);
                    ok = false;
                }

                //WMI collection contains only one node.
                break;
            }
            return ok;
        }

        public static bool IsLocalAdministrator()
        {
            return UserAccount.IsAdministrator();
        }

        public static bool IsDomainAdministrator()
        {
            return UserAccount.IsDomainAdministrator();
        }

        /// <summary>
        /// Skips the check when no VAR name is known. The OM GUID comes from the database site
        /// GUID, or else from CustomerGuid; with neither, an empty response is returned. Any thrown
        /// error, such as an unparsable CustomerGuid, is logged and the response built so far is
        /// returned.
        /// </summary>
        public SCOmInstallCheckResponse CheckForExistingOMInstallation()
        {
            SCOmInstallCheckResponse check = new SCOmInstallCheckResponse();

            try
            {
                if (string.IsNullOrEmpty(VarDomainName))
                {
                    LANRITOR.Setup.SetupLog.Info("Skip the check for existing OM installation since VAR name is not available");
                    return check;
                }

                // Get Onsite Manager GUID from MWData if it exists

                Guid omGuid = Guid.Empty;


                if (MWDataExist)
                {
                    omGuid = DataBaseUtil.GetSiteGUID();
                    if (omGuid.CompareTo(Guid.Empty) == 0)
                    {
                        if (string.IsNullOrEmpty(CustomerGuid))
                        {
                            return check; // means the silent install does not involve OM reregistration case, it does not require the RFC checking process.
                        }
                        else
                        {
                            omGuid = new Guid(CustomerGuid);
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(CustomerGuid))
                    {
                        return check; // means the silent install does not involve OM reregistration case, it does not require the RFC checking process.
                    }
                    else
                    {
                        omGuid = new Guid(CustomerGuid);
                    }
                }

                // The registry machine GUID is reused when present. Otherwise a new random GUID is
                // made, so repeated calls without one report different machines.
                string machineGuidFromRegistry = LANRITOR.Common.Utils.GetMachineGuidFromRegistry();
                if (string.IsNullOrEmpty(machineGuidFromRegistry))
                {
                    MachineGuid = Guid.NewGuid();
                }
                else
                {
                    MachineGuid = new Guid(machineGuidFromRegistry);
                }

                // Replaces the process-wide admin proxy with one for the preference URL before
                // asking the service center.
                AdminProxy.CurrentAdminProxy = new SetupAdminProxy(PreferenceProvider.SCMessagingUrl);
                IOMInstallerServiceV8 adminService = AdminProxy.CurrentAdminProxy.GetInstallerService();

                OMInstallCheckAgent omInstallCheck = new OMInstallCheckAgent();
                omInstallCheck.OMGuid = omGuid;
                omInstallCheck.InstallMachineGuid = MachineGuid;
                omInstallCheck.InstallMachineName = Environment.MachineName;
                omInstallCheck.VarCode = VarDomainName;

                check = adminService.CheckOmInstall(omInstallCheck);

                // An existing site name returned by the service center replaces the generated
                // default site name.
                if (check != null && !string.IsNullOrEmpty(check.ExistingOMSiteName))
                {
                    OnsiteManagerDefaultName = check.ExistingOMSiteName;
                    LANRITOR.Setup.SetupLog.Info("Default site name is changed to " + check.ExistingOMSiteName);
                }
            }
            catch (Exception e)
            {
                LANRITOR.Setup.SetupLog.Fatal("CheckForExistingOMInstallation() exception: " + e);
            }

            return check;
        }

        /// <summary>
        /// Missing names become empty strings. The four localized paragraphs are then filled with
        /// the machine and site names and separated by line breaks.
        /// </summary>
        public string ConstructSCOmInstallCheckResponse(SCOmInstallCheckResponse scCheck)
        {
            string machineName;
            if (string.IsNullOrEmpty(scCheck.ExistingInstallMachineName))
            {
                machineName = string.Empty;
            }
            else
            {
                machineName = scCheck.ExistingInstallMachineName;
            }

            string omName;
            if (string.IsNullOrEmpty(scCheck.ExistingOMSiteName))
            {
                omName = string.Empty;
            }
            else
            {
                omName = scCheck.ExistingOMSiteName;
            }

            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format(OMInstallUI.Assets.ResourceWrapper.FinishedControlResourceManager.GetString("ScVerificationConcentMsg1"), machineName, omName));
            sb.AppendLine();
            sb.AppendLine();

            sb.Append(string.Format(OMInstallUI.Assets.ResourceWrapper.FinishedControlResourceManager.GetString("ScVerificationConcentMsg2"), machineName));
            sb.AppendLine();
            sb.Append(OMInstallUI.Assets.ResourceWrapper.FinishedControlResourceManager.GetString("ScVerificationConcentMsg3"));
            sb.AppendLine();
            sb.AppendLine();

            sb.Append(string.Format(OMInstallUI.Assets.ResourceWrapper.FinishedControlResourceManager.GetString("ScVerificationConcentMsg4"), omName));

            return sb.ToString();
        }

        /// <summary>
        /// Asks SQL for the master database file's folder and reports true if MWData.mdf or
        /// MWData_log.LDF exists there. dataPath is set even when neither file exists. This also
        /// points the shared SQL helper at this connection, and errors are logged and give false.
        /// </summary>
        private bool DoesMWDataDBFileExist(out string dataPath)
        {
            bool exists = false;
            dataPath = "";
            try
            {
                string query = "select physical_name from sys.master_files where name = 'master'";
                SqlConnectionStringBuilder connStrBuilder = new SqlConnectionStringBuilder();
                connStrBuilder.IntegratedSecurity = true;
                connStrBuilder.DataSource = @".\LPIMWOMEXPRESS";
                connStrBuilder.InitialCatalog = "master";
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(connStrBuilder.ConnectionString, DatabaseType.MWData);

                object masterFilePath = SqlHelperGeneric.ExecuteScalar(new ParameterizedQuery(query));
                if (masterFilePath != null)
                {
                    dataPath = Path.GetDirectoryName(masterFilePath.ToString());
                    string mdfFilePath = Path.Combine(dataPath, "MWData.mdf");
                    string ldfFilePath = Path.Combine(dataPath, "MWData_log.LDF");
                    if (File.Exists(mdfFilePath) || File.Exists(ldfFilePath))
                    {
                        exists = true;
                    }
                }
            }
            catch (Exception e)
            {
                LANRITOR.Setup.SetupLog.Warn("DoesMWDataDBFileExist() Exception: " + e.ToString());
            }

            return exists;
        }

    }
}
