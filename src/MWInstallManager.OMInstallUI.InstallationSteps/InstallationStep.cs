/*
 * Wraps one wizard step for data binding: it holds the step kind and its display state, and looks
 * up the matching summary in the CompleteInstallationSummary given at construction. Nothing is
 * cached, so each read of Summary returns whatever that shared object holds for the current step
 * at that moment. Setting Step raises change notices for both Step and Summary, so a bound view
 * re-reads the summary. Setting State notifies only State.
 */
using System.ComponentModel;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// One step of the wizard: which step it is, its state against the current step, and its summary.
    /// </summary>
    public class InstallationStep : INotifyPropertyChanged
    {
        /// <summary>
        /// The object the Summary getter reads from. It is set once and never replaced, so each
        /// step built on the same object sees the same summaries.
        /// </summary>
        private readonly CompleteInstallationSummary installationSummary;
        private InstallStep step;
        private InstallStepState state;

        public InstallationStep(CompleteInstallationSummary installationSummary)
        {
            this.installationSummary = installationSummary;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public InstallStep Step
        {
            get { return step; }
            // Summary is derived from step, so it is announced together with Step. Without the
            // second notice, a binding to Summary would keep showing the previous step's summary.
            set { step = value; RaisePropertyChanged("Step"); RaisePropertyChanged("Summary"); }
        }

        public InstallStepState State
        {
            get { return state; }
            set { state = value; RaisePropertyChanged("State"); }
        }

        public InstallationSummaryBase Summary
        {
            get
            {
                switch (step)
                {
                    case InstallStep.InstallOptions:
                        return installationSummary.InstallOptionsSummary;
                    case InstallStep.InstallationFolder:
                        return installationSummary.InstallationFolderSummary;
                    case InstallStep.OptionalComponents:
                        return installationSummary.OptionalComponentsSummary;
                    case InstallStep.ServiceAccount:
                        return installationSummary.ServiceAccountSummary;
                    case InstallStep.CommunicationSettings:
                        return installationSummary.CommunicationSettingsSummary;
                    case InstallStep.NetworkConfiguration:
                        return installationSummary.NetworkConfigurationSummary;
                    case InstallStep.PreInstallation:
                        return installationSummary.PreInstallationSummary;
                    case InstallStep.Registration:
                        return installationSummary.RegistrationSummary;
                    case InstallStep.Installation:
                        return installationSummary.InstallationSummary;
                    case InstallStep.Finished:
                        return installationSummary.FinishedSummary;
                    default:
                        // A step value not listed above yields null, which a binding shows as an
                        // empty summary.
                        return null;
                }
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            // The handler is copied first, so a subscriber removed between the null check and the
            // call can't cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
