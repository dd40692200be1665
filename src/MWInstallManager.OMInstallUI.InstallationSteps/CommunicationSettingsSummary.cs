/*
 * Keeps the state of several installer wizard steps as bindable properties, and each setter raises
 * a change notification under the property's own name. The communication step runs in stages. It
 * checks the messaging URL, proxy address and credentials locally. It then copies the proxy choice
 * into the shared install manager and asks the server whether the URL is valid and reachable. For
 * some install types it also checks the server for an existing installation and may prompt the
 * user. Each step class pairs ValidateInternal with ClearValidation, and exposes a read-only
 * SkipStep driven by a settable SkipStepOverride.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Forms;
using MWInstallManager.OMInstall;
using MWInstallManager.OMInstallUI.Assets;
using MessageBox = System.Windows.Forms.MessageBox;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// Keeps the messaging URL and optional proxy settings entered on the communication step. The
    /// URL, proxy address, username and password setters call Trim on the value, so they store a
    /// trimmed copy and assigning null to any of them throws.
    /// </summary>
    public class CommunicationSettingsSummary : InstallationSummaryBase
    {
        public string SCMessagingURL
        {
            get { return scMessagingURL; }
            set { scMessagingURL = value.Trim(); RaisePropertyChanged("SCMessagingURL"); }
        }
        private string scMessagingURL;

        /// <summary>
        /// ValidateInternal first sets this from the local well-formedness check and may set it to
        /// false again after a failed server check; ClearValidation resets it to true.
        /// </summary>
        public bool SCMessagingURLValid
        {
            get { return scMessagingURLValid; }
            set { scMessagingURLValid = value; RaisePropertyChanged("SCMessagingURLValid"); }
        }
        private bool scMessagingURLValid;

        /// <summary>
        /// Resource key for the URL error. ValidateInternal writes it only when a check fails, so
        /// an earlier key stays in place until ClearValidation empties it.
        /// </summary>
        public string SCMessagingURLErrorKey
        {
            get { return scMessagingURLErrorKey; }
            set { scMessagingURLErrorKey = value; RaisePropertyChanged("SCMessagingURLErrorKey"); }
        }
        private string scMessagingURLErrorKey;

        public bool SCMessagingServiceCommunicationSucceeded
        {
            get { return scMessagingServiceCommunicationSucceeded; }
            set { scMessagingServiceCommunicationSucceeded = value; RaisePropertyChanged("SCMessagingServiceCommunicationSucceeded"); }
        }
        private bool scMessagingServiceCommunicationSucceeded;

        /// <summary>
        /// Filled from the errMsg out parameter when a server check fails; ClearValidation resets
        /// it to an empty string.
        /// </summary>
        public string SCMessagingServiceCommunicationFriendlyError
        {
            get { return scMessagingServiceCommunicationFriendlyError; }
            set { scMessagingServiceCommunicationFriendlyError = value; RaisePropertyChanged("SCMessagingServiceCommunicationFriendlyError"); }
        }
        private string scMessagingServiceCommunicationFriendlyError;

        /// <summary>
        /// When false, ValidateInternal treats the proxy address, username and password as valid
        /// whatever they hold, and does not copy them into the install manager.
        /// </summary>
        public bool UseProxy
        {
            get { return useProxy; }
            set { useProxy = value; RaisePropertyChanged("UseProxy"); }
        }
        private bool useProxy;

        public string ProxyServerAddress
        {
            get { return proxyServerAddress; }
            set { proxyServerAddress = value.Trim(); RaisePropertyChanged("ProxyServerAddress"); }
        }
        private string proxyServerAddress;

        public bool ProxyServerAddressValid
        {
            get { return proxyServerAddressValid; }
            set { proxyServerAddressValid = value; RaisePropertyChanged("ProxyServerAddressValid"); }
        }
        private bool proxyServerAddressValid;

        public string ProxyServerAddressErrorKey
        {
            get { return proxyServerAddressErrorKey; }
            set { proxyServerAddressErrorKey = value; RaisePropertyChanged("ProxyServerAddressErrorKey"); }
        }
        private string proxyServerAddressErrorKey;

        /// <summary>
        /// Set from radio buttons through AuthenticationModeConverter. Any value other than None
        /// makes the username and password mandatory while UseProxy is true.
        /// </summary>
        public AuthenticationSchemes AuthenticationMode
        {
            get { return authenticationMode; }
            set { authenticationMode = value; RaisePropertyChanged("AuthenticationMode"); }
        }
        private AuthenticationSchemes authenticationMode;

        public string Username
        {
            get { return username; }
            set { username = value.Trim(); RaisePropertyChanged("Username"); }
        }
        private string username;

        public bool UsernameValid
        {
            get { return usernameValid; }
            set { usernameValid = value; RaisePropertyChanged("UsernameValid"); }
        }
        private bool usernameValid;

        public string UsernameErrorKey
        {
            get { return usernameErrorKey; }
            set { usernameErrorKey = value; RaisePropertyChanged("UsernameErrorKey"); }
        }
        private string usernameErrorKey;

        public string Password
        {
            get { return password; }
            set { password = value.Trim(); RaisePropertyChanged("Password"); }
        }
        private string password;

        public bool PasswordValid
        {
            get { return passwordValid; }
            set { passwordValid = value; RaisePropertyChanged("PasswordValid"); }
        }
        private bool passwordValid;

        public string PasswordErrorKey
        {
            get { return passwordErrorKey; }
            set { passwordErrorKey = value; RaisePropertyChanged("PasswordErrorKey"); }
        }
        private string passwordErrorKey;

        /// <summary>
        /// Runs all local checks first and returns false if any fails. Otherwise it pushes the
        /// proxy choice to the install manager, checks the URL and then the connection on the
        /// server, and for appliance, manual upgrade and new installs also checks for an existing
        /// installation. Returns true only if every stage succeeds. Once IsBusy is raised, every
        /// return sets it back to false.
        /// </summary>
        public override bool ValidateInternal()
        {
            // In URL only ASCII chars are allowed.
            SCMessagingURLValid = Uri.IsWellFormedUriString(SCMessagingURL, UriKind.Absolute);
            // Only an absolute URI passes. For example, a bare host name with no scheme is parsed
            // as relative and fails, and an empty string also fails.
            if (!SCMessagingURLValid)
            {
                SCMessagingURLErrorKey = "SCMessagingURLInvalid";
            }

            // With no proxy the address counts as valid whatever it holds, so an empty or leftover
            // address does not block the step.
            ProxyServerAddressValid = !UseProxy || Uri.IsWellFormedUriString(ProxyServerAddress, UriKind.Absolute);
            if (!ProxyServerAddressValid)
            {
                ProxyServerAddressErrorKey = "ProxyServerAddressInvalid";
            }
            // Username and password are required fields if server require the authentication.
            // Also, we don't allow yser to use invalid string for username
            UsernameValid = !UseProxy || AuthenticationMode == AuthenticationSchemes.None || 
                (!String.IsNullOrWhiteSpace(Username) && Username.IndexOfAny("\"/[]:;|=,+*?<>".ToCharArray()) == -1);
            // A username passes when no proxy is used, when authentication is None, or when it is
            // non-blank and contains none of the listed characters. For example, "user:1" fails on
            // the colon, while a backslash is not in the list and is accepted.
            if (!UsernameValid)
            {
                UsernameErrorKey = "UsernameInvalid";
            }

            PasswordValid = !UseProxy || AuthenticationMode == AuthenticationSchemes.None ||
                (!String.IsNullOrWhiteSpace(Password));
            // The password must only be non-blank, under the same proxy and authentication
            // conditions as the username; its content is not checked further.
            if (!PasswordValid)
            {
                PasswordErrorKey = "PasswordInvalid";
            }

            // All four local checks run before this test, so every failing field gets its error
            // key in one pass rather than stopping at the first.
            if (!SCMessagingURLValid || !ProxyServerAddressValid || !UsernameValid || !PasswordValid)
            {
                return false;
            }

            // Proxy details reach the install manager only when a proxy is used, but the UseProxy
            // flag is always written, so the server calls below run with the current choice.
            if (UseProxy)
            {
                OMInstallManager.ProxyServerAddress = ProxyServerAddress;
                OMInstallManager.ProxyAuthenticationMode = AuthenticationMode;
                OMInstallManager.ProxyAuthenticationUsername = Username;
                OMInstallManager.ProxyAuthenticationPassword = Password;
            }
            OMInstallManager.UseProxy = UseProxy;
            // The busy state is set before the server calls, which run synchronously inside this
            // method.
            IsBusy = true;
            BusyMessage = Assets.CommunicationSettingsControl.CommunicatingWithServiceCenter;
            string errMsg;
            // The URL check must pass before the communication check is attempted, and both return
            // their server-side message through errMsg.
            SCMessagingServiceCommunicationSucceeded = OMInstallManager.IsSCMessagingURLValid(SCMessagingURL, out errMsg);
            if (SCMessagingServiceCommunicationSucceeded)
            {
                SCMessagingServiceCommunicationSucceeded = OMInstallManager.IsCommunicationOK(SCMessagingURL, out errMsg);
                if (!SCMessagingServiceCommunicationSucceeded)
                {
                    // A non-empty errMsg becomes the friendly error and ends the method with
                    // false. An empty one sets the inaccessible key and falls through to the final
                    // return, which also yields false because the success flag is already false.
                    SCMessagingServiceCommunicationFriendlyError = errMsg;
                    SCMessagingURLValid = false;

                    if (String.IsNullOrEmpty(errMsg))
                    {
                        SCMessagingURLErrorKey = "SCMessagingURLInaccessible";
                    }
                    else
                    {
                        IsBusy = false;
                        return false;
                    }
                }
            }
            else
            {
                // When the URL check fails, a non-empty errMsg becomes the friendly error and the
                // existing error key is left unchanged; only an empty errMsg sets the invalid-URL
                // key.
                SCMessagingServiceCommunicationFriendlyError = errMsg;
                SCMessagingURLValid = false;
                if (String.IsNullOrEmpty(errMsg))
                {
                    SCMessagingURLErrorKey = "SCMessagingURLInvalid";
                }
            }

            // Reached only when both server checks passed. The save flag is raised before the
            // existing-installation checks below, and this method never sets it back to false.
            if (SCMessagingServiceCommunicationSucceeded)
            {
                // We need to save the Url to the MWSetup.ini in case reboot is required after this step is done (finished control).
                // Remove the saved url if the user says no to migration.
                OMInstallManager.NeedToSaveUrlToConfigFile = true;

                // Only these three install types ask the server about an existing installation;
                // for other types the communication result is returned as it is.
                if (InstallType == OMInstallManagerType.OMApplianceInstall
                    || InstallType == OMInstallManagerType.OMManualUpgrade
                    || InstallType == OMInstallManagerType.OMNewInstall)
                {
                    LANRITOR.Common.OMInstall.SCOmInstallCheckResponse omInstallCheckResponse =
                        OMInstallManager.CheckForExistingOMInstallation();

                    // If there is database available, then what saved in the registry must be invalid and we had to do database migration
                    // since the server name in SC must point to another machine.
                    if (!OmInstallManager.MWDataExist && omInstallCheckResponse.DoesOMAlreadyExist)
                    {
                        // Together with the condition above: when no local data exists but the
                        // server already records an installation, an error naming the existing
                        // site is shown and the step fails. The OK/Cancel prompt below is then
                        // skipped because the success flag is false.
                        MessageBox.Show(
                            string.Format(ResourceWrapper.FinishedControlResourceManager.GetString("BadMigrationMessage"),
                                omInstallCheckResponse.ExistingOMSiteName),
                            ResourceWrapper.MasterPageResourceManager.GetString("ManagedWorkplace"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error,
                            MessageBoxDefaultButton.Button2);

                        SCMessagingServiceCommunicationSucceeded = false;
                    }

                    if (SCMessagingServiceCommunicationSucceeded && !omInstallCheckResponse.Success)
                    {
                        // If the server reports the check as unsuccessful, the warning text is
                        // built from the response. Pressing OK lets the step pass and any other
                        // result fails it.
                        DialogResult dr = MessageBox.Show(
                            OMInstallManager.ConstructSCOmInstallCheckResponse(omInstallCheckResponse),
                            ResourceWrapper.MasterPageResourceManager.GetString("ManagedWorkplace"),
                            MessageBoxButtons.OKCancel,
                            MessageBoxIcon.Warning,
                            MessageBoxDefaultButton.Button2);

                        if (dr == DialogResult.OK)
                        {
                            SCMessagingServiceCommunicationSucceeded = true;
                        }
                        else
                        {
                            SCMessagingServiceCommunicationSucceeded = false;
                        }
                    }
                }
            }
            // Both the successful path and the server failures that did not return early end here
            // with the busy state cleared.
            IsBusy = false;
            return SCMessagingServiceCommunicationSucceeded;
        }

        /// <summary>
        /// Marks every field valid and empties every message, so error keys and server text from an
        /// earlier ValidateInternal do not stay in place.
        /// </summary>
        public override void ClearValidation()
        {
            SCMessagingURLValid = true;
            SCMessagingURLErrorKey = "";

            SCMessagingServiceCommunicationSucceeded = true;
            SCMessagingServiceCommunicationFriendlyError = "";

            ProxyServerAddressValid = true;
            ProxyServerAddressErrorKey = "";

            UsernameValid = true;
            UsernameErrorKey = "";

            PasswordValid = true;
            PasswordErrorKey = "";
        }

        /// <summary>
        /// SkipStep has no setter, so this setter raises the SkipStep notification to make bound
        /// readers read it again.
        /// </summary>
        public bool SkipStepOverride
        {
            get
            {
                return skipStepOverride;
            }
            set
            {
                skipStepOverride = value;
                RaisePropertyChanged("SkipStep");
            }
        }
        private bool skipStepOverride;

        public override bool SkipStep
        {
            get { return SkipStepOverride; }
        }

        /// <summary>
        /// The step starts out skipped; SkipStepOverride must be set to false elsewhere for it to
        /// take part.
        /// </summary>
        public CommunicationSettingsSummary(OmInstallManager omInstallManager)
            : base(omInstallManager)
        {
            SkipStepOverride = true; // For SC and migration install.
        }
    }

    /// <summary>
    /// Holds only the auto-scan choice. Validation always passes, there is nothing to clear, and
    /// the constructor marks the step as skipped through SkipStepOverride.
    /// </summary>
    public class NetworkConfigurationSummary : InstallationSummaryBase
    {
        public bool AutoScan
        {
            get
            {
                return autoScan;
            }
            set
            {
                autoScan = value;
                RaisePropertyChanged("AutoScan");
            }
        }
        private bool autoScan;

        public override bool ValidateInternal()
        {
            return true;
        }

        public override void ClearValidation()
        {
        }

        public bool SkipStepOverride
        {
            get
            {
                return skipStepOverride;
            }
            set
            {
                skipStepOverride = value;
                RaisePropertyChanged("SkipStep");
            }
        }
        private bool skipStepOverride;

        public override bool SkipStep
        {
            get { return SkipStepOverride; }
        }

        public NetworkConfigurationSummary(OmInstallManager omInstallManager)
            : base(omInstallManager)
        {
            SkipStepOverride = true; // For SC and migration install.
        }
    }

    /// <summary>
    /// Holds the domain value and reboot choice for the pre-installation step. Validation checks
    /// the domain locally and then on the server, and runs a disk-space check that can only warn.
    /// </summary>
    public class PreInstallationSummary : InstallationSummaryBase
    {
        public bool IsHostedServiceCenter
        {
            get
            {
                return isHostedServiceCenter;
            }
            set
            {
                isHostedServiceCenter = value;
                RaisePropertyChanged("IsHostedServiceCenter");
            }
        }
        private bool isHostedServiceCenter;

        public string VarDomain
        {
            get
            {
                return varDomain;
            }
            set
            {
                // Trimmed on every assignment, so assigning null throws; the constructor starts
                // the field as an empty string.
                varDomain = value.Trim();
                RaisePropertyChanged("VarDomain");
            }
        }
        private string varDomain;

        /// <summary>
        /// VarDomain is readonly in upgrade.
        /// </summary>
        public bool VarDomainReadOnly
        {
            get
            {
                return varDomainReadOnly;
            }
            set
            {
                varDomainReadOnly = value;
                RaisePropertyChanged("VarDomainReadOnly");
            }
        }
        private bool varDomainReadOnly;

        public bool VarDomainValid
        {
            get
            {
                return varDomainValid;
            }
            set
            {
                varDomainValid = value;
                RaisePropertyChanged("VarDomainValid");
            }
        }
        private bool varDomainValid;

        public string VarDomainErrorKey
        {
            get
            {
                return varDomainErrorKey;
            }
            set
            {
                varDomainErrorKey = value;
                RaisePropertyChanged("VarDomainErrorKey");
            }
        }
        private string varDomainErrorKey;

        /// <summary>
        /// Auto reboot after installation.
        /// </summary>
        public bool AutoRebootAfterInstallation
        {
            get
            {
                return autoRebootAfterInstallation;
            }
            set
            {
                autoRebootAfterInstallation = value;
                RaisePropertyChanged("AutoRebootAfterInstallation");
            }
        }
        private bool autoRebootAfterInstallation;

        public PreInstallationSummary(OmInstallManager omInstallManager) 
            : base(omInstallManager)
        {
            VarDomain = "";
        }

        /// <summary>
        /// Appliance installs pass with no check at all. Other types need a non-blank domain only
        /// for a hosted service center, then always ask the server through IsVarDomainNameValid,
        /// even with an empty domain when the service center is not hosted.
        /// </summary>
        public override bool ValidateInternal()
        {
            if (InstallType == OMInstallManagerType.OMApplianceInstall)
            {
                VarDomainValid = true;
                return VarDomainValid;
            }

            // For example, a hosted service center with VarDomain "" gives false, and the method
            // returns before any server call, so IsBusy is never raised on that path.
            VarDomainValid = !IsHostedServiceCenter || !String.IsNullOrWhiteSpace(VarDomain);
            if (!VarDomainValid)
            {
                VarDomainErrorKey = "VarDomainInvalid";
            }

            if (!VarDomainValid)
            {
                return false;
            }

            IsBusy = true;
            string errMsg;
            // The server's answer replaces the local result, and errMsg carries its text for the
            // upgrade message below.
            VarDomainValid = OMInstallManager.IsVarDomainNameValid(VarDomain, out errMsg);
            if (!VarDomainValid)
            {
                VarDomainErrorKey = "VarDomainInvalid";
            }

            if (!VarDomainValid)
            {
                IsBusy = false;
                // Only manual upgrades show a message box. It wraps the server error and adds a
                // hint built from the current messaging URL and domain, with a blank line between
                // them. Other types just return false with the error key set.
                if (InstallType == OMInstallManagerType.OMManualUpgrade)
                {
                    errMsg = string.Format(ResourceWrapper.MasterPageResourceManager.GetString("FailedToCommunicateWithSC"),
                        errMsg);
                    errMsg += Environment.NewLine;
                    errMsg += Environment.NewLine;
                    errMsg += string.Format(ResourceWrapper.MasterPageResourceManager.GetString("PleaseMakeSureUpgradeSC"),
                        OMInstallManager.SCMessagingUrl, VarDomain);

                    System.Windows.MessageBox.Show(errMsg, "MIDALIN Managed Workplace Onsite Manager Setup", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return false;
            }

            // We don't allow the user skipping disk space validation for new installation and
            // appliance installation even user say yes to pre-validation dialog box.
            if (InstallType == OMInstallManagerType.OMNewInstall || InstallType == OMInstallManagerType.OMApplianceInstall)
            {
                // A failed disk check only shows a warning. The value returned below is still
                // VarDomainValid, so low disk space does not fail the step here.
                bool validateResult = OMInstallManager.IsDiskSpaceOK_Warning(out errMsg);
                if (!validateResult)
                {
                    System.Windows.MessageBox.Show(errMsg, "MIDALIN Managed Workplace Onsite Manager Setup", 
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            IsBusy = false;
            return VarDomainValid;
        }

        /// <summary>
        /// Resets only the domain flag and key; the entered values are kept.
        /// </summary>
        public override void ClearValidation()
        {
            VarDomainValid = true;
            VarDomainErrorKey = "";
        }

        /// <summary>
        /// The constructor never sets this, so it stays false and the step is not skipped unless
        /// something else sets it.
        /// </summary>
        public bool SkipStepOverride
        {
            get
            {
                return skipStepOverride;
            }
            set
            {
                skipStepOverride = value;
                RaisePropertyChanged("SkipStep");
            }
        }
        private bool skipStepOverride;

        public override bool SkipStep
        {
            get { return SkipStepOverride; }
        }
    }

    /// <summary>
    /// Holds registration progress and the domain used to register. Unlike the pre-installation
    /// step, this domain is not trimmed and starts as "Default", and the constructor copies its
    /// read-only flag from the install manager.
    /// </summary>
    public class RegistrationSummary : InstallationSummaryBase
    {
        public string CurrentInstallationStatus
        {
            get { return currentInstallationStatus; }
            set { currentInstallationStatus = value; RaisePropertyChanged("CurrentInstallationStatus"); }
        }
        private string currentInstallationStatus;

        public int CurrentProgressBarValue
        {
            get { return currentProgressBarValue; }
            set { currentProgressBarValue = value; RaisePropertyChanged("CurrentProgressBarValue"); }
        }
        private int currentProgressBarValue;

        public bool IsRegistering
        {
            get { return isRegistering; }
            set { isRegistering = value; RaisePropertyChanged("IsRegistering"); }
        }
        private bool isRegistering;

        public bool RegistrationValid
        {
            get { return registrationValid; }
            set { registrationValid = value; RaisePropertyChanged("RegistrationValid"); }
        }
        private bool registrationValid;

        public string RegistrationErrorMessage
        {
            get { return registrationErrorMessage; }
            set { registrationErrorMessage = value; RaisePropertyChanged("RegistrationErrorMessage"); }
        }
        private string registrationErrorMessage;

        public bool IsHostedServiceCenter
        {
            get
            {
                return isHostedServiceCenter;
            }
            set
            {
                isHostedServiceCenter = value;
                RaisePropertyChanged("IsHostedServiceCenter");
                // SkipStep is notified here too, although its getter reads only SkipStepOverride.
                RaisePropertyChanged("SkipStep");
            }
        }
        private bool isHostedServiceCenter;

        public string VarDomain
        {
            get
            {
                return varDomain;
            }
            set
            {
                varDomain = value;
                RaisePropertyChanged("VarDomain");
            }
        }
        private string varDomain;

        public bool VarDomainValid
        {
            get
            {
                return varDomainValid;
            }
            set
            {
                varDomainValid = value;
                RaisePropertyChanged("VarDomainValid");
            }
        }
        private bool varDomainValid;

        public string VarDomainErrorKey
        {
            get
            {
                return varDomainErrorKey;
            }
            set
            {
                varDomainErrorKey = value;
                RaisePropertyChanged("VarDomainErrorKey");
            }
        }
        private string varDomainErrorKey;

        public bool VarDomainReadOnly
        {
            get
            {
                return varDomainReadOnly;
            }

            set
            {
                varDomainReadOnly = value;
                RaisePropertyChanged("VarDomainReadOnly");
            }
        }
        private bool varDomainReadOnly;

        public RegistrationSummary(OmInstallManager omInstallManager) 
            : base(omInstallManager)
        {
            VarDomain = "Default";
            VarDomainReadOnly = omInstallManager.VarDomainReadOnly;
            SkipStepOverride = true; // For SC and migration install.
        }

        /// <summary>
        /// Uses the same two-stage domain check as the pre-installation step, but has no appliance
        /// shortcut, upgrade message or disk check. A failed local check returns before IsBusy is
        /// raised.
        /// </summary>
        public override bool ValidateInternal()
        {
            VarDomainValid = !IsHostedServiceCenter || !String.IsNullOrWhiteSpace(VarDomain);
            if (!VarDomainValid)
            {
                VarDomainErrorKey = "VarDomainInvalid";
                return false;
            }
            IsBusy = true;
            string errMsg;
            VarDomainValid = OMInstallManager.IsVarDomainNameValid(VarDomain, out errMsg);
            if (!VarDomainValid)
            {
                VarDomainErrorKey = "VarDomainInvalid";
            }
            IsBusy = false;
            return VarDomainValid;
        }

        public override void ClearValidation()
        {
            VarDomainValid = true;
            VarDomainErrorKey = "";
        }

        public bool SkipStepOverride
        {
            get
            {
                return skipStepOverride;
            }
            set
            {
                skipStepOverride = value;
                RaisePropertyChanged("SkipStep");
            }
        }
        private bool skipStepOverride;

        /// <summary>
        /// The result depends only on SkipStepOverride; IsHostedServiceCenter plays no part in it.
        /// </summary>
        public override bool SkipStep
        {
            get 
            {
                if (SkipStepOverride)
                {
                    return true;
                }
                
                return false; 
            }
        }
    }

    /// <summary>
    /// Carries the status text and progress values that InstallationControl reads and updates.
    /// Validation always passes, and SkipStepOverride stays false unless it is set.
    /// </summary>
    public class InstallationSummary : InstallationSummaryBase
    {
        public string CurrentInstallationStatus
        {
            get { return currentInstallationStatus; }
            set { currentInstallationStatus = value; RaisePropertyChanged("CurrentInstallationStatus"); }
        }
        private string currentInstallationStatus;

        public int CurrentProgressBarValue
        {
            get { return currentProgressBarValue; }
            set { currentProgressBarValue = value; RaisePropertyChanged("CurrentProgressBarValue"); }
        }
        private int currentProgressBarValue;

        /// <summary>
        /// Upper bound that InstallationControl checks before taking CurrentProgressBarValue over
        /// its own counter.
        /// </summary>
        public int ProgressBarMaximumValue
        {
            get { return progressBarMaximumValue; }
            set { progressBarMaximumValue = value; RaisePropertyChanged("ProgressBarMaximumValue"); }
        }
        private int progressBarMaximumValue;

        public override bool ValidateInternal()
        {
            return true;
        }

        public override void ClearValidation()
        {
        }

        public InstallationSummary(OmInstallManager omInstallManager)
            : base(omInstallManager)
        {
            
        }

        public bool SkipStepOverride
        {
            get
            {
                return skipStepOverride;
            }
            set
            {
                skipStepOverride = value;
                RaisePropertyChanged("SkipStep");
            }
        }
        private bool skipStepOverride;

        public override bool SkipStep
        {
            get { return SkipStepOverride; }
        }
    }

    /// <summary>
    /// Collects outcome flags and messages for the final step. It never fails validation, has
    /// nothing to clear, and is skipped only if SkipStepOverride is set.
    /// </summary>
    public class FinishedSummary : InstallationSummaryBase
    {
        public bool FatalErrorOccurred
        {
            get { return fatalErrorOccurred; }
            set { fatalErrorOccurred = value; RaisePropertyChanged("FatalErrorOccurred"); }
        }
        private bool fatalErrorOccurred;

        public string FatalErrorMessage
        {
            get { return fatalErrorMessage; }
            set { fatalErrorMessage = value; RaisePropertyChanged("FatalErrorMessage"); }
        }
        private string fatalErrorMessage;

        public bool UserCancelled
        {
            get { return userCancelled; }
            set { userCancelled = value; RaisePropertyChanged("UserCancelled"); }
        }
        private bool userCancelled;

        public string OnsiteManagerName
        {
            get { return onsiteManagerName; }
            set { onsiteManagerName = value; RaisePropertyChanged("OnsiteManagerName"); }
        }
        private string onsiteManagerName;

        public bool NeedToRunDBUpgradeForMigration
        {
            get { return needToRunDBUpgradeForMigration; }
            set { needToRunDBUpgradeForMigration = value; RaisePropertyChanged("NeedToRunDBUpgradeForMigration"); }
        }
        private bool needToRunDBUpgradeForMigration;

        /// <summary>
        /// We must reboot. After reboot, we will continue.
        /// Auto reboot is for this situation.
        /// </summary>
        public bool AutoReboot
        {
            get { return autoReboot; }
            set { autoReboot = value; RaisePropertyChanged("AutoReboot"); }
        }
        private bool autoReboot;

        public bool RebootRequired
        {
            get { return rebootRequired; }
            set { rebootRequired = value; RaisePropertyChanged("RebootRequired"); }
        }
        private bool rebootRequired;

        public bool WSManRebootPending
        {
            get { return wsManRebootPending; }
            set { wsManRebootPending = value; RaisePropertyChanged("WSManRebootPending"); }
        }
        private bool wsManRebootPending;

        public bool InstallationValid
        {
            get { return installationValid; }
            set { installationValid = value; RaisePropertyChanged("InstallationValid"); }
        }
        private bool installationValid;

        public string InstallationErrorMessage
        {
            get { return installationErrorMessage; }
            set { installationErrorMessage = value; RaisePropertyChanged("InstallationErrorMessage"); }
        }
        private string installationErrorMessage;

        public override bool ValidateInternal()
        {
            return true;
        }

        public override void ClearValidation()
        {
        }

        public FinishedSummary(OmInstallManager omInstallManager)
            : base(omInstallManager)
        {
            
        }

        /// <summary>
        /// Set this flag if OM isntall was successfull but with some warning involved. Example is when rebboot is required.
        /// </summary>
        public bool InstallSucceededWithWarning { get; set; }

        public bool SkipStepOverride
        {
            get
            {
                return skipStepOverride;
            }
            set
            {
                skipStepOverride = value;
                RaisePropertyChanged("SkipStep");
            }
        }
        private bool skipStepOverride;

        public override bool SkipStep
        {
            get { return SkipStepOverride; }
        }
    }
}
