/*
 * Groups the wizard's step summaries as independently settable properties, so code can reach any
 * step's state from one object.
 */
namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// The summaries of all steps of the wizard, one per step.
    /// </summary>
    public class CompleteInstallationSummary
    {
        /// <summary>
        /// No constructor fills these, so each property stays null until it is assigned.
        /// </summary>
        public InstallOptionsSummary InstallOptionsSummary { get; set; }

        public InstallationFolderSummary InstallationFolderSummary { get; set; }

        public OptionalComponentsSummary OptionalComponentsSummary { get; set; }

        public ServiceAccountSummary ServiceAccountSummary { get; set; }

        public CommunicationSettingsSummary CommunicationSettingsSummary { get; set; }

        public NetworkConfigurationSummary NetworkConfigurationSummary { get; set; }

        public PreInstallationSummary PreInstallationSummary { get; set; }

        public RegistrationSummary RegistrationSummary { get; set; }

        public InstallationSummary InstallationSummary { get; set; }

        public FinishedSummary FinishedSummary { get; set; }
    }
}
