namespace MWInstallManager {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MWInstallManagerStrings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MWInstallManagerStrings() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MWInstallManager.MWInstallManagerStrings", typeof(MWInstallManagerStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string HotfixFailedToCopyDll {
            get {
                return ResourceManager.GetString("HotfixFailedToCopyDll", resourceCulture);
            }
        }

        internal static string HotfixFailedToFindPackage {
            get {
                return ResourceManager.GetString("HotfixFailedToFindPackage", resourceCulture);
            }
        }

        internal static string HotfixFailedToStartExpert {
            get {
                return ResourceManager.GetString("HotfixFailedToStartExpert", resourceCulture);
            }
        }

        internal static string HotfixFailedToStartOMNetwork {
            get {
                return ResourceManager.GetString("HotfixFailedToStartOMNetwork", resourceCulture);
            }
        }

        internal static string HotfixFailedToStopExpert {
            get {
                return ResourceManager.GetString("HotfixFailedToStopExpert", resourceCulture);
            }
        }

        internal static string HotfixFailedToStopOMNetwork {
            get {
                return ResourceManager.GetString("HotfixFailedToStopOMNetwork", resourceCulture);
            }
        }

        internal static string HotfixFailedToUpdateConfigFile {
            get {
                return ResourceManager.GetString("HotfixFailedToUpdateConfigFile", resourceCulture);
            }
        }

        internal static string HotfixFailedToUpdateDatabase {
            get {
                return ResourceManager.GetString("HotfixFailedToUpdateDatabase", resourceCulture);
            }
        }

        internal static string HotfixUnexpectedError {
            get {
                return ResourceManager.GetString("HotfixUnexpectedError", resourceCulture);
            }
        }

        internal static string HotfixVersionNotSupported {
            get {
                return ResourceManager.GetString("HotfixVersionNotSupported", resourceCulture);
            }
        }

        internal static string IDS_ADeviceManagerFromAnotherSite {
            get {
                return ResourceManager.GetString("IDS_ADeviceManagerFromAnotherSite", resourceCulture);
            }
        }

        internal static string IDS_AdministratorRights {
            get {
                return ResourceManager.GetString("IDS_AdministratorRights", resourceCulture);
            }
        }

        internal static string IDS_Appliance {
            get {
                return ResourceManager.GetString("IDS_Appliance", resourceCulture);
            }
        }

        internal static string IDS_CannotUpgradeToSameVersion {
            get {
                return ResourceManager.GetString("IDS_CannotUpgradeToSameVersion", resourceCulture);
            }
        }

        internal static string IDS_CheckingEnvironment {
            get {
                return ResourceManager.GetString("IDS_CheckingEnvironment", resourceCulture);
            }
        }

        internal static string IDS_CheckKBMigrateOMFromPortal {
            get {
                return ResourceManager.GetString("IDS_CheckKBMigrateOMFromPortal", resourceCulture);
            }
        }

        internal static string IDS_Configuring {
            get {
                return ResourceManager.GetString("IDS_Configuring", resourceCulture);
            }
        }

        internal static string IDS_ConfiguringAccount {
            get {
                return ResourceManager.GetString("IDS_ConfiguringAccount", resourceCulture);
            }
        }

        internal static string IDS_ConfiguringWCFService {
            get {
                return ResourceManager.GetString("IDS_ConfiguringWCFService", resourceCulture);
            }
        }

        internal static string IDS_CouldNotFind {
            get {
                return ResourceManager.GetString("IDS_CouldNotFind", resourceCulture);
            }
        }

        internal static string IDS_CouldNotFindInstallationPackage {
            get {
                return ResourceManager.GetString("IDS_CouldNotFindInstallationPackage", resourceCulture);
            }
        }

        internal static string IDS_CouldNotSendgInstallInfoToSC {
            get {
                return ResourceManager.GetString("IDS_CouldNotSendgInstallInfoToSC", resourceCulture);
            }
        }

        internal static string IDS_CouldNotStartService {
            get {
                return ResourceManager.GetString("IDS_CouldNotStartService", resourceCulture);
            }
        }

        internal static string IDS_DatabaseUpgradeFailed {
            get {
                return ResourceManager.GetString("IDS_DatabaseUpgradeFailed", resourceCulture);
            }
        }

        internal static string IDS_DetectedACorruptedOM {
            get {
                return ResourceManager.GetString("IDS_DetectedACorruptedOM", resourceCulture);
            }
        }

        internal static string IDS_DetectedMWDataDatabaseFiles {
            get {
                return ResourceManager.GetString("IDS_DetectedMWDataDatabaseFiles", resourceCulture);
            }
        }

        internal static string IDS_DetectedMWDataNotSupported {
            get {
                return ResourceManager.GetString("IDS_DetectedMWDataNotSupported", resourceCulture);
            }
        }

        internal static string IDS_DetectedMWDataSupported {
            get {
                return ResourceManager.GetString("IDS_DetectedMWDataSupported", resourceCulture);
            }
        }

        internal static string IDS_DetectedMWDataSupportedSameVersion {
            get {
                return ResourceManager.GetString("IDS_DetectedMWDataSupportedSameVersion", resourceCulture);
            }
        }

        internal static string IDS_DiskSpaceNotOK {
            get {
                return ResourceManager.GetString("IDS_DiskSpaceNotOK", resourceCulture);
            }
        }

        internal static string IDS_DMInstalled {
            get {
                return ResourceManager.GetString("IDS_DMInstalled", resourceCulture);
            }
        }

        internal static string IDS_DotNet4NotFound {
            get {
                return ResourceManager.GetString("IDS_DotNet4NotFound", resourceCulture);
            }
        }

        internal static string IDS_Download {
            get {
                return ResourceManager.GetString("IDS_Download", resourceCulture);
            }
        }

        internal static string IDS_Downloading {
            get {
                return ResourceManager.GetString("IDS_Downloading", resourceCulture);
            }
        }

        internal static string IDS_DoYouWantToRebootNow {
            get {
                return ResourceManager.GetString("IDS_DoYouWantToRebootNow", resourceCulture);
            }
        }

        internal static string IDS_DriverNotExist {
            get {
                return ResourceManager.GetString("IDS_DriverNotExist", resourceCulture);
            }
        }

        internal static string IDS_EnoughSpaceMustAvailable {
            get {
                return ResourceManager.GetString("IDS_EnoughSpaceMustAvailable", resourceCulture);
            }
        }

        internal static string IDS_FailedInstallFramework {
            get {
                return ResourceManager.GetString("IDS_FailedInstallFramework", resourceCulture);
            }
        }

        internal static string IDS_FailedToCallSCWcf {
            get {
                return ResourceManager.GetString("IDS_FailedToCallSCWcf", resourceCulture);
            }
        }

        internal static string IDS_FailedToConfigure {
            get {
                return ResourceManager.GetString("IDS_FailedToConfigure", resourceCulture);
            }
        }

        internal static string IDS_FailedToConfigureAccount {
            get {
                return ResourceManager.GetString("IDS_FailedToConfigureAccount", resourceCulture);
            }
        }

        internal static string IDS_FailedToCopyDBUpgradeUtility {
            get {
                return ResourceManager.GetString("IDS_FailedToCopyDBUpgradeUtility", resourceCulture);
            }
        }

        internal static string IDS_FailedToCopySQLCEDLL {
            get {
                return ResourceManager.GetString("IDS_FailedToCopySQLCEDLL", resourceCulture);
            }
        }

        internal static string IDS_FailedToDownload {
            get {
                return ResourceManager.GetString("IDS_FailedToDownload", resourceCulture);
            }
        }

        internal static string IDS_FailedToDownloadOM {
            get {
                return ResourceManager.GetString("IDS_FailedToDownloadOM", resourceCulture);
            }
        }

        internal static string IDS_FailedToDownloadPleaseContact {
            get {
                return ResourceManager.GetString("IDS_FailedToDownloadPleaseContact", resourceCulture);
            }
        }

        internal static string IDS_FailedToDownloadSecondary {
            get {
                return ResourceManager.GetString("IDS_FailedToDownloadSecondary", resourceCulture);
            }
        }

        internal static string IDS_FailedToInstall {
            get {
                return ResourceManager.GetString("IDS_FailedToInstall", resourceCulture);
            }
        }

        internal static string IDS_FailedToInstallDotNet4 {
            get {
                return ResourceManager.GetString("IDS_FailedToInstallDotNet4", resourceCulture);
            }
        }

        internal static string IDS_FailedToInstallPleaseManuallyInstall {
            get {
                return ResourceManager.GetString("IDS_FailedToInstallPleaseManuallyInstall", resourceCulture);
            }
        }

        internal static string IDS_FailedToInstallSecondary {
            get {
                return ResourceManager.GetString("IDS_FailedToInstallSecondary", resourceCulture);
            }
        }

        internal static string IDS_FailedToInstallSQLExpress_2147467259 {
            get {
                return ResourceManager.GetString("IDS_FailedToInstallSQLExpress_2147467259", resourceCulture);
            }
        }

        internal static string IDS_FailedToInstallSQLExpress_Microsoft_KB {
            get {
                return ResourceManager.GetString("IDS_FailedToInstallSQLExpress_Microsoft_KB", resourceCulture);
            }
        }

        internal static string IDS_FailedToInstallWithRebootPending {
            get {
                return ResourceManager.GetString("IDS_FailedToInstallWithRebootPending", resourceCulture);
            }
        }

        internal static string IDS_FailedToLaunchBrowserForMBSA {
            get {
                return ResourceManager.GetString("IDS_FailedToLaunchBrowserForMBSA", resourceCulture);
            }
        }

        internal static string IDS_FailedToPrepareOMDB {
            get {
                return ResourceManager.GetString("IDS_FailedToPrepareOMDB", resourceCulture);
            }
        }

        internal static string IDS_FailedToRegister {
            get {
                return ResourceManager.GetString("IDS_FailedToRegister", resourceCulture);
            }
        }

        internal static string IDS_FailedToRegisterWithError {
            get {
                return ResourceManager.GetString("IDS_FailedToRegisterWithError", resourceCulture);
            }
        }

        internal static string IDS_FailedToResetAccount {
            get {
                return ResourceManager.GetString("IDS_FailedToResetAccount", resourceCulture);
            }
        }

        internal static string IDS_FailedToSaveSCMessagingURL {
            get {
                return ResourceManager.GetString("IDS_FailedToSaveSCMessagingURL", resourceCulture);
            }
        }

        internal static string IDS_FailedToSaveSettingsToDatabase {
            get {
                return ResourceManager.GetString("IDS_FailedToSaveSettingsToDatabase", resourceCulture);
            }
        }

        internal static string IDS_FailedToSendInstallInfoToSC {
            get {
                return ResourceManager.GetString("IDS_FailedToSendInstallInfoToSC", resourceCulture);
            }
        }

        internal static string IDS_FailedToSetEntry {
            get {
                return ResourceManager.GetString("IDS_FailedToSetEntry", resourceCulture);
            }
        }

        internal static string IDS_FailedToUnzipSecondary {
            get {
                return ResourceManager.GetString("IDS_FailedToUnzipSecondary", resourceCulture);
            }
        }

        internal static string IDS_FailedToUpgrade {
            get {
                return ResourceManager.GetString("IDS_FailedToUpgrade", resourceCulture);
            }
        }

        internal static string IDS_FailedToUpgradeOMDB {
            get {
                return ResourceManager.GetString("IDS_FailedToUpgradeOMDB", resourceCulture);
            }
        }

        internal static string IDS_Find_MIDALIN_KB {
            get {
                return ResourceManager.GetString("IDS_Find_MIDALIN_KB", resourceCulture);
            }
        }

        internal static string IDS_FixEnvironmentOrManuallyInstall {
            get {
                return ResourceManager.GetString("IDS_FixEnvironmentOrManuallyInstall", resourceCulture);
            }
        }

        internal static string IDS_HasAlreadyBeenInstalled {
            get {
                return ResourceManager.GetString("IDS_HasAlreadyBeenInstalled", resourceCulture);
            }
        }

        internal static string IDS_HasDetectedThat {
            get {
                return ResourceManager.GetString("IDS_HasDetectedThat", resourceCulture);
            }
        }

        internal static string IDS_IISNotOKOnWin2003 {
            get {
                return ResourceManager.GetString("IDS_IISNotOKOnWin2003", resourceCulture);
            }
        }

        internal static string IDS_InstallationFailed {
            get {
                return ResourceManager.GetString("IDS_InstallationFailed", resourceCulture);
            }
        }

        internal static string IDS_Installing {
            get {
                return ResourceManager.GetString("IDS_Installing", resourceCulture);
            }
        }

        internal static string IDS_InstallSuccessfully {
            get {
                return ResourceManager.GetString("IDS_InstallSuccessfully", resourceCulture);
            }
        }

        internal static string IDS_InvalideContentFolder {
            get {
                return ResourceManager.GetString("IDS_InvalideContentFolder", resourceCulture);
            }
        }

        internal static string IDS_InvalideDestinationFolder {
            get {
                return ResourceManager.GetString("IDS_InvalideDestinationFolder", resourceCulture);
            }
        }

        internal static string IDS_InvalidPath {
            get {
                return ResourceManager.GetString("IDS_InvalidPath", resourceCulture);
            }
        }

        internal static string IDS_InvalidSCMessagingUrlWithExample {
            get {
                return ResourceManager.GetString("IDS_InvalidSCMessagingUrlWithExample", resourceCulture);
            }
        }

        internal static string IDS_IsAlreadyInstalled {
            get {
                return ResourceManager.GetString("IDS_IsAlreadyInstalled", resourceCulture);
            }
        }

        internal static string IDS_IsWaitingForAnotherInstallationToComplete {
            get {
                return ResourceManager.GetString("IDS_IsWaitingForAnotherInstallationToComplete", resourceCulture);
            }
        }

        internal static string IDS_LaunchConfigureOmUtility {
            get {
                return ResourceManager.GetString("IDS_LaunchConfigureOmUtility", resourceCulture);
            }
        }

        internal static string IDS_LaunchRegisterOmUtility {
            get {
                return ResourceManager.GetString("IDS_LaunchRegisterOmUtility", resourceCulture);
            }
        }

        internal static string IDS_MakeSureInstallAllDotNet35Components {
            get {
                return ResourceManager.GetString("IDS_MakeSureInstallAllDotNet35Components", resourceCulture);
            }
        }

        internal static string IDS_MakeSureInstallNamedInstance {
            get {
                return ResourceManager.GetString("IDS_MakeSureInstallNamedInstance", resourceCulture);
            }
        }

        internal static string IDS_Minutes {
            get {
                return ResourceManager.GetString("IDS_Minutes", resourceCulture);
            }
        }

        internal static string IDS_NewerOMFound {
            get {
                return ResourceManager.GetString("IDS_NewerOMFound", resourceCulture);
            }
        }

        internal static string IDS_NotConnectToTheInternet {
            get {
                return ResourceManager.GetString("IDS_NotConnectToTheInternet", resourceCulture);
            }
        }

        internal static string IDS_NotDomainAdmin {
            get {
                return ResourceManager.GetString("IDS_NotDomainAdmin", resourceCulture);
            }
        }

        internal static string IDS_NotLocalAdmin {
            get {
                return ResourceManager.GetString("IDS_NotLocalAdmin", resourceCulture);
            }
        }

        internal static string IDS_NotMeetOS {
            get {
                return ResourceManager.GetString("IDS_NotMeetOS", resourceCulture);
            }
        }

        internal static string IDS_NotOKSystemRequirement {
            get {
                return ResourceManager.GetString("IDS_NotOKSystemRequirement", resourceCulture);
            }
        }

        internal static string IDS_NotSupportedOsForDM {
            get {
                return ResourceManager.GetString("IDS_NotSupportedOsForDM", resourceCulture);
            }
        }

        internal static string IDS_NotSupportedOsForOM {
            get {
                return ResourceManager.GetString("IDS_NotSupportedOsForOM", resourceCulture);
            }
        }

        internal static string IDS_ObsoleteOMFound {
            get {
                return ResourceManager.GetString("IDS_ObsoleteOMFound", resourceCulture);
            }
        }

        internal static string IDS_OMAbortedDueToCancellation {
            get {
                return ResourceManager.GetString("IDS_OMAbortedDueToCancellation", resourceCulture);
            }
        }

        internal static string IDS_OMAbortedDueToTimeout {
            get {
                return ResourceManager.GetString("IDS_OMAbortedDueToTimeout", resourceCulture);
            }
        }

        internal static string IDS_OMDBExistForAppliance {
            get {
                return ResourceManager.GetString("IDS_OMDBExistForAppliance", resourceCulture);
            }
        }

        internal static string IDS_OMInstalledForAppliance {
            get {
                return ResourceManager.GetString("IDS_OMInstalledForAppliance", resourceCulture);
            }
        }

        internal static string IDS_OMInstallFailedDueToTimeout {
            get {
                return ResourceManager.GetString("IDS_OMInstallFailedDueToTimeout", resourceCulture);
            }
        }

        internal static string IDS_OMInstallFailedToPrepare {
            get {
                return ResourceManager.GetString("IDS_OMInstallFailedToPrepare", resourceCulture);
            }
        }

        internal static string IDS_OMIsCurrentlyInstalled {
            get {
                return ResourceManager.GetString("IDS_OMIsCurrentlyInstalled", resourceCulture);
            }
        }

        internal static string IDS_OMNewInstallIsNotSupport {
            get {
                return ResourceManager.GetString("IDS_OMNewInstallIsNotSupport", resourceCulture);
            }
        }

        internal static string IDS_Package {
            get {
                return ResourceManager.GetString("IDS_Package", resourceCulture);
            }
        }

        internal static string IDS_PasswordInvalidLength {
            get {
                return ResourceManager.GetString("IDS_PasswordInvalidLength", resourceCulture);
            }
        }

        internal static string IDS_PasswordInvalidLowercase {
            get {
                return ResourceManager.GetString("IDS_PasswordInvalidLowercase", resourceCulture);
            }
        }

        internal static string IDS_PasswordInvalidNumeric {
            get {
                return ResourceManager.GetString("IDS_PasswordInvalidNumeric", resourceCulture);
            }
        }

        internal static string IDS_PasswordInvalidSpecial {
            get {
                return ResourceManager.GetString("IDS_PasswordInvalidSpecial", resourceCulture);
            }
        }

        internal static string IDS_PasswordInvalidUppercase {
            get {
                return ResourceManager.GetString("IDS_PasswordInvalidUppercase", resourceCulture);
            }
        }

        internal static string IDS_PendingRebootDetected {
            get {
                return ResourceManager.GetString("IDS_PendingRebootDetected", resourceCulture);
            }
        }

        internal static string IDS_PleaseAddTheAccount {
            get {
                return ResourceManager.GetString("IDS_PleaseAddTheAccount", resourceCulture);
            }
        }

        internal static string IDS_PleaseClickDownloadMBSA {
            get {
                return ResourceManager.GetString("IDS_PleaseClickDownloadMBSA", resourceCulture);
            }
        }

        internal static string IDS_PleaseMakeSureOMPackageExists {
            get {
                return ResourceManager.GetString("IDS_PleaseMakeSureOMPackageExists", resourceCulture);
            }
        }

        internal static string IDS_PleaseRebootMachine {
            get {
                return ResourceManager.GetString("IDS_PleaseRebootMachine", resourceCulture);
            }
        }

        internal static string IDS_PleaseStartServiceManually {
            get {
                return ResourceManager.GetString("IDS_PleaseStartServiceManually", resourceCulture);
            }
        }

        internal static string IDS_PleaseUpdateLogonAccount {
            get {
                return ResourceManager.GetString("IDS_PleaseUpdateLogonAccount", resourceCulture);
            }
        }

        internal static string IDS_Preparing {
            get {
                return ResourceManager.GetString("IDS_Preparing", resourceCulture);
            }
        }

        internal static string IDS_RecommandedStrongPassword {
            get {
                return ResourceManager.GetString("IDS_RecommandedStrongPassword", resourceCulture);
            }
        }

        internal static string IDS_RecycleMWPool {
            get {
                return ResourceManager.GetString("IDS_RecycleMWPool", resourceCulture);
            }
        }

        internal static string IDS_Registering {
            get {
                return ResourceManager.GetString("IDS_Registering", resourceCulture);
            }
        }

        internal static string IDS_RegistrationFailed {
            get {
                return ResourceManager.GetString("IDS_RegistrationFailed", resourceCulture);
            }
        }

        internal static string IDS_RequiresReboot {
            get {
                return ResourceManager.GetString("IDS_RequiresReboot", resourceCulture);
            }
        }

        internal static string IDS_RequiresReboot_CannotAutoResume {
            get {
                return ResourceManager.GetString("IDS_RequiresReboot_CannotAutoResume", resourceCulture);
            }
        }

        internal static string IDS_Seconds {
            get {
                return ResourceManager.GetString("IDS_Seconds", resourceCulture);
            }
        }

        internal static string IDS_SendingInstallationInfoToSC {
            get {
                return ResourceManager.GetString("IDS_SendingInstallationInfoToSC", resourceCulture);
            }
        }

        internal static string IDS_ServiceIsDisabled {
            get {
                return ResourceManager.GetString("IDS_ServiceIsDisabled", resourceCulture);
            }
        }

        internal static string IDS_SystemRequirementWasNotMet {
            get {
                return ResourceManager.GetString("IDS_SystemRequirementWasNotMet", resourceCulture);
            }
        }

        internal static string IDS_ToYourLocalAdminGroup {
            get {
                return ResourceManager.GetString("IDS_ToYourLocalAdminGroup", resourceCulture);
            }
        }

        internal static string IDS_UnableToSQLExpressStartService {
            get {
                return ResourceManager.GetString("IDS_UnableToSQLExpressStartService", resourceCulture);
            }
        }

        internal static string IDS_UnableToStartService {
            get {
                return ResourceManager.GetString("IDS_UnableToStartService", resourceCulture);
            }
        }

        internal static string IDS_UnexpectedErrorOccurred {
            get {
                return ResourceManager.GetString("IDS_UnexpectedErrorOccurred", resourceCulture);
            }
        }

        internal static string IDS_UnInstallationFailed {
            get {
                return ResourceManager.GetString("IDS_UnInstallationFailed", resourceCulture);
            }
        }

        internal static string IDS_Uninstalled {
            get {
                return ResourceManager.GetString("IDS_Uninstalled", resourceCulture);
            }
        }

        internal static string IDS_UnInstalling {
            get {
                return ResourceManager.GetString("IDS_UnInstalling", resourceCulture);
            }
        }

        internal static string IDS_UnknownError {
            get {
                return ResourceManager.GetString("IDS_UnknownError", resourceCulture);
            }
        }

        internal static string IDS_Unzipping {
            get {
                return ResourceManager.GetString("IDS_Unzipping", resourceCulture);
            }
        }

        internal static string IDS_UpgradingDB {
            get {
                return ResourceManager.GetString("IDS_UpgradingDB", resourceCulture);
            }
        }

        internal static string IDS_UpgradingTo {
            get {
                return ResourceManager.GetString("IDS_UpgradingTo", resourceCulture);
            }
        }

        internal static string IDS_WaitingForInstalling {
            get {
                return ResourceManager.GetString("IDS_WaitingForInstalling", resourceCulture);
            }
        }

        internal static string IDS_WaitTimeout {
            get {
                return ResourceManager.GetString("IDS_WaitTimeout", resourceCulture);
            }
        }
    }
}
