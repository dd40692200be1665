/*
 * Holds the first step's state for data binding: each setter stores its field, then raises
 * PropertyChanged so bound views refresh. The step always validates, has nothing to clear, and is
 * skipped only when SkipStepOverride is set.
 */
using MWInstallManager.OMInstall;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// The first step: default install, or advanced install that shows the folder, component,
    /// communication and network steps.
    /// </summary>
    public class InstallOptionsSummary : InstallationSummaryBase
    {
        public bool IsDownloadedFromSC
        {
            get { return isDownloadedFromSC; }
            set { isDownloadedFromSC = value; RaisePropertyChanged("IsDownloadedFromSC"); }
        }
        private bool isDownloadedFromSC;

        public string SCMessagingURL
        {
            get { return scMessagingURL; }
            set { scMessagingURL = value; RaisePropertyChanged("SCMessagingURL"); }
        }
        private string scMessagingURL;

        public bool IsAdvanced
        {
            get { return isAdvanced; }
            set { isAdvanced = value; RaisePropertyChanged("IsAdvanced"); }
        }
        private bool isAdvanced;

        /// <summary>
        /// Read-only inverse of IsAdvanced, with no setter and no field of its own.
        /// </summary>
        public bool IsDefault
        {
            get { return !IsAdvanced; }
        }

        public override bool ValidateInternal()
        {
            return true;
        }

        public override void ClearValidation()
        {
        }

        public bool SkipStepOverride
        {
            get { return skipStepOverride; }
            // Raises the change under SkipStep, the name bindings read, because SkipStep returns
            // this value.
            set { skipStepOverride = value; RaisePropertyChanged("SkipStep"); }
        }
        private bool skipStepOverride;

        public override bool SkipStep
        {
            get { return SkipStepOverride; }
        }

        /// <summary>
        /// Hands the install manager to the base class; this step itself never calls it.
        /// </summary>
        public InstallOptionsSummary(OmInstallManager omInstallManager)
            : base(omInstallManager)
        {
        }
    }
}
