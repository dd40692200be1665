/*
 * Holds the service account step's username, password and domain flag, and checks them through the
 * shared install manager. Username and password each have their own valid flag. Both flags start
 * true, so no error shows before the first check, and ClearValidation returns them to that state.
 * The step is skipped exactly when SkipStepOverride is set.
 */
using System;
using MWInstallManager.OMInstall;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// The account the Managed Workplace services run as.
    /// </summary>
    public class ServiceAccountSummary : InstallationSummaryBase
    {
        public string Username
        {
            get { return username; }
            set { username = value; RaisePropertyChanged("Username"); }
        }
        private string username;

        public string Password
        {
            get { return password; }
            set { password = value; RaisePropertyChanged("Password"); }
        }
        private string password;

        /// <summary>
        /// The machine is in a domain: the account may be a domain account.
        /// </summary>
        public bool DomainMachine
        {
            get { return domainMachine; }
            set { domainMachine = value; RaisePropertyChanged("DomainMachine"); }
        }
        private bool domainMachine;

        public bool UsernameValid
        {
            get { return usernameValid; }
            set { usernameValid = value; RaisePropertyChanged("UsernameValid"); }
        }
        private bool usernameValid = true;

        public bool PasswordValid
        {
            get { return passwordValid; }
            set { passwordValid = value; RaisePropertyChanged("PasswordValid"); }
        }
        private bool passwordValid = true;

        public string PasswordErrorMessage
        {
            get { return passwordErrorMessage; }
            set { passwordErrorMessage = value; RaisePropertyChanged("PasswordErrorMessage"); }
        }
        private string passwordErrorMessage;

        public override bool ValidateInternal()
        {
            // A blank or whitespace name fails without calling the manager's name check, which is
            // only reached for a non-blank name.
            UsernameValid = !String.IsNullOrWhiteSpace(Username) && OMInstallManager.IsMWServiceUserNameValid(Username);

            string errMsg = "";
            // An empty password always fails. When the name is invalid, any non-empty password
            // counts as valid and the manager's password check, which needs the name, is not run.
            // Example: Username "" and Password "x" give UsernameValid false and PasswordValid
            // true, so only the name is flagged.
            PasswordValid = !String.IsNullOrEmpty(Password) &&
                (!UsernameValid || OMInstallManager.IsMWServicePasswordValid(Password, Username, out errMsg));
            // errMsg stays "" whenever the manager's password check is not run, so a failure
            // caused by an empty password shows no message text.
            PasswordErrorMessage = errMsg;

            return UsernameValid && PasswordValid;
        }

        public override void ClearValidation()
        {
            UsernameValid = true;
            PasswordValid = true;
            PasswordErrorMessage = "";
        }

        public bool SkipStepOverride
        {
            get { return skipStepOverride; }
            // Notifies SkipStep, the property computed from this field, so its bindings refresh.
            set { skipStepOverride = value; RaisePropertyChanged("SkipStep"); }
        }
        private bool skipStepOverride;

        public override bool SkipStep
        {
            get { return SkipStepOverride; }
        }

        public ServiceAccountSummary(OmInstallManager omInstallManager)
            : base(omInstallManager)
        {
        }
    }
}
