/*
 * Holds the optional-components step's choices as notifying flags: whether MBSA and the SQL tools
 * are already installed, whether each should be installed, and the SQL tools' validation state and
 * message. Validation looks only at the SQL tools choice. It passes unless the tools are requested
 * and the install manager's OS check for SQL Express Management Studio fails. MBSA choices are
 * never checked. The step is skipped exactly when SkipStepOverride is set.
 */
using MWInstallManager.OMInstall;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// The optional components: MBSA and the SQL Server management tools.
    /// </summary>
    public class OptionalComponentsSummary : InstallationSummaryBase
    {
        public bool MBSAInstalled
        {
            get { return mbsaInstalled; }
            set { mbsaInstalled = value; RaisePropertyChanged("MBSAInstalled"); }
        }
        private bool mbsaInstalled;

        public bool NeedToInstallMBSA
        {
            get { return needToInstallMBSA; }
            set { needToInstallMBSA = value; RaisePropertyChanged("NeedToInstallMBSA"); }
        }
        private bool needToInstallMBSA;

        public bool SQLToolsInstalled
        {
            get { return sqlToolsInstalled; }
            set { sqlToolsInstalled = value; RaisePropertyChanged("SQLToolsInstalled"); }
        }
        private bool sqlToolsInstalled;

        public bool NeedToInstallSQLTools
        {
            get { return needToInstallSQLTools; }
            set { needToInstallSQLTools = value; RaisePropertyChanged("NeedToInstallSQLTools"); }
        }
        private bool needToInstallSQLTools;

        public bool SQLToolsValid
        {
            get { return sqlToolsValid; }
            set { sqlToolsValid = value; RaisePropertyChanged("SQLToolsValid"); }
        }
        /// <summary>
        /// Starts true so that a view shows no error before the first validation.
        /// </summary>
        private bool sqlToolsValid = true;

        public string SQLToolsErrorMessage
        {
            get { return sqlToolsErrorMessage; }
            set { sqlToolsErrorMessage = value; RaisePropertyChanged("SQLToolsErrorMessage"); }
        }
        private string sqlToolsErrorMessage;

        public override bool ValidateInternal()
        {
            // The management tools can only be installed where SQL Server Express runs.
            SQLToolsValid = !NeedToInstallSQLTools || OMInstallManager.OnStartupValidateOSVersionForSQLExpressManagedStudio();
            // The message is set only on failure. After a later success the old text stays in
            // place until ClearValidation empties it, so a view should show it only while
            // SQLToolsValid is false.
            if (!SQLToolsValid)
            {
                SQLToolsErrorMessage = string.Format(Assets.MasterPage.SQLExpressOSRequirement, Assets.OptionalComponentsControl.SQLServerTools);
            }
            return SQLToolsValid;
        }

        public override void ClearValidation()
        {
            SQLToolsValid = true;
            // Empty rather than null, so a bound text shows nothing.
            SQLToolsErrorMessage = "";
        }

        public bool SkipStepOverride
        {
            get { return skipStepOverride; }
            // Raises the notice for SkipStep, not for SkipStepOverride, because SkipStep is
            // computed from this field and its bindings must refresh.
            set { skipStepOverride = value; RaisePropertyChanged("SkipStep"); }
        }
        private bool skipStepOverride;

        public override bool SkipStep
        {
            get { return SkipStepOverride; }
        }

        public OptionalComponentsSummary(OmInstallManager omInstallManager)
            : base(omInstallManager)
        {
        }
    }
}
