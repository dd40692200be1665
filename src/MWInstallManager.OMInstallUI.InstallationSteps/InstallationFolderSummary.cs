/*
 * Holds the folder step's state for data binding and validates it through the install manager.
 * ValidateInternal copies both chosen paths into the manager, asks it to check them, and stores
 * the result and message in properties the view binds to. ClearValidation resets these to valid
 * with an empty message. The step is skipped only when SkipStepOverride is set.
 */
using MWInstallManager.OMInstall;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// Where the Onsite Manager and SQL Server Express are installed.
    /// </summary>
    public class InstallationFolderSummary : InstallationSummaryBase
    {
        public string OMInstallPath
        {
            get { return omInstallPath; }
            set { omInstallPath = value; RaisePropertyChanged("OMInstallPath"); }
        }
        private string omInstallPath;

        public string SQLInstallPath
        {
            get { return sqlInstallPath; }
            set { sqlInstallPath = value; RaisePropertyChanged("SQLInstallPath"); }
        }
        private string sqlInstallPath;

        /// <summary>
        /// SQL Server Express is already installed: its folder can't be chosen.
        /// </summary>
        public bool SQLInstalled
        {
            get { return sqlInstalled; }
            set { sqlInstalled = value; RaisePropertyChanged("SQLInstalled"); }
        }
        private bool sqlInstalled;

        public bool InstallPathValid
        {
            get { return installPathValid; }
            set { installPathValid = value; RaisePropertyChanged("InstallPathValid"); }
        }
        /// <summary>
        /// Starts true so that no error shows before the first validation.
        /// </summary>
        private bool installPathValid = true;

        public string InstallPathErrorMessage
        {
            get { return installPathErrorMessage; }
            set { installPathErrorMessage = value; RaisePropertyChanged("InstallPathErrorMessage"); }
        }
        private string installPathErrorMessage;

        public override bool ValidateInternal()
        {
            // The paths must reach the manager before the check, because
            // OnStartupValidateDestinationPath takes no paths and reads them from the manager.
            OMInstallManager.DestinationFolder_OM = OMInstallPath;
            OMInstallManager.DestinationFolder_SqlExpress = SQLInstallPath;

            string errMsg;
            InstallPathValid = OMInstallManager.OnStartupValidateDestinationPath(out errMsg);
            // Set even on success, so a message left by an earlier failed check is replaced by
            // whatever the manager now returns.
            InstallPathErrorMessage = errMsg;
            return InstallPathValid;
        }

        public override void ClearValidation()
        {
            InstallPathValid = true;
            InstallPathErrorMessage = "";
        }

        public bool SkipStepOverride
        {
            get { return skipStepOverride; }
            // Notifies under SkipStep, which returns this value.
            set { skipStepOverride = value; RaisePropertyChanged("SkipStep"); }
        }
        private bool skipStepOverride;

        public override bool SkipStep
        {
            get { return SkipStepOverride; }
        }

        public InstallationFolderSummary(OmInstallManager omInstallManager)
            : base(omInstallManager)
        {
        }
    }
}
