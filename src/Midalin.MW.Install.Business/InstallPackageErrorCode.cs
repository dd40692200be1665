/*
 * Gives each install result a number; only NoError and NotAdministrator have explicit values and
 * the rest count on by position, so inserting or reordering a member shifts every later number the
 * registry and Service Center receive.
 */
namespace Midalin.MW.Install.Business
{
    /// <summary>
    /// the result of an install package, sent to the Service Center and written to the registry as a number
    /// </summary>
    public enum InstallPackageErrorCode
    {
        NoError = 0,
        /// <summary>
        /// Success and Succeeded are aliases of 0, and ToString of 0 may give any of the three
        /// names, so compare values.
        /// </summary>
        Success = NoError,
        Succeeded = NoError,

        // prerequisites
        NotAdministrator = 1,
        /// <summary>
        /// Counting on from NotAdministrator, this is 2, WaitTimeOutForConcurrentTask 13 and
        /// MWInstallManagerWasLaunched 14.
        /// </summary>
        DeviceManagerOsIsNotSupported,
        OmHasAlreadyInstalled,
        SameDmHasAlreadyInstalled,
        DmFromOtherSiteHasAlreadyInstalled,
        WindowsServiceIsDisabled,
        OmSqlServerIsNotSupportedForUpgrade,
        FailedToCopySQLCENativeDlls,
        FailedToInstallDotNet,
        NewInstallFailDueToFailedToInstallVC,
        NeedToReboot,
        NeedToRebootCannotAutoResume,
        WaitTimeOutForConcurrentTask,
        MWInstallManagerWasLaunched,

        // packages and installation
        SecondaryPackageDownloadSucceeded,
        FailedToDownloadSecondaryPackage,
        FailedToUnzipSecondaryPackage,
        FailedToInstallMsi,
        FailedToSaveSettingsToDatabase,
        FailedToRegisterDmSiteToSc,

        // upgrade
        UpgradeFailedDueToToSameOrOlderVersion,
        UpgradeFailedDueToFailedToPrepareForUpgrade,
        UpgradeFailedOnDbUpgrade,

        // hotfix
        HotfixFailedToFindPackage,
        HotfixTargetOmVersionNotCorrect,
        HotfixFailedToStopMWExpertSystem,
        HotfixFailedToStartMWExpertSystem,
        HotfixFailedToStopOMNetworkService,
        HotfixFailedToStartOMNetworkService,
        FailedToCopyHotfixDll,
        HotfixFailedToUpdateMwDataDatabaseSchema,
        FailedToUpdateHotfixConfigFile,
        HotfixFailedByUnexpectedException,

        /// <summary>
        /// This is 34; FailedWithUnknownError is 35.
        /// </summary>
        UnexpectedExceptionErrorOccurred,
        FailedWithUnknownError
    }
}
