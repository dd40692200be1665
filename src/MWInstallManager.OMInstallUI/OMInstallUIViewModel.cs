/*
 * Drives a WPF setup wizard whose pages are the values of InstallStep, each backed by an
 * InstallationStep and its Summary, and hands the chosen settings to an OmInstallManager. The
 * constructor first copies the manager's current state into a shared CompleteInstallationSummary,
 * then builds the step objects and commands, subscribes to every summary's changes, and sets
 * InstallType, which picks the starting page and the per-step skip flags. Next and Previous walk
 * the enum one value at a time, passing over steps whose summary reports SkipStep. Long work
 * (startup checks, install, upgrade, registration) runs on new threads, and the manager's events
 * feed progress back. Reaching Finished may start a delayed reboot or a delayed application
 * shutdown.
 */
using System;
using System.Text;
using GalaSoft.MvvmLight;
using LANRITOR.Setup;
using MWInstallManager.OMInstallUI.InstallationSteps;
using System.Windows.Input;
using System.Threading;
using MWInstallManager.OMInstall;
using System.Windows;
using System.Windows.Media;
using Midalin.MW.Install.Business;
using System.Globalization;

namespace MWInstallManager.OMInstallUI
{
    /// <summary>
    /// Relies on ViewModelBase for RaisePropertyChanged; every setter below raises a change under
    /// the property's own name so that view bindings re-read it.
    /// </summary>
    public class OMInstallUIViewModel : ViewModelBase
    {
        //fields

        private OMInstallManagerType installType;
        private string title;
        private string titleOM;
        private InstallationStep installOptions;
        private InstallationStep installationFolder;
        private InstallationStep optionalComponents;
        private InstallationStep serviceAccount;
        private InstallationStep communicationSettings;
        private InstallationStep networkConfiguration;
        private InstallationStep preInstallation;
        private InstallationStep registration;
        private InstallationStep installation;
        private InstallationStep finished;
        /// <summary>
        /// The page the wizard is on; it is only changed through CurrentInstallStep so that every
        /// step's State is recomputed together.
        /// </summary>
        private InstallStep currentInstallStep;
        /// <summary>
        /// The view model's own busy flag, used during startup validation; the public IsBusy
        /// combines it with every summary's busy flag.
        /// </summary>
        private bool isBusy;
        /// <summary>
        /// Cached text for the busy overlay; the BusyMessage getter may overwrite it on each read.
        /// </summary>
        private string busyMessage;


        /// <summary>
        /// Single aggregate of all page summaries, passed to every InstallationStep constructor;
        /// the setters and handlers below reach individual pages through it.
        /// </summary>
        public MWInstallManager.OMInstallUI.InstallationSteps.CompleteInstallationSummary InstallationSummary { get; set; }

        /// <summary>
        /// Setting this reconfigures the wizard for a kind of run: it stamps the type on seven page
        /// summaries, sets SkipStepOverride flags, and for most types jumps to a starting page. The
        /// Summary properties of the step objects are read here, so the step objects must exist
        /// before the first assignment.
        /// </summary>
        public OMInstallManagerType InstallType
        {
            get { return installType; }
            set
            {
                installType = value;

                // update installation summary's install types based on the selected type
                InstallOptionsSummary installOptionsSummary = InstallOptions.Summary as InstallOptionsSummary;
                // The as-casts assume each step's Summary is the concrete type that matches its
                // page.
                installOptionsSummary.InstallType = value;
                PreInstallationSummary preInstallationSummary = PreInstallation.Summary as PreInstallationSummary;
                preInstallationSummary.InstallType = value;
                FinishedSummary finishedSummary = Finished.Summary as FinishedSummary;
                finishedSummary.InstallType = value;
                InstallationFolderSummary installationFolderSummary = InstallationFolder.Summary as InstallationFolderSummary;
                installationFolderSummary.InstallType = value;
                ServiceAccountSummary serviceAccountSummary = ServiceAccount.Summary as ServiceAccountSummary;
                serviceAccountSummary.InstallType = value;
                CommunicationSettingsSummary communicationSettingsSummary = CommunicationSettings.Summary as CommunicationSettingsSummary;
                communicationSettingsSummary.InstallType = value;
                NetworkConfigurationSummary networkConfigurationSummary = NetworkConfiguration.Summary as NetworkConfigurationSummary;
                networkConfigurationSummary.InstallType = value;

                // A new install downloaded from the service center keeps the current page
                // (InstallOptions when called from the constructor) with IsAdvanced cleared;
                // otherwise the options page is marked to skip and the wizard starts at the folder
                // page with IsAdvanced set.
                if (installType == OMInstallManagerType.OMNewInstall)
                {
                    // Any change notification raised by setting IsAdvanced reaches
                    // Summary_PropertyChanged, which resets the folder, optional-components,
                    // communication and network skip overrides, so the order of these assignments
                    // matters.
                    if (installOptionsSummary.IsDownloadedFromSC)
                    {
                        installOptionsSummary.IsAdvanced = false;
                    }
                    else
                    {
                        installOptionsSummary.IsAdvanced = true;
                        installOptionsSummary.SkipStepOverride = true;
                        CurrentInstallStep = InstallStep.InstallationFolder;
                    }
                }
                else if (installType == OMInstallManagerType.OMApplianceInstall)
                {
                    // Appliance install keeps the folder, optional-components and pre-installation
                    // pages and marks the rest to skip, starting at the folder page.
                    this.InstallationSummary.InstallationFolderSummary.SkipStepOverride = false;
                    this.InstallationSummary.OptionalComponentsSummary.SkipStepOverride = false;
                    this.InstallationSummary.PreInstallationSummary.SkipStepOverride = false;
                    this.InstallationSummary.RegistrationSummary.SkipStepOverride = true;

                    this.InstallationSummary.InstallOptionsSummary.SkipStepOverride = true;
                    this.InstallationSummary.ServiceAccountSummary.SkipStepOverride = true;
                    this.InstallationSummary.CommunicationSettingsSummary.SkipStepOverride = true;
                    this.InstallationSummary.NetworkConfigurationSummary.SkipStepOverride = true;
                    CurrentInstallStep = InstallStep.InstallationFolder;
                }
                else if (installType == OMInstallManagerType.OMConfiguration ||
                    installType == OMInstallManagerType.OMRegistration)
                {
                    // Configuration and registration runs share one page set, with service
                    // account, communication settings and registration kept; only their starting
                    // page differs.
                    this.InstallationSummary.ServiceAccountSummary.SkipStepOverride = false;
                    this.InstallationSummary.CommunicationSettingsSummary.SkipStepOverride = false;
                    this.InstallationSummary.RegistrationSummary.SkipStepOverride = false;
                    this.InstallationSummary.PreInstallationSummary.SkipStepOverride = true;

                    this.InstallationSummary.InstallOptionsSummary.SkipStepOverride = true;
                    this.InstallationSummary.InstallationFolderSummary.SkipStepOverride = true;
                    this.InstallationSummary.OptionalComponentsSummary.SkipStepOverride = true;
                    this.InstallationSummary.NetworkConfigurationSummary.SkipStepOverride = true;

                    if (installType == OMInstallManagerType.OMConfiguration)
                    {
                        CurrentInstallStep = InstallStep.ServiceAccount;
                    }
                    else if (installType == OMInstallManagerType.OMRegistration)
                    {
                        CurrentInstallStep = InstallStep.Registration;
                    }
                }
                else if (installType == OMInstallManagerType.OMManualUpgrade)
                {
                    // A manual upgrade keeps only the pre-installation page in this group and
                    // starts there; InstallExecute later runs OMManualUpgrade for this type
                    // instead of committing settings.
                    this.InstallationSummary.PreInstallationSummary.SkipStepOverride = false;

                    this.InstallationSummary.InstallOptionsSummary.SkipStepOverride = true;
                    this.InstallationSummary.InstallationFolderSummary.SkipStepOverride = true;
                    this.InstallationSummary.OptionalComponentsSummary.SkipStepOverride = true;
                    this.InstallationSummary.ServiceAccountSummary.SkipStepOverride = true;
                    this.InstallationSummary.CommunicationSettingsSummary.SkipStepOverride = true;
                    this.InstallationSummary.RegistrationSummary.SkipStepOverride = true;
                    this.InstallationSummary.NetworkConfigurationSummary.SkipStepOverride = true;
                    CurrentInstallStep = InstallStep.PreInstallation;
                }
                // Raised on every assignment, even when the value is unchanged.
                RaisePropertyChanged("InstallType");
            }
        }

        /// <summary>
        /// Source of default values and target of committed settings; its events are subscribed
        /// once in the constructor and never removed.
        /// </summary>
        public OmInstallManager OMInstallManager { get; set; }

        //methods
        public OMInstallUIViewModel(OmInstallManager omInstallManager)
        {
            // The manager must be stored before InitializeInstallationSummary runs, because that
            // method reads all its defaults from this property.
            this.OMInstallManager = omInstallManager;

            // attach installation manager events
            this.OMInstallManager.InstallStartedEvent += new OmInstallManager.InstallStartedEventHandler(OMInstallManager_InstallStartedEvent);
            // These handlers may be invoked on the thread the manager raises them from; they set
            // summary values directly without going through RunOnUIThread.
            this.OMInstallManager.InstallStatusChangedEvent += new OmInstallManager.InstallStatusChangedEventHandler(OMInstallManager_InstallStatusChangedEvent);
            this.OMInstallManager.InstallCompletedEvent += new OmInstallManager.InstallCompletedEventHandler(OMInstallManager_InstallCompletedEvent);
            this.OMInstallManager.RegisterCompletedEvent += new OmInstallManager.RegisterCompletedEventHandler(OMInstallManager_RegisterCompletedEvent);

            // Must precede the InstallationStep constructions below, which each take the summary
            // aggregate built here.
            InitializeInstallationSummary();

            // create command objects here, that will be fired from the view
            RegisterCommand = new DelegateWatchCommand(a =>
            {
                RegisterExecute();
            });
            UpgradeCommand = new DelegateWatchCommand(delegate(object a) { this.InstallExecute(); });
            PreviousCommand = new DelegateWatchCommand(a => this.PreviousExecute());
            NextCommand = new DelegateWatchCommand(a => this.NextExecute());
            InstallationStepCommand = new DelegateWatchCommand(a => this.InstallationStepExecute(a), a => this.InstallationStepCanExecute(a));
            InstallCommand = new DelegateWatchCommand(a => this.InstallExecute());
            CancelCommand = new DelegateWatchCommand(a => this.CancelExecute());
            FinishCommand = new DelegateWatchCommand(a => this.FinishExecute());
            // Each step gets its enum value as Step; CurrentInstallStep's setter compares these
            // values to decide Previous, Current or Upcoming.
            installOptions = new InstallationStep(InstallationSummary) { Step = InstallStep.InstallOptions };
            installationFolder = new InstallationStep(InstallationSummary) { Step = InstallStep.InstallationFolder };
            optionalComponents = new InstallationStep(InstallationSummary) { Step = InstallStep.OptionalComponents };
            serviceAccount = new InstallationStep(InstallationSummary) { Step = InstallStep.ServiceAccount };
            communicationSettings = new InstallationStep(InstallationSummary) { Step = InstallStep.CommunicationSettings };
            networkConfiguration = new InstallationStep(InstallationSummary) { Step = InstallStep.NetworkConfiguration };
            preInstallation = new InstallationStep(InstallationSummary) { Step = InstallStep.PreInstallation };
            registration = new InstallationStep(InstallationSummary) { Step = InstallStep.Registration };
            installation = new InstallationStep(InstallationSummary) { Step = InstallStep.Installation };
            finished = new InstallationStep(InstallationSummary) { Step = InstallStep.Finished };


            // Subscribed before CurrentInstallStep is first set, so the Finished-page logic is
            // active even when startup validation later jumps straight to Finished.
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OMInstallUIViewModel_PropertyChanged);


            // Setting this after all ten step objects exist is required, because the setter writes
            // State on every one of them.
            CurrentInstallStep = InstallStep.InstallOptions;

            // attach property changed event for all steps to monetor hide/show buttons
            InstallOptions.Summary.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Summary_PropertyChanged);
            // Subscribing before InstallType is set below means change notifications raised by the
            // InstallType setter already reach Summary_PropertyChanged.
            this.CommunicationSettings.Summary.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Summary_PropertyChanged);
            PreInstallation.Summary.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Summary_PropertyChanged);
            InstallationFolder.Summary.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Summary_PropertyChanged);
            OptionalComponents.Summary.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Summary_PropertyChanged);
            ServiceAccount.Summary.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Summary_PropertyChanged);
            this.NetworkConfiguration.Summary.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Summary_PropertyChanged);
            Registration.Summary.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Summary_PropertyChanged);
            Installation.Summary.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Summary_PropertyChanged);
            Finished.Summary.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Summary_PropertyChanged);

            // set initial install type
            InstallType = omInstallManager.OMInstallManagerType;
            // Titles are copied once; later changes on the manager are not picked up.
            this.Title = OMInstallManager.Title;
            this.TitleOM = OMInstallManager.TitleOM;

            // Starts the startup checks on a worker thread; the constructor returns before they
            // finish.
            Validate();



        }

        /// <summary>
        /// Reacts only to page changes, and only when the new page is Finished, deciding between a
        /// delayed reboot, a delayed shutdown, or leaving the window open.
        /// </summary>
        void OMInstallUIViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentInstallStep":
                    if (this.CurrentInstallStep == InstallStep.Finished)
                    {
                        FinishedSummary fs = this.CurrentInstallationStep.Summary as FinishedSummary;
                        // Reboot needs AutoReboot plus either RebootRequired or
                        // WSManRebootPending; for example RebootRequired true with AutoReboot
                        // false falls to the else branch and keeps the window open.
                        if (fs.RebootRequired && fs.AutoReboot ||
                            (fs.WSManRebootPending && fs.AutoReboot))
                        {
                            // A WSMan-only pending reboot is folded into RebootRequired so the
                            // Finished page shows the same reboot state.
                            if (fs.WSManRebootPending && fs.AutoReboot)
                            {
                                fs.RebootRequired = true;
                            }

                            // The reboot is started after a 20 second pause on a worker thread,
                            // leaving the Finished page visible meanwhile.
                            RunAsync(() =>
                            {
                                // the result is not checked since the application will be shutting down.                        
                                OmInstallManager.Reboot();
                                // app will be terminated by the system during the restart
                            }, TimeSpan.FromSeconds(20));
                        }
                        else
                        {
                            // The window stays open for a cancel, a failed validation or install,
                            // a pending reboot without auto reboot, or success with a warning;
                            // note this check comes after the reboot branch, so a cancel with
                            // AutoReboot and a pending reboot still reboots.
                            if ((Finished.Summary as FinishedSummary).UserCancelled ||
                               ValidationFailed ||
                               fs.RebootRequired ||
                                ((Finished.Summary as FinishedSummary).InstallSucceededWithWarning))
                            {
                                return;
                            }

                            // A clean finish closes the application after one minute; Shutdown is
                            // routed to the dispatcher because WPF's Application object must be
                            // used from its own thread.
                            RunAsync(() =>
                            {
                                RunOnUIThread(() =>
                                {
                                    Application.Current.Shutdown();
                                });
                            }, TimeSpan.FromMinutes(1));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs the startup checks only for new and appliance installs, in a fixed order: fatal
        /// checks, then existing-database handling, then warnings. A fatal failure or a declined
        /// database prompt ends on the Finished page with ValidationFailed set, which stops the
        /// automatic shutdown.
        /// </summary>
        private void Validate()
        {
            if (InstallType == OMInstallManagerType.OMNewInstall ||
                InstallType == OMInstallManagerType.OMApplianceInstall)
            {
                RunAsync(() =>
                {
                    string error;
                    this.IsBusy = true;
                    this.BusyMessage = MWInstallManager.OMInstallUI.Assets.MasterPage.VerifyingSystemRequirements;
                    // The out parameter carries the message for whichever check runs; the same
                    // variable is reused by the next two calls.
                    bool requirementsMet = this.OMInstallManager.OnStartupValidationFatal(out error);
                    this.IsBusy = false;

                    // Returning here skips the database and warning checks entirely.
                    if (!requirementsMet)
                    {
                        FinishedSummary fs = Finished.Summary as FinishedSummary;
                        fs.FatalErrorOccurred = true;
                        fs.FatalErrorMessage = error;
                        this.ValidationFailed = true;
                        CurrentInstallStep = InstallStep.Finished;
                        return;
                    }

                    this.IsBusy = true;
                    // When this returns true, the error text is shown as a yes/no question rather
                    // than as an error.
                    bool isExistingMWDataDB = OMInstallManager.OnStartupHandleExistingMWDataDB(out error);
                    this.IsBusy = false;
                    if (isExistingMWDataDB)
                    {
                        // Dispatcher.Invoke is synchronous, so the requirementsMet value set
                        // inside this lambda is visible to the check below; if Application.Current
                        // is null the prompt is skipped and requirementsMet keeps its true value.
                        RunOnUIThread(() =>
                        {
                            MessageBoxResult result = MessageBox.Show(error, "MIDALIN Managed Workplace Onsite Manager Setup", MessageBoxButton.YesNo, MessageBoxImage.Asterisk, MessageBoxResult.No);
                            if (result == MessageBoxResult.Yes)
                            {
                                FinishedSummary fs = Finished.Summary as FinishedSummary;
                                // The migration choice is stored both on the Finished summary, for
                                // display, and on the manager, which acts on it.
                                fs.NeedToRunDBUpgradeForMigration = true;
                                OMInstallManager.NeedToRunDBUpgradeForMigration = true;
                                requirementsMet = true;
                            }
                            else
                            {
                                requirementsMet = false;
                                FinishedSummary fs = Finished.Summary as FinishedSummary;
                                fs.FatalErrorOccurred = true;
                                fs.FatalErrorMessage = MWInstallManager.OMInstallUI.Assets.ResourceWrapper.FinishedControlResourceManager.GetString("InstallationCancelled");
                                this.ValidationFailed = true;
                                CurrentInstallStep = InstallStep.Finished;
                            }
                        });
                    }

                    // Warnings are only checked when nothing so far has stopped setup; a warning
                    // is shown but does not stop the wizard.
                    if (requirementsMet)
                    {
                        this.IsBusy = true;
                        requirementsMet = this.OMInstallManager.OnStartupValidationWarning(out error);
                        if (!requirementsMet)
                        {
                            RunOnUIThread(() => MessageBox.Show(Application.Current.MainWindow, error, "MIDALIN Managed Workplace Onsite Manager Setup",
                                               MessageBoxButton.OK, MessageBoxImage.Warning));
                        }
                        this.IsBusy = false;

                    }
                });
            }
        }

        public string Title
        {
            get { return title; }
            set { title = value; RaisePropertyChanged("Title"); }
        }

        public string TitleOM
        {
            get { return titleOM; }
            set { titleOM = value; RaisePropertyChanged("TitleOM"); }
        }

        /// <summary>
        /// Initializes the InstallationSummary data.
        /// </summary>
        private void InitializeInstallationSummary()
        {
            this.InstallationSummary = new CompleteInstallationSummary();

            // Fills each page summary from the manager's current values so the pages open with its
            // defaults; CommitInstallationSettings copies most of them back in the opposite
            // direction.
            this.InstallationSummary.InstallOptionsSummary = new InstallOptionsSummary(this.OMInstallManager);
            this.InstallationSummary.InstallOptionsSummary.IsDownloadedFromSC = this.OMInstallManager.IsDownloadedFromSC;
            this.InstallationSummary.InstallOptionsSummary.SCMessagingURL = this.OMInstallManager.SCMessagingUrl;

            this.InstallationSummary.InstallationFolderSummary = new InstallationFolderSummary(this.OMInstallManager);
            this.InstallationSummary.InstallationFolderSummary.OMInstallPath = this.OMInstallManager.DestinationFolder_OM;
            this.InstallationSummary.InstallationFolderSummary.SQLInstalled = this.OMInstallManager.IsSQLInstalled;
            this.InstallationSummary.InstallationFolderSummary.SQLInstallPath = this.OMInstallManager.DestinationFolder_SqlExpress;

            this.InstallationSummary.OptionalComponentsSummary = new OptionalComponentsSummary(this.OMInstallManager);
            this.InstallationSummary.OptionalComponentsSummary.MBSAInstalled = this.OMInstallManager.IsMBSAInstalled;
            this.InstallationSummary.OptionalComponentsSummary.NeedToInstallMBSA = this.OMInstallManager.NeedToInstallMBSA;
            this.InstallationSummary.OptionalComponentsSummary.NeedToInstallSQLTools = this.OMInstallManager.NeedToInstallSQLTools;
            this.InstallationSummary.OptionalComponentsSummary.SQLToolsInstalled = this.OMInstallManager.IsSQLToolsInstalled;

            this.InstallationSummary.ServiceAccountSummary = new ServiceAccountSummary(this.OMInstallManager);
            this.InstallationSummary.ServiceAccountSummary.Username = this.OMInstallManager.MWServiceUserName;
            this.InstallationSummary.ServiceAccountSummary.DomainMachine = OmInstallManager.IsDomainMachine;

            this.InstallationSummary.CommunicationSettingsSummary = new CommunicationSettingsSummary(this.OMInstallManager);
            this.InstallationSummary.CommunicationSettingsSummary.SCMessagingURL = this.OMInstallManager.SCMessagingUrl;
            this.InstallationSummary.CommunicationSettingsSummary.UseProxy = OMInstallManager.UseProxy;
            // Proxy details are only loaded when the manager says a proxy is in use; otherwise
            // those summary fields keep their own defaults.
            if (OMInstallManager.UseProxy)
            {
                this.InstallationSummary.CommunicationSettingsSummary.AuthenticationMode =
                   OMInstallManager.ProxyAuthenticationMode;
                this.InstallationSummary.CommunicationSettingsSummary.ProxyServerAddress =
                    OMInstallManager.ProxyServerAddress;
                this.InstallationSummary.CommunicationSettingsSummary.Username =
                    OMInstallManager.ProxyAuthenticationUsername;
                this.InstallationSummary.CommunicationSettingsSummary.Password =
                    OMInstallManager.ProxyAuthenticationPassword;
            }

            this.InstallationSummary.NetworkConfigurationSummary = new NetworkConfigurationSummary(this.OMInstallManager);
            this.InstallationSummary.NetworkConfigurationSummary.AutoScan = this.OMInstallManager.AutoScanLocalSubnet;

            this.InstallationSummary.PreInstallationSummary = new PreInstallationSummary(this.OMInstallManager);
            // A null IsHosted is treated as false.
            this.InstallationSummary.PreInstallationSummary.IsHostedServiceCenter = OMInstallManager.IsHosted.HasValue ? OMInstallManager.IsHosted.Value : false;
            this.InstallationSummary.PreInstallationSummary.VarDomain = OMInstallManager.VarDomainName;
            this.InstallationSummary.PreInstallationSummary.VarDomainReadOnly = OMInstallManager.VarDomainReadOnly;
            this.InstallationSummary.PreInstallationSummary.AutoRebootAfterInstallation = OMInstallManager.AutoRebootAfterInstallation;

            this.InstallationSummary.RegistrationSummary = new RegistrationSummary(this.OMInstallManager);
            this.InstallationSummary.RegistrationSummary.IsHostedServiceCenter = OMInstallManager.IsHosted.HasValue ? OMInstallManager.IsHosted.Value : false;
            this.InstallationSummary.RegistrationSummary.VarDomain = OMInstallManager.VarDomainName;
            this.InstallationSummary.RegistrationSummary.VarDomainReadOnly = OMInstallManager.VarDomainReadOnly;

            this.InstallationSummary.InstallationSummary = new InstallationSummary(this.OMInstallManager);

            this.InstallationSummary.FinishedSummary = new FinishedSummary(this.OMInstallManager);
            this.InstallationSummary.FinishedSummary.OnsiteManagerName = OmInstallManager.OnsiteManagerDefaultName;
            this.InstallationSummary.FinishedSummary.NeedToRunDBUpgradeForMigration = OMInstallManager.NeedToRunDBUpgradeForMigration;
            this.InstallationSummary.FinishedSummary.AutoReboot = OMInstallManager.AutoRebootAfterInstallation;
        }

        /// <summary>
        /// Commits selected installation settings.
        /// </summary>
        private void CommitInstallationSettings()
        {
            // Called only from InstallExecute for non-upgrade runs, just before Install starts, so
            // edits made on the pages reach the manager only at that point.
            this.OMInstallManager.DestinationFolder_OM = this.InstallationSummary.InstallationFolderSummary.OMInstallPath;
            this.OMInstallManager.DestinationFolder_SqlExpress = this.InstallationSummary.InstallationFolderSummary.SQLInstallPath;
            this.OMInstallManager.NeedToInstallMBSA = this.InstallationSummary.OptionalComponentsSummary.NeedToInstallMBSA;
            this.OMInstallManager.NeedToInstallSQLTools = this.InstallationSummary.OptionalComponentsSummary.NeedToInstallSQLTools;
            this.OMInstallManager.MWServiceUserName = this.InstallationSummary.ServiceAccountSummary.Username;
            this.OMInstallManager.MWServicePassword = this.InstallationSummary.ServiceAccountSummary.Password;
            this.OMInstallManager.SCMessagingUrl = this.InstallationSummary.CommunicationSettingsSummary.SCMessagingURL;
            this.OMInstallManager.ProxyServerAddress = this.InstallationSummary.CommunicationSettingsSummary.ProxyServerAddress;
            this.OMInstallManager.ProxyAuthenticationMode = this.InstallationSummary.CommunicationSettingsSummary.AuthenticationMode;
            this.OMInstallManager.ProxyAuthenticationUsername = this.InstallationSummary.CommunicationSettingsSummary.Username;
            this.OMInstallManager.ProxyAuthenticationPassword = this.InstallationSummary.CommunicationSettingsSummary.Password;
            // All proxy fields are copied whether or not UseProxy is set.
            this.OMInstallManager.UseProxy = this.InstallationSummary.CommunicationSettingsSummary.UseProxy;
            this.OMInstallManager.AutoScanLocalSubnet = this.InstallationSummary.NetworkConfigurationSummary.AutoScan;
            this.OMInstallManager.AutoRebootAfterInstallation = this.InstallationSummary.PreInstallationSummary.AutoRebootAfterInstallation;
            this.OMInstallManager.VarDomainName = this.InstallationSummary.PreInstallationSummary.VarDomain;
        }

        /// <summary>
        /// Gets or sets the InstallOptions installation steps data.
        /// </summary>
        public InstallationStep InstallOptions
        {
            get { return installOptions; }
            set { installOptions = value; RaisePropertyChanged("InstallOptions"); }
        }

        /// <summary>
        /// Gets or sets the InstallationFolder installation steps data.
        /// </summary>
        public InstallationStep InstallationFolder
        {
            get { return installationFolder; }
            set { installationFolder = value; RaisePropertyChanged("InstallationFolder"); }
        }

        /// <summary>
        /// Gets or sets the OptionalComponents installation steps data.
        /// </summary>
        public InstallationStep OptionalComponents
        {
            get { return optionalComponents; }
            set { optionalComponents = value; RaisePropertyChanged("OptionalComponents"); }
        }

        /// <summary>
        /// Gets or sets the ServiceAccount installation steps data.
        /// </summary>
        public InstallationStep ServiceAccount
        {
            get { return serviceAccount; }
            set { serviceAccount = value; RaisePropertyChanged("ServiceAccount"); }
        }

        /// <summary>
        /// Gets or sets the CommunicationSettings installation steps data.
        /// </summary>
        public InstallationStep CommunicationSettings
        {
            get { return communicationSettings; }
            set { communicationSettings = value; RaisePropertyChanged("CommunicationSettings"); }
        }

        /// <summary>
        /// Gets or sets the NetworkConfiguration installation steps data.
        /// </summary>
        public InstallationStep NetworkConfiguration
        {
            get { return networkConfiguration; }
            set { networkConfiguration = value; RaisePropertyChanged("NetworkConfiguration"); }
        }

        /// <summary>
        /// Gets or sets the PreInstallation installation steps data.
        /// </summary>
        public InstallationStep PreInstallation
        {
            get { return preInstallation; }
            set { preInstallation = value; RaisePropertyChanged("PreInstallation"); }
        }

        /// <summary>
        /// Gets or sets the Registration installation steps data.
        /// </summary>
        public InstallationStep Registration
        {
            get { return registration; }
            set { registration = value; RaisePropertyChanged("Registration"); }
        }

        /// <summary>
        /// Gets or sets the Installation installation steps data.
        /// </summary>
        public InstallationStep Installation
        {
            get { return installation; }
            set { installation = value; RaisePropertyChanged("Installation"); }
        }

        /// <summary>
        /// Gets or sets the Finished installation steps data.
        /// </summary>
        public InstallationStep Finished
        {
            get { return finished; }
            set { finished = value; RaisePropertyChanged("Finished"); }
        }

        /// <summary>
        /// Set when startup validation or the install fails; the Finished handler reads it to keep
        /// the window open instead of shutting down.
        /// </summary>
        public bool ValidationFailed { get; set; }

        /// <summary>
        /// Moving to a page recomputes every step's State and then raises CurrentInstallStep, which
        /// the Finished handler listens for.
        /// </summary>
        public InstallStep CurrentInstallStep
        {
            get { return currentInstallStep; }
            set
            {
                currentInstallStep = value;
                // Enum comparison uses underlying values: if the current value is 3, a step with
                // value 1 becomes Previous, 3 Current and 5 Upcoming.
                InstallOptions.State = InstallOptions.Step == currentInstallStep ? InstallStepState.Current : InstallOptions.Step < currentInstallStep ? InstallStepState.Previous : InstallStepState.Upcoming;
                InstallationFolder.State = InstallationFolder.Step == currentInstallStep ? InstallStepState.Current : InstallationFolder.Step < currentInstallStep ? InstallStepState.Previous : InstallStepState.Upcoming;
                OptionalComponents.State = OptionalComponents.Step == currentInstallStep ? InstallStepState.Current : OptionalComponents.Step < currentInstallStep ? InstallStepState.Previous : InstallStepState.Upcoming;
                ServiceAccount.State = ServiceAccount.Step == currentInstallStep ? InstallStepState.Current : ServiceAccount.Step < currentInstallStep ? InstallStepState.Previous : InstallStepState.Upcoming;
                CommunicationSettings.State = CommunicationSettings.Step == currentInstallStep ? InstallStepState.Current : CommunicationSettings.Step < currentInstallStep ? InstallStepState.Previous : InstallStepState.Upcoming;
                NetworkConfiguration.State = NetworkConfiguration.Step == currentInstallStep ? InstallStepState.Current : NetworkConfiguration.Step < currentInstallStep ? InstallStepState.Previous : InstallStepState.Upcoming;
                PreInstallation.State = PreInstallation.Step == currentInstallStep ? InstallStepState.Current : PreInstallation.Step < currentInstallStep ? InstallStepState.Previous : InstallStepState.Upcoming;
                Registration.State = Registration.Step == currentInstallStep ? InstallStepState.Current : Registration.Step < currentInstallStep ? InstallStepState.Previous : InstallStepState.Upcoming;
                Installation.State = Installation.Step == currentInstallStep ? InstallStepState.Current : Installation.Step < currentInstallStep ? InstallStepState.Previous : InstallStepState.Upcoming;
                Finished.State = Finished.Step == currentInstallStep ? InstallStepState.Current : Finished.Step < currentInstallStep ? InstallStepState.Previous : InstallStepState.Upcoming;
                RaisePropertyChanged("CurrentInstallStep");
            }
        }

        /// <summary>
        /// Handles changes raised by any page summary, keeping cross-page values in step and
        /// forwarding busy changes to this view model.
        /// </summary>
        void Summary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "AutoRebootAfterInstallation":
                    // Keeps the Finished summary's AutoReboot in step with the pre-installation
                    // choice, which the Finished handler later reads to decide on a reboot.
                    InstallationSummary.FinishedSummary.AutoReboot = InstallationSummary.PreInstallationSummary.AutoRebootAfterInstallation;
                    break;
                case "IsAdvanced":
                    // All four overrides are cleared first so that leaving the default option
                    // shows these pages again.
                    this.InstallationSummary.InstallationFolderSummary.SkipStepOverride = false;
                    this.InstallationSummary.NetworkConfigurationSummary.SkipStepOverride = false;
                    this.InstallationSummary.CommunicationSettingsSummary.SkipStepOverride = false;
                    this.InstallationSummary.OptionalComponentsSummary.SkipStepOverride = false;
                    // The default install option skips folder, optional components, communication
                    // and network pages.
                    if (this.InstallationSummary.InstallOptionsSummary.IsDefault)
                    {
                        this.InstallationSummary.InstallationFolderSummary.SkipStepOverride = true;
                        this.InstallationSummary.OptionalComponentsSummary.SkipStepOverride = true;
                        this.InstallationSummary.CommunicationSettingsSummary.SkipStepOverride = true;
                        this.InstallationSummary.NetworkConfigurationSummary.SkipStepOverride = true;
                    }
                    break;
                case "SCMessagingServiceCommunicationSucceeded":
                    // After the communication page reports success, the URL is pushed to the
                    // manager and the hosted and domain values are re-read from it into both the
                    // pre-installation and registration summaries.
                    this.OMInstallManager.SCMessagingUrl = this.InstallationSummary.CommunicationSettingsSummary.SCMessagingURL;
                    this.InstallationSummary.PreInstallationSummary.IsHostedServiceCenter = OMInstallManager.IsHosted.HasValue ? OMInstallManager.IsHosted.Value : false;
                    this.InstallationSummary.PreInstallationSummary.VarDomain = OMInstallManager.VarDomainName;
                    this.InstallationSummary.PreInstallationSummary.VarDomainReadOnly = OMInstallManager.VarDomainReadOnly;
                    this.InstallationSummary.RegistrationSummary.IsHostedServiceCenter = OMInstallManager.IsHosted.HasValue ? OMInstallManager.IsHosted.Value : false;
                    this.InstallationSummary.RegistrationSummary.VarDomain = OMInstallManager.VarDomainName;
                    this.InstallationSummary.RegistrationSummary.VarDomainReadOnly = OMInstallManager.VarDomainReadOnly;
                    break;
                case "IsBusy":
                    // Re-raised on this view model because its IsBusy and BusyMessage getters
                    // combine all summaries, so bindings must re-read them when any summary
                    // changes.
                    RaisePropertyChanged("IsBusy");
                    break;
                case "BusyMessage":
                    RaisePropertyChanged("BusyMessage");
                    break;

            }

        }

        /// <summary>
        /// Computed on each read from CurrentInstallStep; it has no change notification of its own.
        /// </summary>
        public MWInstallManager.OMInstallUI.InstallationSteps.InstallationStep CurrentInstallationStep
        {
            get { return GetInstallationStep(CurrentInstallStep); }
        }

        /// <summary>
        /// Maps a step value to its object; returning null for any value outside the ten cases is
        /// what stops Next and Previous at either end of the enum.
        /// </summary>
        private InstallationStep GetInstallationStep(InstallStep step)
        {
            switch (step)
            {
                case InstallStep.InstallOptions:
                    return InstallOptions;
                case InstallStep.InstallationFolder:
                    return InstallationFolder;
                case InstallStep.OptionalComponents:
                    return OptionalComponents;
                case InstallStep.ServiceAccount:
                    return ServiceAccount;
                case InstallStep.CommunicationSettings:
                    return CommunicationSettings;
                case InstallStep.NetworkConfiguration:
                    return NetworkConfiguration;
                case InstallStep.PreInstallation:
                    return PreInstallation;
                case InstallStep.Registration:
                    return Registration;
                case InstallStep.Installation:
                    return Installation;
                case InstallStep.Finished:
                    return Finished;
                default:
                    return null;
            }

        }

        /// <summary>
        /// All commands are created in the constructor; only InstallationStepCommand has a
        /// can-execute check.
        /// </summary>
        public ICommand RegisterCommand { get; set; }
        public ICommand UpgradeCommand { get; set; }
        public ICommand NextCommand { get; set; }
        public ICommand PreviousCommand { get; set; }

        public ICommand InstallationStepCommand { get; set; }
        public ICommand InstallCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand FinishCommand { get; set; }

        /// <summary>
        /// Runs the action at once on a new thread.
        /// </summary>
        private void RunAsync(Action action)
        {
            RunAsync(action, TimeSpan.Zero);
        }

        /// <summary>
        /// Each call starts a new thread that applies the setup culture, waits for the delay and
        /// then runs the action; TimeSpan.Zero means no wait.
        /// </summary>
        private void RunAsync(Action action, TimeSpan delay)
        {
            new Thread(new ThreadStart(new Action(() =>
                 {
                     // New threads do not inherit the UI thread's culture settings, so the culture
                     // is applied here before any resource strings are read on this thread.
                     LocalizationOverwriteSystemCulture.OverwriteSystemCulture();
                     LANRITOR.Setup.SetupLog.Info("new Thread RunAsync CurrentCulture = " + System.Threading.Thread.CurrentThread.CurrentCulture.EnglishName);
                     Thread.Sleep(delay);
                     action();
                 }))).Start();
        }

        /// <summary>
        /// Runs the action directly when already on the dispatcher thread, otherwise waits for it
        /// to run there; when Application.Current is null the action is dropped silently.
        /// </summary>
        private void RunOnUIThread(Action action)
        {
            if (Application.Current != null)
            {
                if (Application.Current.Dispatcher.CheckAccess())
                    action();
                else
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { action();}));
            }
        }

        /// <summary>
        /// Validates the current page and moves forward on a worker thread, skipping pages whose
        /// summary reports SkipStep.
        /// </summary>
        private void NextExecute()
        {
            RunAsync(new Action(() =>
                {
                    // make sure that this step is valid
                    if (this.CurrentInstallationStep.Summary.Validate())
                    {
                        // set next step as the current
                        InstallStep nextStep = CurrentInstallStep + 1;
                        // Advances by one enum value; a null here means there is no page after the
                        // current one and nothing changes.
                        InstallationStep nextStepInstall = GetInstallationStep(nextStep);
                        if (nextStepInstall == null)
                        {
                            return;
                        }
                        // Example: from value 2, if pages 3 and 4 both report SkipStep, the loop
                        // lands on 5; if it runs past the last mapped value it returns without
                        // moving.
                        while (nextStepInstall != null && nextStepInstall.Summary.SkipStep)
                        {
                            nextStep = nextStep + 1;
                            nextStepInstall = GetInstallationStep(nextStep);
                            if (nextStepInstall == null)
                            {
                                return;
                            }
                        }

                        CurrentInstallStep = nextStep;

                        // The registration error is cleared on arrival so an earlier failed
                        // attempt does not show.
                        if (CurrentInstallStep == InstallStep.Registration)
                        {
                            this.InstallationSummary.RegistrationSummary.RegistrationErrorMessage = "";
                        }
                    }
                }));
        }

        /// <summary>
        /// Moves back on the calling thread, with no validation, skipping pages the same way
        /// NextExecute does.
        /// </summary>
        private void PreviousExecute()
        {
            // set previous step as the current
            InstallStep previousStep = CurrentInstallStep - 1;
            InstallationStep previousStepInstall = GetInstallationStep(previousStep);
            if (previousStepInstall == null)
                return;

            // Only the page being left has its validation cleared, and only after a previous page
            // is known to exist.
            this.CurrentInstallationStep.Summary.ClearValidation();

            // If every earlier page reports SkipStep, the walk reaches a null and the wizard stays
            // where it is.
            while (previousStepInstall != null && previousStepInstall.Summary.SkipStep)
            {
                previousStep = previousStep - 1;
                previousStepInstall = GetInstallationStep(previousStep);
                if (previousStepInstall == null)
                    return;
            }

            CurrentInstallStep = previousStep;
        }

        /// <summary>
        /// Jumps straight to the page the view passes in; InstallationStepCanExecute limits this to
        /// pages already passed.
        /// </summary>
        private void InstallationStepExecute(object parameter)
        {
            InstallationStep stepToNavigate = parameter as InstallationStep;
            this.CurrentInstallStep = stepToNavigate.Step;
        }

        /// <summary>
        /// Allows jumping only to pages in the Previous state, and never while installing or once
        /// finished.
        /// </summary>
        private bool InstallationStepCanExecute(object parameter)
        {
            InstallationStep stepToNavigate = parameter as InstallationStep;

            // can only navigate to previous steps
            return stepToNavigate.State == InstallStepState.Previous &&
                this.CurrentInstallStep != InstallStep.Installation &&
                this.CurrentInstallStep != InstallStep.Finished;
        }

        /// <summary>
        /// Validates the page, resets the registration display, pushes domain and service account
        /// values to the manager, then registers on a worker thread; the result comes back through
        /// RegisterCompletedEvent.
        /// </summary>
        private void RegisterExecute()
        {
            // make sure step is valid
            if (this.CurrentInstallationStep.Summary.Validate())
            {
                // Resetting progress, validity and error text first means a retry starts from a
                // clean display.
                RegistrationSummary rs = this.Registration.Summary as RegistrationSummary;
                rs.CurrentInstallationStatus = MWInstallManager.OMInstallUI.Assets.ResourceWrapper.RegistrationControlResourceManager.GetString("RegisteringWithServiceCenter");
                rs.IsRegistering = true;
                rs.CurrentProgressBarValue = 0;
                rs.RegistrationValid = true;
                rs.RegistrationErrorMessage = "";

                this.OMInstallManager.VarDomainName = this.InstallationSummary.RegistrationSummary.VarDomain;
                this.OMInstallManager.MWServiceUserName = this.InstallationSummary.ServiceAccountSummary.Username;
                this.OMInstallManager.MWServicePassword = this.InstallationSummary.ServiceAccountSummary.Password;

                RunAsync(new Action(() =>
                    {
                        // register
                        this.OMInstallManager.Register();
                    }));
            }
        }

        /// <summary>
        /// Called from RegisterCompletedEvent: success jumps to Finished, while failure stays on
        /// the page with the error shown so the user can retry.
        /// </summary>
        private void RegisterExecuted(RegistrationResult result)
        {
            // registration finished
            RegistrationSummary rs = this.Registration.Summary as RegistrationSummary;
            rs.IsRegistering = false;
            rs.RegistrationValid = result.Succeeded;
            if (result.Succeeded)
            {
                CurrentInstallStep = InstallStep.Finished;
            }
            else
            {
                rs.RegistrationErrorMessage = result.ErrorMessage;
            }

        }

        /// <summary>
        /// Validates, switches to the Installation page, then starts the upgrade or install on a
        /// worker thread.
        /// </summary>
        private void InstallExecute()
        {
            // make sure step is valid
            if (this.CurrentInstallationStep.Summary.Validate())
            {
                // The page is set before the work starts because InstallationFinished ignores
                // results unless the wizard is on Installation or Finished.
                CurrentInstallStep = InstallStep.Installation;
                // A manual upgrade does not call CommitInstallationSettings, so page edits are not
                // copied to the manager for it.
                if (this.InstallType == OMInstallManagerType.OMManualUpgrade)
                {

                    RunAsync(new Action(() =>
                    {
                        OMInstallManager.OMManualUpgrade();
                    }));
                }
                else
                {
                    CommitInstallationSettings();
                    RunAsync(new Action(() =>
                    {
                        OMInstallManager.Install();
                    }));
                }
            }
        }

        /// <summary>
        /// Writes the status text straight into the Installation summary for the view to show.
        /// </summary>
        private void UpdateCurrentInstallStatus(string currentInstallStatus)
        {
            (Installation.Summary as InstallationSummary).CurrentInstallationStatus = currentInstallStatus;
        }

        /// <summary>
        /// Moves the bar forward using a seconds count from the manager, and never moves it
        /// backward.
        /// </summary>
        private void UpdateProgressBar(int currentTotalSeconds)
        {

            {
                int currentVal = (Installation.Summary as InstallationSummary).CurrentProgressBarValue;
                // Example: with 600 total seconds and a report of 450, newVal is 150.
                int newVal = OMInstallManager.TotalRequiredTimeInSeconds - currentTotalSeconds;
                // Reports of 0 or of at least the total are ignored, as is any value that would
                // not raise the bar; with the bar at 200, a computed 150 leaves it unchanged.
                if (currentTotalSeconds != 0 && currentTotalSeconds < OMInstallManager.TotalRequiredTimeInSeconds && currentVal < newVal)
                {
                    SetupLog.Info("CurrentProgressBarValue before change = " + (Installation.Summary as InstallationSummary).CurrentProgressBarValue);
                    (Installation.Summary as InstallationSummary).CurrentProgressBarValue = newVal;
                    SetupLog.Info("CurrentProgressBarValue after change = " + (Installation.Summary as InstallationSummary).CurrentProgressBarValue);
                }
            }
        }

        /// <summary>
        /// Copies the install result into the Finished summary and moves to Finished, but only if
        /// the wizard is on Installation or Finished, so a late result cannot pull the user off
        /// another page.
        /// </summary>
        private void InstallationFinished(InstallationResult result)
        {
            if (CurrentInstallStep == InstallStep.Installation ||
                CurrentInstallStep == InstallStep.Finished)
            {
                FinishedSummary fs = Finished.Summary as FinishedSummary;

                fs.InstallationValid = result.Succeeded;
                fs.InstallationErrorMessage = result.ErrorMessage;

                // Success with a non-empty message counts as a warning; for example Succeeded true
                // with ErrorMessage "x" sets InstallSucceededWithWarning, which keeps the window
                // open.
                fs.InstallSucceededWithWarning = result.Succeeded && !string.IsNullOrEmpty(result.ErrorMessage);
                fs.RebootRequired = result.RebootPending;
                fs.WSManRebootPending = result.WSManRebootPending;
                fs.OnsiteManagerName = OmInstallManager.OnsiteManagerDefaultName;
                // Must be set before CurrentInstallStep changes, because the Finished handler
                // reads it at that moment.
                ValidationFailed = !fs.InstallationValid;

                CurrentInstallStep = InstallStep.Finished;
            }
        }

        /// <summary>
        /// Asks for confirmation, then marks the run as cancelled and jumps to Finished.
        /// </summary>
        private void CancelExecute()
        {
            MessageBoxResult result = MessageBox.Show(MWInstallManager.OMInstallUI.Assets.ResourceWrapper.MasterPageResourceManager.GetString("ExitSetup"),
        MWInstallManager.OMInstallUI.Assets.ResourceWrapper.MasterPageResourceManager.GetString("ManagedWorkplace"), MessageBoxButton.YesNo);

            if (result == MessageBoxResult.Yes)
            {
                FinishedSummary fs = Finished.Summary as FinishedSummary;
                fs.UserCancelled = true;
                // UserCancelled is set before the page change so the Finished handler sees it and
                // does not start the automatic shutdown.
                CurrentInstallStep = Finished.Step;
            }
        }

        private void FinishExecute()
        {
            // Ends the process at once with exit code 0, without the normal WPF shutdown sequence.
            Environment.Exit(0);
        }

        /// <summary>
        /// Called when the installation has actually started executing (after prereqs checks are complete).
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OMInstallManager_InstallStartedEvent(object sender, OmInstallManager.InstallStartedEventArgs e)
        {
            (Installation.Summary as InstallationSummary).ProgressBarMaximumValue = e.TotalSeconds;
        }

        /// <summary>
        /// Called when the installation has progress changes (visual, text, etc.).  This occurs
        /// multiple times before the install is finished and is periodic in nature.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OMInstallManager_InstallStatusChangedEvent(object sender, OmInstallManager.InstallStatusChangedEventArgs e)
        {
            // Each status event updates both the text and the progress bar.
            UpdateCurrentInstallStatus(e.CurrentStatus);
            UpdateProgressBar(e.CurrentTotalSeconds);
        }

        /// <summary>
        /// Called when the installation has completed execution.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OMInstallManager_InstallCompletedEvent(object sender, OmInstallManager.InstallCompletedEventArgs e)
        {
            {
                // Converts the event into an InstallationResult so InstallationFinished handles
                // install and upgrade completions the same way.
                InstallationFinished(new InstallationResult() { Succeeded = e.InstallSucceeded, ErrorMessage = e.FriendlyError, RebootPending = e.RebootPending, WSManRebootPending = e.WSManRebootPending });
            }
        }

        /// <summary>
        /// Called when the registration has completed.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event arguments.</param>        
        private void OMInstallManager_RegisterCompletedEvent(object sender, OmInstallManager.RegisterCompletedEventArgs e)
        {
            // Converts the event into a RegistrationResult for RegisterExecuted.
            RegisterExecuted(new RegistrationResult() { Succeeded = e.Succeeded, ErrorMessage = e.FriendlyError });
        }

        /// <summary>
        /// Width for the step menu: each InstallStep label is measured at 13 pixels in the given
        /// typeface, and the widest plus 10 is returned.
        /// </summary>
        public double MenuColumnWidth
        {
            get
            {
                double maxWidth = 0;

                // check the width of each step label until you find the max
                Array stepValues = Enum.GetValues(typeof(InstallStep));
                // Every enum value is looked up in the master page resources by its name, so each
                // step needs a matching resource string.
                foreach (InstallStep step in stepValues)
                {
                    string label = MWInstallManager.OMInstallUI.Assets.ResourceWrapper.MasterPageResourceManager.GetString(step.ToString());
                    FormattedText ft = new FormattedText(label, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, new Typeface("Segoe UI Semi"), 13, Brushes.Black);
                    if (ft.Width > maxWidth) maxWidth = ft.Width;
                }

                // Example: if the widest label measures 118.4, the column is 128.4 wide.
                return maxWidth + 10; // to give some room
            }
        }

        public bool IsBusy
        {
            // The overlay shows while this view model or any page summary is busy.
            get { return isBusy || this.InstallOptions.Summary.IsBusy || this.InstallationFolder.Summary.IsBusy || this.OptionalComponents.Summary.IsBusy || this.ServiceAccount.Summary.IsBusy || this.CommunicationSettings.Summary.IsBusy || this.NetworkConfiguration.Summary.IsBusy || this.PreInstallation.Summary.IsBusy || this.Registration.Summary.IsBusy || this.Installation.Summary.IsBusy || this.Finished.Summary.IsBusy; }
            set { this.isBusy = value; RaisePropertyChanged("IsBusy"); }
        }

        /// <summary>
        /// Setting stores a message and raises the change; reading may replace the stored value
        /// from a summary.
        /// </summary>
        public string BusyMessage
        {
            get
            {
                // Priority: the default text when this view model is busy with no message,
                // otherwise the first busy summary in step order, otherwise the stored value;
                // while busy with a message already set, a busy summary's message still wins.
                if (this.isBusy && string.IsNullOrEmpty(this.busyMessage))
                    this.busyMessage = MWInstallManager.OMInstallUI.Assets.MasterPage.BusyMessage;
                else if (this.InstallOptions.Summary.IsBusy)
                    this.busyMessage = this.InstallOptions.Summary.BusyMessage;
                else if (this.InstallationFolder.Summary.IsBusy)
                    this.busyMessage = this.InstallationFolder.Summary.BusyMessage;
                else if (this.OptionalComponents.Summary.IsBusy)
                    this.busyMessage = this.OptionalComponents.Summary.BusyMessage;
                else if (this.ServiceAccount.Summary.IsBusy)
                    this.busyMessage = this.ServiceAccount.Summary.BusyMessage;
                else if (this.CommunicationSettings.Summary.IsBusy)
                    this.busyMessage = this.CommunicationSettings.Summary.BusyMessage;
                else if (this.NetworkConfiguration.Summary.IsBusy)
                    this.busyMessage = this.NetworkConfiguration.Summary.BusyMessage;
                else if (this.PreInstallation.Summary.IsBusy)
                    this.busyMessage = this.PreInstallation.Summary.BusyMessage;
                else if (this.Registration.Summary.IsBusy)
                    this.busyMessage = this.Registration.Summary.BusyMessage;
                else if (this.Installation.Summary.IsBusy)
                    this.busyMessage = this.Installation.Summary.BusyMessage;
                else if (this.Finished.Summary.IsBusy)
                    this.busyMessage = this.Finished.Summary.BusyMessage;
                // Whatever branch ran, the result is also left in the field, so it is returned
                // again on later reads until replaced.
                return this.busyMessage;
            }
            set { this.busyMessage = value; RaisePropertyChanged("BusyMessage"); }
        }
    }
}
