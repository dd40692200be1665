/*
 * Enumerates the install manager's modes, the ordered wizard steps from options to finish, and
 * whether a step lies before, at or after the current one.
 */
namespace MWInstallManager.OMInstallUI
{
    public enum OMInstallManagerType
    {
        OMNewInstall,
        OMApplianceInstall,
        OMManualUpgrade,
        OMConfiguration,
        OMRegistration
    }

    public enum InstallStep
    {
        /// <summary>
        /// Starting at 0, each step's integer value is its position in the wizard, for example
        /// Installation is 8 and Finished is 9.
        /// </summary>
        InstallOptions = 0,
        InstallationFolder,
        OptionalComponents,
        ServiceAccount,
        CommunicationSettings,
        NetworkConfiguration,
        PreInstallation,
        Registration,
        Installation,
        Finished
    }

    public enum InstallStepState
    {
        Previous,
        Current,
        Upcoming
    }
}
