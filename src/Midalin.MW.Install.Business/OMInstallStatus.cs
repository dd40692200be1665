namespace Midalin.MW.Install.Business
{
    /// <summary>
    /// the install status sent to the Service Center as InstallStatusID
    /// </summary>
    public enum OMInstallStatus
    {
        Success = 0,
        InstallSucceeded = Success,
        Fail,
        FailPrerequisite,
        RestartPending,
        UpgradeSucceededWithRebootNeeded,
        PrimaryPackageDownloadSucceeded
    }
}
