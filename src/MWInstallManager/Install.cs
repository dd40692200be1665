/*
 * Runs one install of either OM or OML (the device-manager flavour), as a new install or a silent
 * upgrade. The constructor fixes the flavour and every file name. InstallNow then checks
 * prerequisites, downloads and unpacks a secondary 7z package from SC, and installs its MSI. On
 * upgrade that step also prepares and upgrades the database, rolling back on failure. It then
 * applies any hotfix found in the package and, for OML, writes the OMDesktop run key. Each phase
 * records its outcome in shared state (InstallStatus, ErrorCode, LastInstallationError,
 * FriendlyError and the progress text), and InstallNow clears the first three between phases.
 * OnFinally always runs last: it starts services, reports the result to SC, cleans the unzip
 * folder, may remove the launcher service and can uninstall a failed OML new install.
 */
using Midalin.MW.Install.Business;
using Midalin.MW.Install.Business.Component;
using Midalin.MW.Install.Business.Hotfix;
using Midalin.MW.Install.Business.PreUpgrade;
using Midalin.MW.OM.Business.Common;
using Midalin.MW.OM.DataAccess;
using Midalin.MW.OMInstall.Business;
using Midalin.MW.OMInstall.Business.PreUpgrade;
using Midalin.MW.OMInstall.Business.UpgradeDatabase;
using Microsoft.Win32;
using MWInstallManager.OMInstall;
using MWInstallManager.RebootHandling;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using LANRITOR.Common;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;

namespace MWInstallManager
{
    /// <summary>
    /// Holds the state of a single install run. Public properties such as IsSilentNewInstall,
    /// OMGuid, DeviceGuid and ManualDMNewInstall are read during InstallNow, so they only take
    /// effect if set before calling it.
    /// </summary>
    class Install
    {
        // the DmErrorCode Program.cs writes when no install result is there to write; 0 is InstallPackageErrorCode.Success
        public enum ERR_NUM { ERR_SUCCESS = 0, ERR_INVALID_COMMAND_LINE_PARAMETER = 1001, ERR_UNEXPECTED_ERROR = 1002 }

        /// <summary>
        /// Set only in InstallNow's catch block; OnFinally reads it to skip the automatic OML
        /// uninstall after an unexpected exception.
        /// </summary>
        private bool isUnexpectedException = false;

        #region Member variables
        /// <summary>
        /// Resolved and cached by InitOMSQLConnection on its first call; an empty string means it
        /// has not been resolved yet. It is also handed to GrantLocalSystemAccountDbo and
        /// SqlHelperGeneric.
        /// </summary>
        private string _strConnectionString = "";
        /// <summary>
        /// Progress text exposed through CurrentInstallStatus. Each phase overwrites it, and a
        /// failed OML new install ends with FriendlyError, a newline and an uninstalling message
        /// here.
        /// </summary>
        private string _strCurrentInstallStatus = "";

        /// <summary>
        /// Source of new-install settings: package type, SC URLs, customer and contact values.
        /// Upgrades read most of these from MWConfig in the installed product instead.
        /// </summary>
        private IMWSettingProvider _MWSettingProvider = null;
        /// <summary>
        /// Built on the same setting provider; used to assign the OMGuid, save the SC URL and
        /// register an OML site.
        /// </summary>
        private ConfigureOML _configOML;
        /// <summary>
        /// Looks up localized text by resource ID for FriendlyError and the progress text.
        /// </summary>
        private MWInstallResourceManager _resourceManager = null;

        /// <summary>
        /// Set from the constructor's flag or the IsUpgrade setter; it selects the prerequisite,
        /// MSI and reporting paths.
        /// </summary>
        private bool _bIsUpgrade = false;
        /// <summary>
        /// True only when the package type is OMLSilent or OMLMSI; fixed by InitInstallInstance.
        /// </summary>
        private bool _bIsOML = false;
        /// <summary>
        /// Compared against OMPackageType names. On upgrade it is read from the primary package's
        /// template XML; on a new install it comes from the setting provider.
        /// </summary>
        private string _omPackageType = "";
        /// <summary>
        /// Used in user messages and reported to SC as the install title.
        /// </summary>
        private string _strMWProductName = "";

        /// <summary>
        /// MSI name that UnZipPackage looks for in the unzip folder to decide whether the package
        /// carries an MSI.
        /// </summary>
        private string _strMsiFileName = "";
        /// <summary>
        /// Set by UnZipPackage when that MSI exists; InstallMsi checks File.Exists on it before
        /// running msiexec.
        /// </summary>
        private string _strMsiFullPath = "";
        /// <summary>
        /// Trimmed content of MWPackage.txt, reported to SC as the package description.
        /// </summary>
        private string _strMsiPackageDescription = "";
        /// <summary>
        /// Path of the verbose msiexec log. InitInstallInstance builds it from the running
        /// assembly's file version.
        /// </summary>
        private string _strMsiLogFileName = "";
        /// <summary>
        /// Set by UnZipPackage. While false, HandleMsiInstallation returns true without doing
        /// anything, which leaves a hotfix-only run.
        /// </summary>
        private bool _bMsiSetupExist = false;
        /// <summary>
        /// Set once InstallMsi sees the product installed. GetOMTemplateGUID uses it, or IsUpgrade,
        /// to decide whether to read the template GUID from the secondary package.
        /// </summary>
        private bool _bMsiInstalled = false;

        /// <summary>
        /// Hotfix executable name. It is searched for inside the nested hotfix 7z, or at the top of
        /// the unzip folder when there is no MSI.
        /// </summary>
        private string _strHotfixExeFileName = "";
        private string _strHotfixExeFullPath = "";
        /// <summary>
        /// Name of the hotfix 7z nested inside a secondary package that also carries an MSI.
        /// </summary>
        private string _strHotfix7zFileName = "";
        /// <summary>
        /// Read from the Title entry of the hotfix exe's .config file. Used in the progress text
        /// and reported to SC as the hotfix title.
        /// </summary>
        private string _strHotfixTitle = "";
        /// <summary>
        /// Gates HandleHotfix in InstallNow; only UnZipPackage sets it to true.
        /// </summary>
        private bool _bHotfixExist = false;
        /// <summary>
        /// Set by InstallHotfix before it even checks that the exe exists. SendInstallInfoToSC
        /// sends a second, hotfix-specific report whenever it is true.
        /// </summary>
        private bool _bHotfixInstallLaunched = false;
        private bool _bHotfixInstallSucceeded = false;
        /// <summary>
        /// When true, no progress text is set for the SC report. An SC-report failure is logged
        /// instead of replacing FriendlyError, and OMDesktop.exe is not launched.
        /// </summary>
        private bool _bIsSilentNewInstall = false;

        #endregion

        #region Member properties
        /// <summary>
        /// Empty until InitOMSQLConnection has run once.
        /// </summary>
        public string ConnectionString
        {
            get { return _strConnectionString; }
        }

        public string CurrentInstallStatus
        {
            get { return _strCurrentInstallStatus; }
        }

        /// <summary>
        /// Localized message for the user. It can be non-empty even when the run succeeds;
        /// OnFinally then logs it as a warning.
        /// </summary>
        public string FriendlyError
        {
            get;
            set;
        }

        /// <summary>
        /// Code reported to SC. Success means no error has been recorded yet. SendInstallInfoToSC
        /// or OnFinally can change it to Succeeded, NeedToReboot or FailedWithUnknownError before
        /// or after the report.
        /// </summary>
        public InstallPackageErrorCode ErrorCode
        {
            get;
            set;
        }

        /// <summary>
        /// The setter does not re-run InitInstallInstance, so the package type, flavour and file
        /// names keep the constructor's choice.
        /// </summary>
        public bool IsUpgrade
        {
            get { return _bIsUpgrade; }
            set { _bIsUpgrade = value; }
        }

        public bool IsOML
        {
            get { return _bIsOML; }
            set { _bIsOML = value; }
        }

        public string PackageType
        {
            get { return _omPackageType; }
            set { _omPackageType = value; }
        }

        /// <summary>
        /// Setting it changes only messages and the reported title, not the flavour or file names.
        /// </summary>
        public string MWProductName
        {
            get { return _strMWProductName; }
            set { _strMWProductName = value; }
        }

        public string MsiFileName
        {
            get { return _strMsiFileName; }
        }

        public string MsiFullPath
        {
            get { return _strMsiFullPath; }
            set { _strMsiFullPath = value; }
        }

        public string MsiPackageDescription
        {
            get { return _strMsiPackageDescription; }
            set { _strMsiPackageDescription = value; }
        }

        public string MsiLogFileName
        {
            get { return _strMsiLogFileName; }
        }

        public bool MsiSetupExist
        {
            get { return _bMsiSetupExist; }
            set { _bMsiSetupExist = value; }
        }

        public bool MsiInstalled
        {
            get { return _bMsiInstalled; }
            set { _bMsiInstalled = value; }
        }

        public string HotfixExeFileName
        {
            get { return _strHotfixExeFileName; }
            set { _strHotfixExeFileName = value; }
        }

        public string HotfixExeFullPath
        {
            get { return _strHotfixExeFullPath; }
            set { _strHotfixExeFullPath = value;}
        }

        public string Hotfix7zFileName
        {
            get { return _strHotfix7zFileName; }
        }

        public string HotfixTitle
        {
            get { return _strHotfixTitle; }
            set { _strHotfixTitle = value; }
        }

        public bool HotfixExist
        {
            get { return _bHotfixExist; }
            set { _bHotfixExist = value; }
        }

        public bool HotfixInstallLaunched
        {
            get { return _bHotfixInstallLaunched; }
            set { _bHotfixInstallLaunched = value; }
        }

        public bool HotfixInstallSucceeded
        {
            get { return _bHotfixInstallSucceeded; }
            set { _bHotfixInstallSucceeded = value; }
        }

        public bool IsSilentNewInstall
        {
            get { return _bIsSilentNewInstall; }
            set { _bIsSilentNewInstall = value; }
        }

        /// <summary>
        /// Written by SaveDeviceGuidToRegistry under the customer's GUID after an OML new install;
        /// Guid.Empty skips that write.
        /// </summary>
        public Guid DeviceGuid { get; set; }

        // For OneClient, DM send OMGuid to MWInstallManager to register to SC.
        public Guid OMGuid { get; set; }

        /// <summary>
        /// Resolved in the prerequisite step: from the setting provider on a new install, from the
        /// expert-system configuration on upgrade. Every SC call and the secondary package download
        /// use it.
        /// </summary>
        private string SCMessagingURL { get; set; }

        /// <summary>
        /// Status sent to SC. InstallNow's catch keeps FailPrerequisite, and that value keeps
        /// OnFinally from auto-uninstalling a failed OML new install.
        /// </summary>
        private OMInstallStatus InstallStatus { get; set; }

        /// <summary>
        /// Sent with the package download request and in every SC report.
        /// </summary>
        private string VarDomainName { get; set; }

        /// <summary>
        /// Stays Guid.Empty when the upgrade path cannot read it from MWConfig. Used in the
        /// download request and as a registry subkey name.
        /// </summary>
        private Guid CustomerGuid { get; set; }

        /// <summary>
        /// Set only when the OM upgrade installed GPMC and it asked for a reboot. It turns the SC
        /// report into reboot-needed and keeps OnFinally from removing the launcher service.
        /// </summary>
        private bool RequireRebootByGpmc { get; set; }

        /// <summary>
        /// English error text sent to SC, kept separate from the localized FriendlyError.
        /// </summary>
        public string LastInstallationError { get; set; }

        /// <summary>
        /// When true, a failed OML new install is left in place instead of being uninstalled in
        /// OnFinally.
        /// </summary>
        public bool ManualDMNewInstall { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Field defaults are set before InitInstallInstance, which uses _MWSettingProvider on the
        /// new-install branch and InitOMSQLConnection on the upgrade branch.
        /// </summary>
        public Install(IMWSettingProvider mwSettingProvider, bool bIsUpgrade)
        {
            _resourceManager = new MWInstallResourceManager();
            _MWSettingProvider = mwSettingProvider;
            _configOML = new ConfigureOML(mwSettingProvider);

            FriendlyError = "";
            VarDomainName = "";
            LastInstallationError = "";
            ErrorCode = InstallPackageErrorCode.Success;

            InstallStatus = OMInstallStatus.Success;

            InitInstallInstance(bIsUpgrade);
        }

        #endregion


        #region Public functions
        /// <summary>
        /// Fixes the flavour and every file name used later. On upgrade it prepares the SQL CE
        /// DLLs, opens the database and reads the package type from the primary package's template
        /// XML. A new install takes the type from the setting provider. Only OMLSilent and OMLMSI
        /// select OML; any other non-null value selects OM, with the OM MSI, hotfix and log names.
        /// </summary>
        private void InitInstallInstance(bool bIsUpgrade)
        {
            if (bIsUpgrade)
            {
                PreInstall.PrepareSqlCeDlls();

                _bIsUpgrade = bIsUpgrade;

                // Runs before the package type is known; it chooses OM or OML from
                // OMHelpers.IsOML(), not from _bIsOML.
                InitOMSQLConnection();

                _omPackageType = GetMWTemplateInfoFromPrimaryPackage(MWSettingEntryString.PackageType);
            }
            else
            {
                _omPackageType = _MWSettingProvider.GetValue(MWSettingEntryString.PackageType);
            }

            if (_omPackageType.Equals(OMPackageType.OMLSilent.ToString()) || _omPackageType.Equals(OMPackageType.OMLMSI.ToString()))
            {
                _bIsOML = true;

                _strMWProductName = "Managed Workplace Device Manager";
                _strMsiFileName = OMPackageNameString.OML_Setup_MSI_Name;
                _strHotfixExeFileName = OMPackageNameString.OML_Hotfix_EXE_Name;
                _strHotfix7zFileName = OMPackageNameString.OML_HFSecondaryFileName_7z;
                _strMsiLogFileName = Get_OML_LogFileName();
            }
            else
            {
                _bIsOML = false;

                _strMWProductName = "MIDALIN Managed Workplace 11.2.0 - Onsite Manager";
                _strMsiFileName = OMPackageNameString.OM_Setup_MSI_Name;
                _strHotfixExeFileName = OMPackageNameString.OM_Hotfix_EXE_Name;
                _strHotfix7zFileName = OMPackageNameString.OM_HFSecondaryFileName_7z;
                _strMsiLogFileName = Get_OM_LogFileName();
            }
        }

        /// <summary>
        /// Runs the phases in order and stops at the first failure: prerequisites, secondary
        /// package download and unzip, MSI, then the hotfix when one was found. Early returns still
        /// pass through the finally block, so OnFinally runs exactly once per call. When every
        /// phase returned true, the result becomes OnFinally's own result; after a failure it stays
        /// false whatever OnFinally returns.
        /// </summary>
        public bool InstallNow()
        {
            bool bIsOK = true;

            try
            {
                if (IsUpgrade)
                {
                    bIsOK = UpgradePrerequisite();
                }
                else
                {
                    bIsOK = NewInstallPrerequisite();
                }

                if (!bIsOK)
                {
                    return bIsOK;
                }

                // Clears status left by the prerequisite phase, for example the progress values of
                // a DM silent new install. This keeps the next report from repeating them; the
                // same reset is repeated after each phase.
                InstallStatus = OMInstallStatus.Success;
                ErrorCode = InstallPackageErrorCode.Success;
                LastInstallationError = "";

                bIsOK = DownloadAndUnzipSecondaryPackage();
                if (!bIsOK)
                {
                    return bIsOK;
                }

                // Extra progress report for a DM-driven install. The status is
                // PrimaryPackageDownloadSucceeded only for this send and is then put back to
                // Success.
                if (OMGuid != Guid.Empty)
                {
                    LastInstallationError = "Secondary installation package was downloaded successfully.";
                    ErrorCode = InstallPackageErrorCode.SecondaryPackageDownloadSucceeded;
                    InstallStatus = OMInstallStatus.PrimaryPackageDownloadSucceeded;

                    ReportDMSilentNewInstallProgressToSC();
                    InstallStatus = OMInstallStatus.Success;
                }

                InstallStatus = OMInstallStatus.Success;
                ErrorCode = InstallPackageErrorCode.Success;
                LastInstallationError = "";

                bIsOK = HandleMsiInstallation();
                if (!bIsOK)
                {
                    return bIsOK;
                }

                InstallStatus = OMInstallStatus.Success;
                ErrorCode = InstallPackageErrorCode.Success;
                LastInstallationError = "";

                // A hotfix failure becomes the result of InstallNow, but it does not skip the
                // OMDesktop step below.
                if (HotfixExist)
                {
                    bIsOK = HandleHotfix();
                }
                
                // Every OML run that gets this far writes the OMDesktop run key; the process
                // itself starts only for an interactive new install.
                if (IsOML)
                {
                    LaunchOMDesktop();
                }
            }
            catch (Exception ex)
            {
                // Marks the failure as unexpected so OnFinally skips the automatic OML uninstall.
                isUnexpectedException = true;

                SetupLog.Fatal("InstallNow() Exception: " + ex);

                // Keeps FailPrerequisite if a prerequisite check set it before the exception; any
                // other status becomes Fail.
                if (InstallStatus != OMInstallStatus.FailPrerequisite)
                {
                    InstallStatus = OMInstallStatus.Fail;
                }

                FriendlyError = _resourceManager.GetString("IDS_FailedToInstall") + " " + _strMWProductName + " - " + _resourceManager.GetString("IDS_UnexpectedErrorOccurred");
                LastInstallationError = "Unexpected error occurred during installation.";
                ErrorCode = InstallPackageErrorCode.UnexpectedExceptionErrorOccurred;

                bIsOK = false;
            }
            finally
            {
                SetupLog.Info("Finally");

                // Only a successful install takes OnFinally's result. A failed run calls OnFinally
                // for its side effects and keeps false.
                if (bIsOK)
                {
                    bIsOK = OnFinally(bIsOK);
                }
                else
                {
                    OnFinally(bIsOK);
                }
            }
            

            return bIsOK;
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Returns true at once when CheckDotNetVersion accepts the installed framework. Otherwise
        /// it downloads and installs ComponentDotNet46 and returns true only if a fresh check then
        /// passes. A required reboot always returns false with NeedToReboot, or with
        /// NeedToRebootCannotAutoResume and status Fail when InstallMWInstallLauncher fails. A
        /// failed download or failed recheck sets FailPrerequisite with FailedToInstallDotNet.
        /// </summary>
        private bool HandleDotNetInstallation()
        {
            bool bIsOK = false;

            if (CheckDotNetVersion.IsDotNet4OKForOM())
            {
                SetupLog.Info(string.Format("{0} is already installed.", ".NET Framework 4.6"));
                bIsOK = true;
            }
            else
            {
                ComponentDotNet46 dotNet46 = new ComponentDotNet46(MWComponent.CreatePreferenceProvider(), MWComponent.CreateSupportProvider());
                string strProductName = dotNet46.GetProductName();
                SetupLog.Info(string.Format("{0} is not installed. Downloading and installing...", strProductName));

                _strCurrentInstallStatus = string.Format("{0} {1}", _resourceManager.GetString("IDS_Downloading"), dotNet46.GetProductName());
                if (dotNet46.Download())
                {
                    Process process = new Process();
                    _strCurrentInstallStatus = string.Format("{0} {1}", _resourceManager.GetString("IDS_Installing"), dotNet46.GetProductName());
                    dotNet46.Install(process);

                    // Both reboot outcomes return false, so InstallNow stops before downloading
                    // the secondary package.
                    if (dotNet46.RequireReboot())
                    {
                        InstallStatus = OMInstallStatus.UpgradeSucceededWithRebootNeeded;
                        ErrorCode = InstallPackageErrorCode.NeedToReboot;
                        FriendlyError = string.Format(_resourceManager.GetString("IDS_RequiresReboot"), strProductName);
                        LastInstallationError = ".NET 4.6 installation requires a reboot. Please reboot the machine and restart the installation process.";

                        if (!MWInstallLauncherUpgrade.InstallMWInstallLauncher())
                        {
                            InstallStatus = OMInstallStatus.Fail;
                            ErrorCode = InstallPackageErrorCode.NeedToRebootCannotAutoResume;
                            FriendlyError = string.Format(_resourceManager.GetString("IDS_RequiresReboot_CannotAutoResume"), strProductName);
                            LastInstallationError = "installation requires a reboot. Please log on to the machine and reboot it, and then restart the installation process.";
                        }

                        bIsOK = false;
                    }
                    else
                    {
                        // Success is decided by checking the framework again, not by anything the
                        // component's Install call reports.
                        bIsOK = CheckDotNetVersion.IsDotNet4OKForOM();
                        if (bIsOK)
                        {
                            InstallStatus = OMInstallStatus.Success;
                            SetupLog.Info(string.Format("{0} installation succeeded.", strProductName));
                        }
                        else
                        {
                            InstallStatus = OMInstallStatus.FailPrerequisite;
                            ErrorCode = InstallPackageErrorCode.FailedToInstallDotNet;
                            FriendlyError = dotNet46.GetLastError();
                            LastInstallationError = string.Format("{0} installation failed. Please login to the machine and check DotNet46SetupLog.html.", strProductName);
                            SetupLog.Info(LastInstallationError);
                        }
                    }
                }
                else
                {
                    InstallStatus = OMInstallStatus.FailPrerequisite;
                    ErrorCode = InstallPackageErrorCode.FailedToInstallDotNet;
                    FriendlyError = string.Format("{0} {1}", _resourceManager.GetString("IDS_FailedToDownload"), strProductName);
                    LastInstallationError = string.Format("Failed to download {0}. Please login to the machine and install it manually.", strProductName);
                    bIsOK = false;
                }
            }

            return bIsOK;
        }

        /// <summary>
        /// Collects upgrade inputs from the installed product rather than the setting provider:
        /// CustomerGuid and VarDomainName from MWConfig, and the SC messaging URL from the
        /// expert-system configuration. InitOMSQLConnection runs first because these reads need the
        /// database. HandleUpgradePrerequisite then decides the result.
        /// </summary>
        private bool UpgradePrerequisite()
        {
            bool bIsOK = true;

            SetupLog.Info("Upgrade InstallNow() started -" + _strMWProductName);

            InitOMSQLConnection();
            if (!IsOML)
            {
                // Grant NETWORK SERVICE, MWService verison accesses to the OMData database.
                GrantLocalSystemAccountDbo grantDbo = new GrantLocalSystemAccountDbo(_strConnectionString);
                grantDbo.SetDBSecurity();
            }

            string strCustomerGuid = OMCommonDataProvider.GetValueFromMWConfig("CustomerGuid");
            // A missing CustomerGuid is only logged. CustomerGuid stays Guid.Empty and is still
            // sent with the package download request.
            if (!string.IsNullOrEmpty(strCustomerGuid))
            {
                CustomerGuid = new Guid(strCustomerGuid);
            }
            else
            {
                SetupLog.Fatal("Failed to get CustomerGuid from database.");
            }

            VarDomainName = OMCommonDataProvider.GetValueFromMWConfig("VarDomainName");
            SCMessagingURL = ConfigurationHelper.GetSCMessagingURLFromMWExpertSystemConfig();

            bIsOK = HandleUpgradePrerequisite();
            return bIsOK;
        }

        /// <summary>
        /// Takes the SC messaging URL, VarDomainName and CustomerGuid from the setting provider.
        /// new Guid throws on a missing or malformed CustomerGuid, which InstallNow catches as an
        /// unexpected error. When OMGuid is set, a first progress report
        /// (MWInstallManagerWasLaunched) goes out before any check and the status is then returned
        /// to Success. The other two branches only log the kind of install.
        /// </summary>
        private bool NewInstallPrerequisite()
        {
            bool bIsOK = true;

            SCMessagingURL = _MWSettingProvider.GetValue(MWSettingEntryString.SCMessagingURL);

            VarDomainName = _MWSettingProvider.GetValue(MWSettingEntryString.VarDomainName);
            CustomerGuid = new Guid(_MWSettingProvider.GetValue(MWSettingEntryString.CustomerGuid));

            if (OMGuid != Guid.Empty)
            {
                SetupLog.Info("Silent DM New install InstallNow() started. OMGuid: " + OMGuid);

                LastInstallationError = "MWInstallManager.exe was launched.";
                ErrorCode = InstallPackageErrorCode.MWInstallManagerWasLaunched;
                InstallStatus = OMInstallStatus.PrimaryPackageDownloadSucceeded;

                ReportDMSilentNewInstallProgressToSC();
                InstallStatus = OMInstallStatus.Success;
            }
            else if (IsSilentNewInstall)
            {
                SetupLog.Info("DM Silent New install InstallNow() started.");
            }
            else
            {
                SetupLog.Info("DM Manual New install InstallNow() started.");
            }

           bIsOK = HandleNewInstallPrerequisite();
           return bIsOK;
        }

        /// <summary>
        /// Closes every run. On success it adds the local system account to the event log reader
        /// group, starts services and logs any FriendlyError left by a step that succeeded with a
        /// warning. On failure it makes sure FriendlyError and ErrorCode name an error. It then
        /// reports to SC, tidies the registry flag, the unzip folder and the launcher service, and
        /// may uninstall a failed OML new install. It returns false only when it throws; bInstallOK
        /// is a local copy that steers the later steps here.
        /// </summary>
        private bool OnFinally(bool bInstallOK)
        {
            bool bFinallyOK = true;

            try
            {
                #region Success
                if (bInstallOK)
                {
                    MWServiceAccount.AddLocalSystemUserToEventLogReaderGroup();

                    StartWindowsServices();

                    if (!string.IsNullOrEmpty(FriendlyError))
                    {
                        SetupLog.Warn("Installation succeeded with error (FriendlyError): " + FriendlyError);

                        if (!string.IsNullOrEmpty(LastInstallationError))
                        {
                            SetupLog.Warn("Installation succeeded with error (LastInstallationError): " + LastInstallationError);
                        }
                    }
                }
                #endregion
                else
                {
                    #region Error
                    // A failure that set no FriendlyError gets a generic text. ErrorCode moves off
                    // Success only when no step set a specific code, for example a hotfix exit
                    // code that SetHotfixErrorCode does not map.
                    if (FriendlyError.Length == 0)
                    {
                        FriendlyError = _resourceManager.GetString("IDS_UnknownError");

                        if (ErrorCode == InstallPackageErrorCode.Success)
                        {
                            ErrorCode = InstallPackageErrorCode.FailedWithUnknownError;
                        }
                    }
                    #endregion
                }

                #region Send install information to SC

                // Runs before CleanUnzipFolder is called on the same unzip folder the report reads
                // template GUIDs from.
                if (!SendInstallInfoToSC())
                {
                    // A failed report counts this run as failed for the checks below, and with the
                    // Fail status SendInstallInfoToSC sets it can lead to the OML auto uninstall.
                    // It does not change what OnFinally returns.
                    bInstallOK = false;
                    
                    if (!IsSilentNewInstall)
                    {
                        FriendlyError = _resourceManager.GetString("IDS_CouldNotSendgInstallInfoToSC");
                    }
                    else
                    {
                        SetupLog.Fatal("Failed to send installation info to Service Center.");
                    }
                }
                else
                {
                    // Update the Service Center on DM upgrade
                    if (bInstallOK && IsUpgrade)
                    {
                        // Writes back the URL read from the expert-system configuration in
                        // UpgradePrerequisite. This happens only after a successful report of a
                        // successful upgrade, and the connection is set up again first.
                        InitOMSQLConnection();
                        ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.SCMessagingURL, SCMessagingURL);
                    }
                }
                #endregion

                // Delete OM upgrade run key from the registry.
                if (!IsOML && IsUpgrade)
                {
                    // The value is removed after every OM upgrade, whether it succeeded or not.
                    DeleteOMUpgradeIsLaunchedByMWInstallManagerKey();
                }

                CleanUnzipFolder();

                // The launcher service is removed only when no GPMC reboot is pending and this OM
                // version or a newer one is installed. A failed removal replaces FriendlyError
                // with its error text.
                if (!RequireRebootByGpmc && SetupHelper.DoesWindowServiceExist(CommonConst.ServiceNameMWInstallLauncher))
                {
                    if (SetupHelper.IsThisOMInstalled() || SetupHelper.IsNewerOMInstalled())
                    {
                        string strError = "";
                        if (Uninstall.UninstallMWInstallLauncher(out strError))
                        {
                            SetupLog.Info("Uninstalled " + CommonConst.ServiceNameMWInstallLauncher);
                        }
                        else
                        {
                            FriendlyError = strError;
                            SetupLog.Warn(FriendlyError);
                        }
                    }
                }

                // Auto uninstall applies only to a failed OML new install whose status is not
                // FailPrerequisite. For example, an MSI failure sets Fail and reaches this block,
                // while a failed administrator check sets FailPrerequisite and does not.
                if (!bInstallOK && !IsUpgrade && IsOML && InstallStatus != OMInstallStatus.FailPrerequisite)
                {
                    // FriendlyError gains a trailing newline; only the progress text gets the
                    // uninstalling message appended.
                    _strCurrentInstallStatus = FriendlyError;
                    _strCurrentInstallStatus += Environment.NewLine;

                    FriendlyError = _strCurrentInstallStatus;
                    _strCurrentInstallStatus += string.Format(_resourceManager.GetString("IDS_UnInstalling"), _strMWProductName);
                   
                    // Skipped after an unexpected exception or when ManualDMNewInstall is set. An
                    // uninstall error is logged and OnFinally carries on.
                    if (!isUnexpectedException && !ManualDMNewInstall)
                    {
                        string strErrorUninstallDM = "";
                        if (!Uninstall.UninstallDM(out strErrorUninstallDM))
                        {
                            SetupLog.Fatal(strErrorUninstallDM);
                        }

                        SetupLog.Fatal("Uninstalled" + _strMWProductName);
                    }
                    else
                    {
                        SetupLog.Warn(string.Format("Skipped {0} auto uninstall for an unexpected exception with manual DM new install. We need to diagnose.", _strMWProductName));
                    }
                }
            }
            catch (Exception ex)
            {
                bFinallyOK = false;
                SetupLog.Fatal("OnFinally() exception: " + ex);
            }

            return bFinallyOK;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure returns: .NET, the SQL CE DLL copy, a
        /// disabled MWExpertSystem service, existing installs (OML only) and administrator rights.
        /// Every failure sets FailPrerequisite, which keeps OnFinally from uninstalling anything. A
        /// failed internet check is only a warning.
        /// </summary>
        private bool HandleNewInstallPrerequisite()
        {
            bool bIsOK = true;

            bIsOK = HandleDotNetInstallation();
            if (!bIsOK)
            {
                return bIsOK;
            }

            _strCurrentInstallStatus = _resourceManager.GetString("IDS_CheckingEnvironment");
            SetupLog.Info(_strCurrentInstallStatus);

            if (!PreInstall.PrepareSqlCeDlls())
            {
                FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_FailedToCopySQLCEDLL");
                LastInstallationError = "Failed to copy SQL CE native DLLs";
                ErrorCode = InstallPackageErrorCode.FailedToCopySQLCENativeDlls;
                bIsOK = false;
                InstallStatus = OMInstallStatus.FailPrerequisite;
                return bIsOK;
            }

            // A disabled service is deleted and then checked again; the run fails only if the
            // service is still disabled afterwards.
            if (SetupHelper.IsServiceDisabled(CommonConst.ServiceNameMWExpertSystem))
            {
                PreInstall.DeleteDisabledWindowsService(CommonConst.ServiceNameMWExpertSystem);
                if (SetupHelper.IsServiceDisabled(CommonConst.ServiceNameMWExpertSystem))
                {
                    FriendlyError = _strMWProductName + " MWExpertSystem service " + _resourceManager.GetString("IDS_ServiceIsDisabled");
                    LastInstallationError = "MW Windows service is disabled. Please close all Windows Services consoles and try again.";
                    ErrorCode = InstallPackageErrorCode.WindowsServiceIsDisabled;
                    bIsOK = false;
                    InstallStatus = OMInstallStatus.FailPrerequisite;
                    return bIsOK;
                }
            }

            // Check whether an OM/OML exists already.
            if (IsOML)
            {
                // When IsThisOMInstalled finds a product, OMHelpers.IsOML() tells whether it is an
                // OM or an OML. For an OML, IsTheSameCustomerGuid picks the same-site or the
                // other-site error, so every branch here fails the check.
                if (SetupHelper.IsThisOMInstalled())
                {
                    if (!OMHelpers.IsOML())
                    {
                        FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_HasDetectedThat") + " Managed Workplace Onsite Manager " + _resourceManager.GetString("IDS_HasAlreadyBeenInstalled");
                        LastInstallationError = "Detected Managed Workplace Onsite Manager has already been installed on this device. This is not a supported configuration.";
                        ErrorCode = InstallPackageErrorCode.OmHasAlreadyInstalled;
                        bIsOK = false;
                        InstallStatus = OMInstallStatus.FailPrerequisite;
                        return bIsOK;
                    }
                    // check both custid and installtype
                    else if(IsTheSameCustomerGuid())
                    {
                        FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_IsAlreadyInstalled");
                        LastInstallationError = "A Device Manager from this site is already installed on this system. Please uninstall the existing Device Manager before running this installation.";
                        ErrorCode = InstallPackageErrorCode.SameDmHasAlreadyInstalled;
                        bIsOK = false;
                        InstallStatus = OMInstallStatus.FailPrerequisite;
                        return bIsOK;
                    }
                    else
                    {
                        FriendlyError = _resourceManager.GetString("IDS_ADeviceManagerFromAnotherSite");
                        LastInstallationError = "A Device Manager from another site is already installed on this system. Please uninstall the existing Device Manager before running this installation.";
                        ErrorCode = InstallPackageErrorCode.DmFromOtherSiteHasAlreadyInstalled;
                        bIsOK = false;
                        InstallStatus = OMInstallStatus.FailPrerequisite;
                        return bIsOK;
                    }
                }
                else if (SetupHelper.IsOMInstalled())
                {
                    // Catches an install that IsThisOMInstalled did not report. The message names
                    // the flavour found, but the code is OmHasAlreadyInstalled either way.
                    if (OMHelpers.IsOML())
                    {
                        FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_HasDetectedThat") + " Managed Workplace Device Manager " + _resourceManager.GetString("IDS_HasAlreadyBeenInstalled");
                        LastInstallationError = "Detected Managed Workplace Device Manager has already been installed on this device. This is not a supported configuration.";
                    }
                    else
                    {
                        FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_HasDetectedThat") + " MIDALIN Managed Workplace 11.2.0 - Onsite Manager " + _resourceManager.GetString("IDS_HasAlreadyBeenInstalled");
                        LastInstallationError = "Detected Managed Workplace Onsite Manager has already been installed on this device. This is not a supported configuration.";
                    }
                    ErrorCode = InstallPackageErrorCode.OmHasAlreadyInstalled;
                    bIsOK = false;
                    InstallStatus = OMInstallStatus.FailPrerequisite;
                    return bIsOK;
                }
            }
            
            // The .NET install and the SQL CE copy above have already run by the time
            // administrator rights are checked.
            if (!UserAccount.IsAdministrator())
            {
                FriendlyError = _resourceManager.GetString("IDS_AdministratorRights");
                LastInstallationError = "You do not have administrator rights to install the software. Please login as an administrator.";
                ErrorCode = InstallPackageErrorCode.NotAdministrator;
                bIsOK = false;
                InstallStatus = OMInstallStatus.FailPrerequisite;
                return bIsOK;
            }

            if (!RequiredComponentsCommon.IsInternetConnectionOK())
            {
                SetupLog.Warn("Device Manager is unable to contact the locator service. Normal operations will continue, but changes to the Service Center address must be implemented with caution.");
            }

            return bIsOK;
        }

        /// <summary>
        /// Checks the OS for the current flavour and then, for OM only, the SQL Express version.
        /// .NET is installed last, and only if both checks pass. An unsupported OS reports
        /// DeviceManagerOsIsNotSupported for OM as well as OML.
        /// </summary>
        private bool HandleUpgradePrerequisite()
        {
            bool bIsOK = false;

            if (IsOML)
            {
                bIsOK = LANRITOR.Common.OSVersionHelper.IsSupportedOsForDM();
            }
            else
            {
                bIsOK = LANRITOR.Common.OSVersionHelper.IsSupportedOsForOM();
            }

            if (!bIsOK)
            {
                InstallStatus = OMInstallStatus.FailPrerequisite;

                if (IsOML)
                {
                    FriendlyError = string.Format(_resourceManager.GetString("IDS_NotSupportedOsForDM"),
                                                  _strMWProductName);
                    LastInstallationError = "Managed Workplace Device Manager require Vista SP2, Windows 7 SP1, and above.";
                }
                else
                {
                    FriendlyError = string.Format(_resourceManager.GetString("IDS_NotSupportedOsForOM"),
                                                  _strMWProductName);
                    LastInstallationError = "Managed Workplace Onsite Manager requires Windows Server 2008 SP2, Windows 7 SP1, and above.";
                }

                ErrorCode = InstallPackageErrorCode.DeviceManagerOsIsNotSupported;
            }
            else
            {
                if (!IsOML)
                {
                    // OM only: Check SQL Server version
                    bIsOK = RequiredComponentsCommon.IsSQLExpressVersionOK();
                    if (!bIsOK)
                    {
                        InstallStatus = OMInstallStatus.FailPrerequisite;
                        FriendlyError = string.Format(_resourceManager.GetString("IDS_CheckKBMigrateOMFromPortal"), OmInstallManager.KBTitleMigrateOM);
                        LastInstallationError = string.Format("The Onsite Manager installer has detected a version of SQL Express that is not supported. Please check the Knowledge Base article \"{0}\" in Partner Portal.", OmInstallManager.KBTitleMigrateOM);
                        ErrorCode = InstallPackageErrorCode.OmSqlServerIsNotSupportedForUpgrade;
                    }
                }
            }

            if (bIsOK)
            {
                bIsOK = HandleDotNetInstallation();
            }

            return bIsOK;
        }

        /// <summary>
        /// Asks SC for the secondary package with the URL, VarDomainName, CustomerGuid and upgrade
        /// flag, then unpacks it with UnZipPackage, which also finds the MSI and hotfix files. Both
        /// failures set Fail rather than FailPrerequisite, so a failed OML new install can still be
        /// auto-uninstalled in OnFinally.
        /// </summary>
        private bool DownloadAndUnzipSecondaryPackage()
        {
            bool bIsOK = true;

            _strCurrentInstallStatus = _resourceManager.GetString("IDS_Downloading") + " " + _strMWProductName + " " + _resourceManager.GetString("IDS_Package");
            string strError;
            string sLocalFileName = "";
            SetupLog.Info(_strCurrentInstallStatus);

            bIsOK = SCMessaging.DownloadSecondaryPackage(SCMessagingURL, VarDomainName, CustomerGuid, IsUpgrade, out sLocalFileName, out strError);

            if (!bIsOK)
            {
                SetupLog.Fatal(strError);
                // SC's error text is appended to the user message here; the unzip failure below
                // only logs its text.
                FriendlyError = _resourceManager.GetString("IDS_FailedToDownloadSecondary") + " " + strError;
                LastInstallationError = "Failed to download secondary package.";
                ErrorCode = InstallPackageErrorCode.FailedToDownloadSecondaryPackage;
                InstallStatus = OMInstallStatus.Fail;
                return bIsOK;
            }

            _strCurrentInstallStatus = _resourceManager.GetString("IDS_Unzipping") + " " + _strMWProductName + " " +
                                       _resourceManager.GetString("IDS_Package");
            SetupLog.Info(_strCurrentInstallStatus);

            bIsOK = UnZipPackage(sLocalFileName, out strError);
            if (!bIsOK)
            {
                SetupLog.Fatal(strError);
                FriendlyError = _resourceManager.GetString("IDS_FailedToUnzipSecondary");
                LastInstallationError = "Failed to unzip secondary package.";
                ErrorCode = InstallPackageErrorCode.FailedToUnzipSecondaryPackage;
                InstallStatus = OMInstallStatus.Fail;
                return bIsOK;
            }

            return bIsOK;
        }

        #region MSI installation

        /// <summary>
        /// Returns true without doing anything when the package has no MSI. Otherwise it waits for
        /// other msiexec runs, then runs the flavour's upgrade path or the new-install path. For
        /// OML that path first installs the Visual C++ 2005 SP1 redistributable when .NET 3.5 SP1
        /// is missing too. For OML it finishes by storing CustomerGuid in the registry and
        /// registering the site, as a re-registration on upgrade.
        /// </summary>
        private bool HandleMsiInstallation()
        {
            bool bIsOK = true;

            if (!MsiSetupExist)
            {
                SetupLog.Info("This installation does not contain a MSI package.");
                return bIsOK;
            }

            _strCurrentInstallStatus = _strMWProductName + " " + _resourceManager.GetString("IDS_IsWaitingForAnotherInstallationToComplete");
            SetupLog.Info(_strCurrentInstallStatus);

            bool bWaitTimeOut = false;
            PreInstall.WaitForMsiexecFinish(out bWaitTimeOut);
            // A timeout counts as a prerequisite failure, so OnFinally will not auto-uninstall.
            if (bWaitTimeOut)
            {
                FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_WaitTimeout");
                LastInstallationError = "Time out with waiting for another installation to complete.";
                ErrorCode = InstallPackageErrorCode.WaitTimeOutForConcurrentTask;
                bIsOK = false;
                InstallStatus = OMInstallStatus.FailPrerequisite;
                return bIsOK;
            }

            if (IsUpgrade)
            {
                _strCurrentInstallStatus = _resourceManager.GetString("IDS_Installing") + " " + _strMWProductName + ".";
                SetupLog.Info(_strCurrentInstallStatus);

                if (IsOML)
                {
                    bIsOK = HandleDMMsiSilentUpgrade();
                }
                else
                {
                    bIsOK = HandleOMMsiSilentUpgrade();
                }

                if (!bIsOK)
                {
                    return bIsOK;
                }
            }
            else
            {
                // Both checks must fail before the redistributable is installed: .NET 3.5 SP1 is
                // not OK and the redistributable is not already present.
                if (IsOML && !CheckDotNetVersion.IsDotNet35P1OK() && !RequiredComponentsCommon.IsVC2005SP1RedistributablesInstalled())
                {
                    string strFolder = Unzip.GetUnzipFolder();

                    string strVcRedistPackage = "";
                    string strCurrentInstallStatus = "";

                    // Utils.Is64BitMode() picks vcredist_x64.exe or vcredist_x86.exe; both are
                    // looked for in the unzipped secondary package.
                    if (Utils.Is64BitMode())
                    {
                        strVcRedistPackage = Path.Combine(strFolder, "vcredist_x64.exe");
                    }
                    else
                    {
                        strVcRedistPackage = Path.Combine(strFolder, "vcredist_x86.exe");
                    }

                    strCurrentInstallStatus = _resourceManager.GetString("IDS_Installing") + " " + "Microsoft Visual C++ 2005 SP1 redistributable package.";
                    _strCurrentInstallStatus = strCurrentInstallStatus;

                    RequiredComponentsCommon.InstallVC2005SP1RedistributablesSilently(strVcRedistPackage);

                    // Success is judged by checking again, not by anything the install call
                    // returns.
                    if (!RequiredComponentsCommon.IsVC2005SP1RedistributablesInstalled())
                    {
                        bIsOK = false;
                        InstallStatus = OMInstallStatus.FailPrerequisite;
                        FriendlyError = _resourceManager.GetString("IDS_FailedToInstall") + " " + "Microsoft Visual C++ 2005 SP1 redistributable package.";
                        LastInstallationError = "Failed to install Microsoft Visual C++ redistributable package.";
                        ErrorCode = InstallPackageErrorCode.NewInstallFailDueToFailedToInstallVC;
                        return bIsOK;
                    }
                }

                _strCurrentInstallStatus = _resourceManager.GetString("IDS_Installing") + " " + _strMWProductName + ".";
                SetupLog.Info(_strCurrentInstallStatus);

                // Used for both OM and OML new installs; the OML-only steps inside it check IsOML.
                bIsOK = HandleDMMsiNewInstall();
                if (!bIsOK)
                {
                    return bIsOK;
                }
            }

            if (IsOML)
            {
                // Written before registration, on new install and upgrade alike.
                Utils.WriteRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install", "CustomerGuid", CustomerGuid.ToString());
                // IsUpgrade is passed as the re-registration flag, so an upgrade skips saving
                // settings and only re-registers.
                bIsOK = HandleDMRegistration(IsUpgrade);
            }

            return bIsOK;
        }

        /// <summary>
        /// Stores DeviceGuid as the value DeviceGuid under a subkey named after CustomerGuid,
        /// creating the parent key and subkey when absent. Does nothing when DeviceGuid is
        /// Guid.Empty. Errors are logged and swallowed, so this step never fails the install.
        /// </summary>
        private void SaveDeviceGuidToRegistry()
        {
            try
            {
                if (DeviceGuid != Guid.Empty)
                {
                    string strRegistryPath_ManagedDevice = "SOFTWARE\\QuaveNo\\Managed Device";
                    string strRegistryPath_ManagedDeviceCustGuid = strRegistryPath_ManagedDevice + @"\" + CustomerGuid.ToString();

                    RegistryKey regKeyManagedDeviceCustGuid;

                    RegistryKey oRegKeyTest = Registry.LocalMachine.OpenSubKey(strRegistryPath_ManagedDevice, true);
                    
                    // When the parent key is missing, both keys are created; otherwise only the
                    // per-customer subkey is opened, or created if absent.
                    if (oRegKeyTest == null)
                    {
                        Registry.LocalMachine.CreateSubKey(strRegistryPath_ManagedDevice).Close();
                        regKeyManagedDeviceCustGuid = Registry.LocalMachine.CreateSubKey(strRegistryPath_ManagedDeviceCustGuid);
                    }
                    else
                    {
                        regKeyManagedDeviceCustGuid = Registry.LocalMachine.OpenSubKey(strRegistryPath_ManagedDeviceCustGuid, true);

                        if (regKeyManagedDeviceCustGuid == null)
                        {
                            regKeyManagedDeviceCustGuid = Registry.LocalMachine.CreateSubKey(strRegistryPath_ManagedDeviceCustGuid);
                        }
                    }

                    regKeyManagedDeviceCustGuid.SetValue("DeviceGuid", DeviceGuid.ToString());
                    regKeyManagedDeviceCustGuid.Close();
                    if (oRegKeyTest != null)
                    {
                        oRegKeyTest.Close();
                    }

                    SetupLog.Info(string.Format("Saved DeviceGuid {0} to registry {1}\\{2}", DeviceGuid.ToString(), strRegistryPath_ManagedDevice, CustomerGuid.ToString()));
                }
            }
            catch (Exception ex)
            {
                SetupLog.Fatal("Failed to save DeviceGuid to registry SOFTWARE\\QuaveNo\\Managed Device. " + ex);
            }
        }

        /// <summary>
        /// Runs the MSI and, only on success, does the rest. For OML it copies the package files
        /// and saves settings through SaveXMLSettingsToDbForNewInstall, then stores DeviceGuid. It
        /// then runs ComponentUltraVnc.DownloadAndInstall and configures the certificate for a new
        /// install. Exceptions from the settings step are not caught here and reach InstallNow's
        /// catch.
        /// </summary>
        private bool HandleDMMsiNewInstall()
        {
            bool bIsOK = true;

            #region Install DM MSI
            bIsOK = InstallMsi();
            if (!bIsOK)
            {
                FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_InstallationFailed");
                LastInstallationError = "MSI installation failed.";
                ErrorCode = InstallPackageErrorCode.FailedToInstallMsi;
                InstallStatus = OMInstallStatus.Fail;
                return bIsOK;
            }
            #endregion

            if (IsOML)
            {
                SaveXMLSettingsToDbForNewInstall();
                SaveDeviceGuidToRegistry();
            }

            // Install UltraVNC
            ComponentUltraVnc.DownloadAndInstall();
            
            // false and null select new-install configuration; the upgrade paths pass true and the
            // version before upgrade.
            ConfigureCertificate.Configure(false, null);

            return bIsOK;
        }

        /// <summary>
        /// A first registration assigns the OMGuid, saves settings, then registers. A
        /// re-registration goes straight to RegisterOML with the flag set. A failure sets Fail with
        /// FailedToSaveSettingsToDatabase or FailedToRegisterDmSiteToSc and returns false.
        /// </summary>
        private bool HandleDMRegistration(bool isReRegistration)
        {
            bool bOk = true;

            string strError = "";

            if (!isReRegistration)
            {
                // Copied into ConfigureOML before SetOMGuid runs, so SetOMGuid sees the GUID DM
                // provided.
                if (OMGuid != Guid.Empty)
                {
                    _configOML.OMGuid = OMGuid;
                }

                _configOML.SetOMGuid();

                _strCurrentInstallStatus = _resourceManager.GetString("IDS_Registering") + " " + _strMWProductName + ".";
                SetupLog.Info(_strCurrentInstallStatus);

                bOk = SaveSettings(out strError);
                if (!bOk)
                {
                    SetupLog.Fatal(strError);
                    FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_FailedToSaveSettingsToDatabase");
                    LastInstallationError = "Failed to save settings to database.";
                    ErrorCode = InstallPackageErrorCode.FailedToSaveSettingsToDatabase;
                    InstallStatus = OMInstallStatus.Fail;
                    return bOk;
                }
            }

            // Onsite manager registration
            bOk = _configOML.RegisterOML(out strError, isReRegistration);
            if (!bOk)
            {
                SetupLog.Fatal(strError);
                FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_RegistrationFailed") + " " + strError;
                LastInstallationError = "Registration failed.";
                ErrorCode = InstallPackageErrorCode.FailedToRegisterDmSiteToSc;
                InstallStatus = OMInstallStatus.Fail;
                return bOk;
            }

            return bOk;
        }

        /// <summary>
        /// Upgrades an installed OML in order: record the current version, refuse a same-or-older
        /// package, prepare with PrepareUpgradeDM, upgrade the SQL CE database, run the MSI, then
        /// PostDMUpgrade. Database and MSI failures call RollBackOML; a preparation failure returns
        /// without it. Any exception returns false with only a log entry, leaving whatever status
        /// an earlier step set.
        /// </summary>
        private bool HandleDMMsiSilentUpgrade()
        {
            bool bIsOK = true;

            string strError = "";

            #region Stop services

            string strProductVersionBeforeUpgrade = "";
            // On success the version is saved to the registry. If reading the installed version
            // throws, the catch falls back to the value saved there by an earlier run.
            try
            {
                strProductVersionBeforeUpgrade = Utils.GetInstalledOMProductVersion().ToString();
                Utils.WriteRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager", "MWProductVersionBeforeUpgrade", strProductVersionBeforeUpgrade);
            }
            catch
            {
                strProductVersionBeforeUpgrade = Utils.ReadRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager", "MWProductVersionBeforeUpgrade");
                SetupLog.Info(string.Format("Get existing DM product version from {0} registry. Version: {1} ", "MWProductVersionBeforeUpgrade", strProductVersionBeforeUpgrade));
            }
            #endregion

            try
            {
                // Compare the upgrade version with the product version before upgrade.
                // Installer cannot be upgraded to the same version or an older version.
                string strPackageVersion = GetPackageVersionFromMWVersionFile();
                if (!string.IsNullOrEmpty(strPackageVersion))
                {
                    if (new Version(strPackageVersion) <= new Version(strProductVersionBeforeUpgrade))
                    {
                        bIsOK = true;
                        
                        SetupLog.Warn(_strMWProductName + " - cannot be upgraded to the same version or an older version. " + Environment.NewLine + "Product version before upgrade: " + strProductVersionBeforeUpgrade + Environment.NewLine + "Upgrade package version: " + strPackageVersion);
                        FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_CannotUpgradeToSameVersion");
                        LastInstallationError = "Cannot be upgraded to the same version or an older version.";
                        SetupLog.Warn(LastInstallationError);
                        ErrorCode = InstallPackageErrorCode.UpgradeFailedDueToToSameOrOlderVersion;
                        InstallStatus = OMInstallStatus.Success;
                        return bIsOK;
                    }
                }

                #region Upgrade preparation
                string strOMInstallationPath = Utils.GetOMInstallPath();
                PrepareUpgradeDM prepareUpgradeDM = new PrepareUpgradeDM(ProductInitial.OM, strProductVersionBeforeUpgrade, strOMInstallationPath);
                prepareUpgradeDM.Prepare();
                bIsOK = prepareUpgradeDM.Succeeded;

                if (!bIsOK)
                {
                    SetupLog.Fatal(prepareUpgradeDM.FriendlyError);
                    FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_InstallationFailed");
                    LastInstallationError = "Upgrade preparation Failed.";
                    ErrorCode = InstallPackageErrorCode.UpgradeFailedDueToFailedToPrepareForUpgrade;
                    InstallStatus = OMInstallStatus.Fail;
                    return bIsOK;
                }
                #endregion

                if (strProductVersionBeforeUpgrade.Equals("6.2.0.596"))
                {
                    bIsOK = UpgradeSQLCE.ExecSqlScript(prepareUpgradeDM.SdfFileUsedByUpgrade);
                }

                bIsOK = bIsOK && UpgradeSQLCE.ExeDMUpgrade(prepareUpgradeDM.SdfFileUsedByUpgrade, "MWData");
                // Set again before the database result is checked, so this happens on success and
                // on failure alike.
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(_strConnectionString, DatabaseType.OML);
                if (!bIsOK)
                {
                    SetupLog.Fatal(strError);
                    FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_DatabaseUpgradeFailed");
                    LastInstallationError = "Database upgrade failed.";
                    ErrorCode = InstallPackageErrorCode.UpgradeFailedOnDbUpgrade;
                    InstallStatus = OMInstallStatus.Fail;

                    if (prepareUpgradeDM != null)
                    {
                        string strRollBackError;

                        prepareUpgradeDM.RollBackOML(out strRollBackError);
                    }
                    return bIsOK;
                }

                #region Execute MSI
                bIsOK = InstallMsi();
                if (!bIsOK)
                {
                    SetupLog.Fatal(strError);
                    FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_InstallationFailed");
                    LastInstallationError = "MSI installation failed.";
                    ErrorCode = InstallPackageErrorCode.FailedToInstallMsi;
                    InstallStatus = OMInstallStatus.Fail;

                    if (prepareUpgradeDM != null)
                    {
                        string strRollBackError;

                        prepareUpgradeDM.RollBackOML(out strRollBackError);
                    }
                    else
                    {
                        SetupLog.Warn("MSI installation failed but nothing was rolled back.");
                    }
                    return bIsOK;
                }
                #endregion

                // Runs only after a successful MSI. Its step results are not checked; only an
                // exception thrown from it turns the result false through the catch below.
                PostDMUpgrade(prepareUpgradeDM, strProductVersionBeforeUpgrade);
            }
            catch (Exception ex)
            {
                bIsOK = false;
                SetupLog.Fatal("HandleDMMsiSilentUpgrade() Exception: " + ex.ToString());
            }

            return bIsOK;
        }

        /// <summary>
        /// Finishes an OML upgrade after the MSI. It copies the SDF database back and records the
        /// installed product version in the version info, using the running assembly's version if
        /// that lookup throws. It then upgrades the VNC component, reconfigures the certificate
        /// against the previous version, adds the OMDesktop run key and refreshes
        /// TemplateGuid_Setup from the secondary package. Only the version lookup and the
        /// TemplateGuid update catch their own exceptions.
        /// </summary>
        public void PostDMUpgrade(PrepareUpgradeDM prepareUpgradeDM, string productVersionBeforeUpgrade)
        { 
            #region The followings should be only done after MSI successfully executed
            string strRollBackError;
            string strCopiedSdfFile;
            prepareUpgradeDM.CopyBackMWDataSdfDatabase(out strCopiedSdfFile, out strRollBackError);

            #region update SDFVersionInfo table
            string strCurrentProductVersion = "";
            try
            {
                strCurrentProductVersion = Utils.GetInstalledOMProductVersion().ToString();
            }
            catch (Exception ex)
            {
                SetupLog.Warn("GetInstalledOMProductVersion() error: " + ex.Message);
                strCurrentProductVersion = VersioningControl.GetCurrentRunningAssemblyFileVersion().ToString();
            }

            if (!string.IsNullOrEmpty(strCurrentProductVersion))
            {
                UpgradeSQLCE.UpdateVersionInfo(strCurrentProductVersion);
            }
            #endregion

            UpgradeComponent component = new UpgradeComponent(productVersionBeforeUpgrade, true);
            component.HandleUltraVnc();

            ConfigureCertificate.Configure(true, prepareUpgradeDM.ProductVersionBeforeUpgrade);

            prepareUpgradeDM.AddOMDesktopRunKey();

            #region Update MWConfig - TemplateGuid_Setup
            try
            {
                InitOMSQLConnection();
                string strTemplateGuidSetup =
                    GetMWTemplateInfoFromSecondaryPackage(MWSettingEntryString.TemplateGuid_Setup);
                
                ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.TemplateGuid_Setup, strTemplateGuidSetup);
            }
            catch (Exception ex)
            {
                SetupLog.Warn("UpdateMWConfig - TemplateGuid_Setup Exception: " + ex.ToString());
            }
            #endregion

            #endregion
        }

        #endregion

        #region OM MSI upgrade

        /// <summary>
        /// Upgrades an installed OM. It records the current version, refuses a same-or-older
        /// package as a failure and prepares with PrepareUpgradeOM. It then upgrades the SQL
        /// Express database, handles WSMan and possibly GPMC, runs the MSI with UPGRADEFROM62=true,
        /// reconfigures and re-registers. Preparation, database and MSI failures each call
        /// RollBackOM, which is logged only if the rollback itself fails.
        /// </summary>
        private bool HandleOMMsiSilentUpgrade()
        {
            bool bIsOK = true;

            #region Stop services

            string strProductVersionBeforeUpgrade = "";

            try
            {
                strProductVersionBeforeUpgrade = Utils.GetInstalledOMProductVersion().ToString();
                Utils.WriteRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager", "MWProductVersionBeforeUpgrade",
                                         strProductVersionBeforeUpgrade);
            }
            catch
            {
                strProductVersionBeforeUpgrade = Utils.ReadRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager",
                                                                         "MWProductVersionBeforeUpgrade");
                SetupLog.Info(string.Format("Get existing OM product version from {0} registry. Version: {1} ",
                    "MWProductVersionBeforeUpgrade",
                    strProductVersionBeforeUpgrade));
            }

            #endregion

            // Compare the upgrade version with the product version before upgrade.
            // Installer cannot be upgraded to the same version or an older version.
            string strPackageVersion = GetPackageVersionFromMWVersionFile();
            try
            {
                if (!string.IsNullOrEmpty(strPackageVersion))
                {
                    // Same comparison as the OML path, but here it is a failure: status Fail and
                    // UpgradeFailedDueToToSameOrOlderVersion, which OnFinally's report carries to
                    // SC.
                    if (new Version(strPackageVersion) <= new Version(strProductVersionBeforeUpgrade))
                    {
                        bIsOK = false;

                        SetupLog.Fatal(_strMWProductName + " - cannot be upgraded to the same version or an older version. " + Environment.NewLine + "Current target product version: " + strProductVersionBeforeUpgrade + Environment.NewLine + "Upgrade package version: " + strPackageVersion);
                        FriendlyError = _strMWProductName + " " + _resourceManager.GetString("IDS_CannotUpgradeToSameVersion");
                        LastInstallationError = "Cannot be upgraded to the same version or an older version.";
                        ErrorCode = InstallPackageErrorCode.UpgradeFailedDueToToSameOrOlderVersion;
                        InstallStatus = OMInstallStatus.Fail;
                        return bIsOK;
                    }
                }

                #region Support for both MWOM/MWOM64 and LPIMWOMEXPRESS

                string strOMInstallationPath = Utils.GetOMInstallPath();
                PrepareUpgradeOM omUpgrade = new PrepareUpgradeOM(ProductInitial.OM, strProductVersionBeforeUpgrade, strOMInstallationPath, false);
                omUpgrade.Prepare();
                bIsOK = omUpgrade.Succeeded;
                if (!bIsOK)
                {
                    FriendlyError = _resourceManager.GetString("IDS_FailedToPrepareOMDB");
                    LastInstallationError = "Upgrade preparation Failed.";
                    ErrorCode = InstallPackageErrorCode.UpgradeFailedDueToFailedToPrepareForUpgrade;
                    InstallStatus = OMInstallStatus.Fail;

                    string strRollBackError;
                    if (!omUpgrade.RollBackOM(out strRollBackError))
                    {
                        SetupLog.Fatal("Failed to rollback - " + strRollBackError);
                    }

                    return bIsOK;
                }

                // Reads the OM connection string from configuration (false selects OM) instead of
                // reusing _strConnectionString.
                string connectionStringBeforeUpgrading = ConfigurationHelper.GetOMConnectionString(false);

                bIsOK = UpgradeSQLExpress.ExeOMUpgrade(connectionStringBeforeUpgrading, "MWData");

                if (!bIsOK)
                {
                    FriendlyError = _resourceManager.GetString("IDS_FailedToUpgradeOMDB");
                    LastInstallationError = "Database upgrade failed.";
                    ErrorCode = InstallPackageErrorCode.UpgradeFailedOnDbUpgrade;
                    InstallStatus = OMInstallStatus.Fail;

                    string strRollBackError;
                    if (!omUpgrade.RollBackOM(out strRollBackError))
                    {
                        SetupLog.Fatal("Failed to rollback - " + strRollBackError);
                    }

                    return bIsOK;
                }

                #endregion

                UpgradeComponent component = new UpgradeComponent(strProductVersionBeforeUpgrade, false);
                
                component.HandleWSMan();

                // GPMC is installed only on a domain member where it is not already OK. If it
                // needs a reboot, OMUpgradeRebootHandling.BeforeReboot runs and
                // RequireRebootByGpmc is set. That flag later turns the SC report into
                // reboot-needed and keeps the launcher service; the upgrade still goes on to the
                // MSI.
                if (ComponentGpmc.IsPartOfDomain() && !DetectGpmcInstallationStatus.IsGpmcOK())
                {
                    component.InstallGpmc(true);

                    if (component.RequireRebootByGpmc)
                    {
                        OMUpgradeRebootHandling.BeforeReboot();
                        RequireRebootByGpmc = true;
                    }
                }

                #region Execute msi

                bIsOK = InstallMsi();
                if (!bIsOK)
                {
                    InstallStatus = OMInstallStatus.Fail;
                    FriendlyError = _resourceManager.GetString("IDS_FailedToUpgrade") + " " + _strMWProductName;
                    LastInstallationError = "MSI installation failed.";
                    ErrorCode = InstallPackageErrorCode.FailedToInstallMsi;

                    string strErrorRollback;

                    if (!omUpgrade.RollBackOM(out strErrorRollback))
                    {
                        SetupLog.Fatal("Failed to rollback - " + strErrorRollback);
                    }
                    return bIsOK;
                }
                else
                {
                    // Reached only after a successful MSI. ReRegisterSite's result is discarded,
                    // so a failed re-registration does not fail the upgrade.
                    component.HandleUltraVnc();
                    ConfigureCertificate.Configure(true, omUpgrade.ProductVersionBeforeUpgrade);

                    #region Re-register
                    OneclickUpgradeRegisterOM();

                    #endregion
                }
                #endregion

                #region Update MWConfig - TemplateGuid_Setup

                // A failure to refresh TemplateGuid_Setup is only logged as a warning.
                try
                {
                    InitOMSQLConnection();
                    string strTemplateGuidSetup =
                        GetMWTemplateInfoFromSecondaryPackage(MWSettingEntryString.TemplateGuid_Setup);

                    ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.TemplateGuid_Setup, strTemplateGuidSetup);
                }
                catch (Exception ex)
                {
                    SetupLog.Warn("UpdateMWConfig - TemplateGuid_Setup Exception: " + ex.ToString());
                }
                #endregion
            }
            catch (Exception ex)
            {
                bIsOK = false;
                SetupLog.Fatal("HandleOMMsiSilentUpgrade() Exception: " + ex.ToString());
            }
           
            return bIsOK;
        }
        #endregion

        #region Hotfix installation

        /// <summary>
        /// Writes the silent-upgrade key and reads TemplateGuid_Hotfix from the secondary package
        /// before running the hotfix through InstallHotfix. MWConfig's TemplateGuid_Hotfix is
        /// updated on success, and also when the hotfix failed only at restarting MWExpertSystem or
        /// OMNetworkService. For OM, TemplateGuid_Setup gets the same GUID.
        /// </summary>
        private bool HandleHotfix()
        {
            bool bIsOK = true;

            PreInstall.WriteSilentUpgradeOMKey();
            InitOMSQLConnection();

            string strTemplateGuidHotfix = GetMWTemplateInfoFromSecondaryPackage(MWSettingEntryString.TemplateGuid_Hotfix);

            _strCurrentInstallStatus = _resourceManager.GetString("IDS_Installing") + " " + HotfixTitle;

            EOMHotfixExitCode eOMHotfixExitCode = EOMHotfixExitCode.OMHotfixExitCode_Success;
            int nExitCode;
            bIsOK = InstallHotfix(out nExitCode);
            eOMHotfixExitCode = (EOMHotfixExitCode)nExitCode;

            if (!bIsOK)
            {
                InstallStatus = OMInstallStatus.Fail;
                HotfixInstallSucceeded = false;
            }
            else
            {
                InstallStatus = OMInstallStatus.Success;
                HotfixInstallSucceeded = true;
            }

            // Update MWConfig.TemplateGuid_Hotfix and TemplateGuid_Setup
            if (bIsOK || !bIsOK && (eOMHotfixExitCode == EOMHotfixExitCode.OMHotfixExitCode_FailedToStartExpert ||
                eOMHotfixExitCode == EOMHotfixExitCode.OMHotfixExitCode_FailedToStartOMNetwork))
            {
                // Example: exit code FailedToStartExpert leaves bIsOK false, yet the hotfix
                // template is still recorded here; FailedToCopyDll does not get this branch.
                OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.TemplateGuid_Hotfix, strTemplateGuidHotfix);

                if (!IsOML)
                {
                    ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.TemplateGuid_Setup, strTemplateGuidHotfix);
                }
            }

            return bIsOK;
        }

        #endregion

        /// <summary>
        /// OML new install only, after the MSI. It copies the unzipped package into the OM
        /// installation's Bin folder, then writes new-install settings into MWConfig. It also
        /// stores the value BrandingUtil extracts under MWUP in the Install registry key. A
        /// connection failure is logged and rethrown as a plain Exception; other exceptions reach
        /// InstallNow unchanged.
        /// </summary>
        private void SaveXMLSettingsToDbForNewInstall()
        {
            string strUnzipFolder = "";
            try
            {
                InitOMSQLConnection();
            }
            catch (Exception ex)
            {
                string strErrorTemp = string.Format("Failed to initialize connection string. {0} is installed properly.", MWProductName);
                SetupLog.Fatal(strErrorTemp);
                SetupLog.Fatal(ex.ToString());
                throw new Exception(strErrorTemp);
            }

            strUnzipFolder = Unzip.GetUnzipFolder();

            // For OML, copy decompressed files to the OMInstallation path
            DirectoryInfo sourceDirInfo = new DirectoryInfo(strUnzipFolder);
            
            string strTargetFolder = SetupHelper.GetInstallationPath("OM");
            strTargetFolder = Path.Combine(strTargetFolder, "Bin");
            DirectoryInfo targetDirInfo = new DirectoryInfo(strTargetFolder);

            // The Bin folder gets the copy before BrandingUtil below reads from it.
            PreInstall.CopyFolder(sourceDirInfo, targetDirInfo, true);

            // Save settings
            bool bUseGlobal = true;

            string strUseGlobal = _MWSettingProvider.GetValue(MWSettingEntryString.UseGlobal);

            // UseGlobal is stored as a number: "0" gives False, any other integer such as "1" or
            // "2" gives True, and empty keeps the default True. A non-numeric value makes
            // Convert.ToInt32 throw.
            if (!string.IsNullOrEmpty(strUseGlobal))
            {
                bUseGlobal = Convert.ToBoolean(Convert.ToInt32(strUseGlobal));
            }

            ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.UseGlobal, bUseGlobal.ToString());
            OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.SCURL, _MWSettingProvider.GetValue(MWSettingEntryString.SCURL));
            OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.SCMessagingURL, SCMessagingURL);
            OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.PackageType, _MWSettingProvider.GetValue(MWSettingEntryString.PackageType));
            OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.InstallType, _MWSettingProvider.GetValue(MWSettingEntryString.InstallType));

            ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.NewInstallVersion, _MWSettingProvider.GetValue(MWSettingEntryString.NewInstallVersion));
            ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.TemplateGuid_Setup, GetMWTemplateInfoFromSecondaryPackage(MWSettingEntryString.TemplateGuid_Setup));

            // Handle "HostedInstall" setting.
            bool bHostedInstall = false;

            string strHostedInstall = _MWSettingProvider.GetValue(MWSettingEntryString.HostedInstall);

            // HostedInstall follows the same numeric rule, but it defaults to False when empty.
            if (!string.IsNullOrEmpty(strHostedInstall))
            {
                bHostedInstall = Convert.ToBoolean(Convert.ToInt32(strHostedInstall));
            }

            ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.HostedInstall, bHostedInstall.ToString());
            
            ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.VarDomainName, _MWSettingProvider.GetValue(MWSettingEntryString.VarDomainName));

            ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.IsSecondaryPackageLocal, _MWSettingProvider.GetValue(MWSettingEntryString.IsSecondaryPackageLocal));

            string strUninstallPassword = BrandingUtil.ReadOmDesktopXmlAndExtractUninstallPassword(strTargetFolder);
            Utils.WriteRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install", "MWUP", strUninstallPassword);

            OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.CustomerContact_Name, _MWSettingProvider.GetValue(MWSettingEntryString.CustomerContact_Name));
            OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.CustomerContact_Address, _MWSettingProvider.GetValue(MWSettingEntryString.CustomerContact_Address));
            OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.CustomerContact_Phone, _MWSettingProvider.GetValue(MWSettingEntryString.CustomerContact_Phone));
            OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.CustomerContact_Email, _MWSettingProvider.GetValue(MWSettingEntryString.CustomerContact_Email));

            OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.VarContact_Name, _MWSettingProvider.GetValue(MWSettingEntryString.VarContact_Name));
            OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.VarContact_Address, _MWSettingProvider.GetValue(MWSettingEntryString.VarContact_Address));
            OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.VarContact_Phone, _MWSettingProvider.GetValue(MWSettingEntryString.VarContact_Phone));
            OMCommonDataProvider.SetValueInMWConfig(MWSettingEntryString.VarContact_Email, _MWSettingProvider.GetValue(MWSettingEntryString.VarContact_Email));

        }

        /// <summary>
        /// Marks the install type, assigns the OMGuid and saves the ComponentMBSA path when that
        /// check passes, then saves the SC URL. An exception in the first part returns false with
        /// strOutError still empty; only SaveSCUrl fills strOutError.
        /// </summary>
        private bool SaveSettings(out string strOutError)
        {
            bool bIsOK = true;
            strOutError = "";

            try
            {
                strOutError = "";
                
                ConfigurationHelper.SetInstallType(true);
                
                _configOML.SetOMGuid();

                if (ComponentMBSA.IsMBSAOK())
                {
                    ComponentMBSA.SaveMBSAInstallationPath();
                }
            }
            catch (Exception ex)
            {
                SetupLog.Fatal("Failed to save OML settings to database." + ex);
                bIsOK = false;
            }

            if (bIsOK)
            {
               bIsOK = _configOML.SaveSCUrl(out strOutError);
            }

            return bIsOK;
        }

        /// <summary>
        /// Always writes the run key. The process starts only for an interactive new install, never
        /// on upgrade or a silent install.
        /// </summary>
        private void LaunchOMDesktop()
        {
            string strOMDesktopExe;
            string strArg;
            SetRunKeyForOMDesktop(out strOMDesktopExe, out strArg);

            if (!IsUpgrade && !IsSilentNewInstall)
            {
                LaunchOMDesktop(strOMDesktopExe, strArg);
            }
        }        
        #endregion

        #region Private static functions

        /// <summary>
        /// Builds the command as the quoted exe path followed by /l and stores it as the value
        /// OMDesktop under the machine Run key, through the 64-bit redirection helper. Example:
        /// install path C:\OM gives "C:\OM\bin\OMDesktop.exe" /l. Failures are only logged, and the
        /// out values are filled even when the key could not be written.
        /// </summary>
        static void SetRunKeyForOMDesktop(out string strOMDesktopExe, out string strArg)
        {
            string strRegistryPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
            strOMDesktopExe = "";
            strArg = "/l";

            strOMDesktopExe = Utils.GetOMInstallPath();
            strOMDesktopExe = Path.Combine(strOMDesktopExe, @"bin\OMDesktop.exe");

            string strValue = "\"" + strOMDesktopExe + "\" " + strArg + "";

            RegistryKey Key = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode(strRegistryPath), true);

            if (Key != null)
            {
                try
                {
                    Key.SetValue("OMDesktop", strValue);
                    SetupLog.Info("Created a run key OMDesktop.");
                }
                catch
                {
                    SetupLog.Fatal("Failed to create a run key - OMDesktop.");
                }
                Key.Close();
            }
            else
            {
                SetupLog.Fatal("SetRunKeyForOMDesktop() - Could not find key " + strRegistryPath);
            }
        }

        /// <summary>
        /// Starts OMDesktop.exe and returns without waiting for it or checking how it exits.
        /// </summary>
        public static void LaunchOMDesktop(string strOMDesktopExe, string strArg)
        {
            SetupLog.Info("Starting OMDesktop.exe");

            ProcessStartInfo Info = new ProcessStartInfo();
            Info.FileName = strOMDesktopExe;
            Info.Arguments = strArg;
            Process omlDeviceManager = new Process();
            omlDeviceManager.StartInfo = Info;
            omlDeviceManager.Start();
        }

       
        #endregion

        #region send all to SC


        /// <summary>
        /// Sends a one-row progress status to SC when OMGuid is set; otherwise it sends nothing and
        /// returns true. The row carries the current InstallStatus and ErrorCode as integers,
        /// LastInstallationError and VarDomainName, a fresh random TemplateGuid and blank version
        /// and OS fields. Both callers ignore the result.
        /// </summary>
        private bool ReportDMSilentNewInstallProgressToSC()
        { 
            bool bIsOK = true;

            if (OMGuid != Guid.Empty)
            {
                string strError;
                DataSet dsInstallStatus = new DataSet();

                DataTable tblInstallStatus = new DataTable();
                // Thirteen columns, all string-typed because Columns.Add with a name alone creates
                // string columns; IsSqlLocal is sent as DBNull.
                tblInstallStatus.Columns.Add("OMGuid");
                tblInstallStatus.Columns.Add("TemplateGuid");
                tblInstallStatus.Columns.Add("Version");
                tblInstallStatus.Columns.Add("InstallStatusID");
                tblInstallStatus.Columns.Add("LastError");
                tblInstallStatus.Columns.Add("OSName");
                tblInstallStatus.Columns.Add("OSVersion");
                tblInstallStatus.Columns.Add("SQLServerVersion");
                tblInstallStatus.Columns.Add("IsSqlLocal");
                tblInstallStatus.Columns.Add("PackageDescription");
                tblInstallStatus.Columns.Add("InstallTitle");
                tblInstallStatus.Columns.Add("ErrorCode");
                tblInstallStatus.Columns.Add("VarDomainName");

                DataRow rowInstallStatus = tblInstallStatus.NewRow();
                rowInstallStatus["OMGuid"] = OMGuid;
                rowInstallStatus["TemplateGuid"] = Guid.NewGuid();
                rowInstallStatus["Version"] = "";
                rowInstallStatus["InstallStatusID"] = (int)InstallStatus;
                rowInstallStatus["LastError"] = LastInstallationError;
                rowInstallStatus["OSName"] = "";
                rowInstallStatus["OSVersion"] = "";

                rowInstallStatus["SQLServerVersion"] = "";
                rowInstallStatus["IsSqlLocal"] = DBNull.Value;
                rowInstallStatus["PackageDescription"] = "";
                rowInstallStatus["InstallTitle"] = "Managed Workplace Device Manager";
                rowInstallStatus["ErrorCode"] = (int)ErrorCode;
                rowInstallStatus["VarDomainName"] = VarDomainName;

                tblInstallStatus.Rows.Add(rowInstallStatus);

                dsInstallStatus.Tables.Add(tblInstallStatus);

                SetupLog.Info(
                    string.Format(
                        "Sending installation Status: {0}, Code: {1} Info: \"{2}\" to Service Center.",
                        InstallStatus.ToString(), ErrorCode.ToString(),
                        LastInstallationError));

                bIsOK = SCMessaging.SendInstallInfoToSC(SCMessagingURL, dsInstallStatus, out strError);
            }

            return bIsOK;
        }

        /// <summary>
        /// Reports the final result to SC and, when a hotfix was launched, sends a second report
        /// for it. Because &amp;&amp; binds tighter than ||, the gate sends when the status is
        /// Success, on any upgrade, or whenever OMGuid is set; any other new install that failed is
        /// only logged. Failing to build or send sets status Fail, and the return value comes from
        /// the last step attempted.
        /// </summary>
        private bool SendInstallInfoToSC()
        {
            bool bIsOK = true;

            string strError = "";

            try
            {
                #region Send install status to Service Center

                if ((InstallStatus == OMInstallStatus.Success) ||
                    ((InstallStatus != OMInstallStatus.Success) && (IsUpgrade) || (OMGuid != Guid.Empty)))
                {
                    // Success becomes Succeeded for the report, or reboot-needed when an OM
                    // upgrade installed GPMC and set RequireRebootByGpmc.
                    if (InstallStatus == OMInstallStatus.Success)
                    {
                        if (IsUpgrade && RequireRebootByGpmc)
                        {
                            InstallStatus = OMInstallStatus.UpgradeSucceededWithRebootNeeded;
                            ErrorCode = InstallPackageErrorCode.NeedToReboot;
                        }
                        else
                        {
                            ErrorCode = InstallPackageErrorCode.Succeeded;
                        }
                    }

                    if (!IsSilentNewInstall)
                    {
                        _strCurrentInstallStatus = _resourceManager.GetString("IDS_SendingInstallationInfoToSC");
                    }

                    SetupLog.Info("Sending installation information to Service Center.");
                    Guid omGuid;

                    string sqlVersion = "";
                    string productVersion = "";
                    Guid templateGuid = Guid.NewGuid();
                    // With OMGuid, DM's GUID is sent as is. Versions are read only if
                    // prerequisites passed and an OML is installed, and the template GUID stays
                    // random. Otherwise the site GUID, versions and template GUID come from the
                    // installed product and its database.
                    if (OMGuid != Guid.Empty)
                    {
                        omGuid = OMGuid;
                        if (InstallStatus != OMInstallStatus.FailPrerequisite && SetupHelper.IsOMLInstalled())
                        {
                            sqlVersion = DataBaseUtil.GetSQLServerVersion();
                            productVersion = GetOMProductVersionWithoutHotfixVersion();
                        }
                    }
                    else
                    {
                        omGuid = DataBaseUtil.GetSiteGUID();

                        productVersion = GetOMProductVersionWithoutHotfixVersion();
                        sqlVersion = DataBaseUtil.GetSQLServerVersion();
                        templateGuid = GetOMTemplateGUID();
                    }

                    DataSet dsInstallStatus = ConfigurationHelper.GetInstallStatusDataSet(omGuid, templateGuid,
                        productVersion, InstallStatus, LastInstallationError, sqlVersion,
                        true, MsiPackageDescription, MWProductName, out strError, ErrorCode, VarDomainName);

                    if (dsInstallStatus != null)
                    {
                        if (InstallStatus == OMInstallStatus.Success)
                            {
                                SetupLog.Info(
                                    string.Format(
                                        "Sending installation Status: {0}",
                                        InstallStatus.ToString()));
                            }
                            else
                            {
                                SetupLog.Info(
                                    string.Format(
                                        "Sending installation Status: {0}, Code: {1} Info: \"{2}\" to Service Center.",
                                        InstallStatus.ToString(), ErrorCode.ToString(),
                                        LastInstallationError));
                            }
                    
                            bIsOK = SCMessaging.SendInstallInfoToSC(SCMessagingURL, dsInstallStatus, out strError);

                            if (!bIsOK)
                            {
                                InstallStatus = OMInstallStatus.Fail;
                                SetupLog.Fatal(" SCMessaging.SendInstallInfoToSC out error: " + strError);
                            }
                    }
                    else
                    {
                        SetupLog.Fatal("Could not get the install status dataset to send error " + strError + " to Service Center.");
                        InstallStatus = OMInstallStatus.Fail;
                        bIsOK = false;
                    }

                    #region IsHotfix

                    // Uses the same status, error and code as the main report, but with
                    // TemplateGuid_Hotfix and the installed product version. new Guid throws on an
                    // empty TemplateGuid_Hotfix, and the outer catch turns that into Fail.
                    if (HotfixInstallLaunched)
                    {
                        SetupLog.Info("Sending hotfix installation information to Service Center.");

                        if (File.Exists(GetSecondaryMWTemplateInfoXmlPath()))
                        {
                            string strTemplateGuidHotfix =
                                GetMWTemplateInfoFromSecondaryPackage(MWSettingEntryString.TemplateGuid_Hotfix);
                            
                            templateGuid = new Guid(strTemplateGuidHotfix);
                            SetupLog.Info("TemplateGuid_Hotfix = " + strTemplateGuidHotfix);

                            string strHotfixVersion = Utils.GetInstalledOMProductVersion().ToString();

                            dsInstallStatus = ConfigurationHelper.GetInstallStatusDataSet(omGuid, templateGuid,
                                strHotfixVersion, InstallStatus, LastInstallationError, sqlVersion,
                                true, "", HotfixTitle, out strError, ErrorCode, VarDomainName);

                            if (dsInstallStatus != null)
                            {
                                SetupLog.Info("HotfixInstallLaunched - sending info to SC. Hotfix version: " + strHotfixVersion);

                                if (LastInstallationError.Length > 0)
                                {
                                    SetupLog.Info("Sending hotfix installation error - " + LastInstallationError +
                                                  " to Service Center");
                                }

                                bIsOK = SCMessaging.SendInstallInfoToSC(SCMessagingURL, dsInstallStatus, out strError);
                                if (!bIsOK)
                                {
                                    SetupLog.Fatal("SCMessaging.SendInstallInfoToSC for hotfix install - error: " + strError);
                                    InstallStatus = OMInstallStatus.Fail;
                                }
                            }
                            else
                            {
                                SetupLog.Fatal("Failed to get InstallStatusDataSet.");
                                bIsOK = false;
                                InstallStatus = OMInstallStatus.Fail;
                            }
                        }
                        else // download secondary package failure
                        {
                            // A missing template XML, for example after a failed download, is only
                            // logged and leaves the result of the first send.
                            SetupLog.Fatal("Hotfix package does not exist - " + GetSecondaryMWTemplateInfoXmlPath());
                        }
                    }
                    else
                    {
                        SetupLog.Info("Hotfix install flag (HotfixInstallLaunched) is false.");
                    }
                    #endregion
                }
                else
                {
                    SetupLog.Info(string.Format("Installation info is not send with InstallStatus: {0}, IsUpgrade: {1}",
                        InstallStatus.ToString(), IsUpgrade.ToString()));
                }
                #endregion
            }
            catch (Exception ex)
            {
                InstallStatus = OMInstallStatus.Fail;
                bIsOK = false;
                SetupLog.Fatal("SendInstallInfoToSC() Exception: " + ex);
            }

            return bIsOK;
        }
        #endregion


        /// <summary>
        /// Reads the file version of the setup DLL in the OM installation's bin folder. A missing
        /// DLL makes FileVersionInfo.GetVersionInfo throw FileNotFoundException.
        /// </summary>
        private string GetOMProductVersionWithoutHotfixVersion()
        {
            string strSetupDllPath = Utils.GetOMInstallPath();
            strSetupDllPath = Path.Combine(strSetupDllPath, "bin");
            strSetupDllPath = Path.Combine(strSetupDllPath, "LANRITOR.Setup.dll");

            return System.Diagnostics.FileVersionInfo.GetVersionInfo(strSetupDllPath).FileVersion;
        }

        /// <summary>
        /// Returns TemplateGuid_Setup from the secondary package when the MSI was installed or this
        /// is an upgrade. Otherwise, on an empty value, or on any exception, it returns a new
        /// random GUID. If the template XML is gone and no reboot status is set, it downloads and
        /// unzips the package again first. Failures there are only logged, and the unzip also
        /// updates the MSI and hotfix fields.
        /// </summary>
        private Guid GetOMTemplateGUID()
        {
            Guid templateGuid = Guid.NewGuid();

            try
            {
                if (MsiInstalled || IsUpgrade)
                {
                    // Download the secondary package when MWInstallManager is launched by one-click installer
                    // and the SC messaging has not been synced to the registry yet.
                    if ((!File.Exists(GetSecondaryMWTemplateInfoXmlPath())) && (InstallStatus != OMInstallStatus.UpgradeSucceededWithRebootNeeded))
                    {                        
                        SetupLog.Info("The secondary installation package is not downloaded yet.");

                        string strFullPathOfSecondaryPackageFileName;
                        string strError;
                        
                        bool bIsOK = SCMessaging.DownloadSecondaryPackage(SCMessagingURL, VarDomainName, CustomerGuid, _bIsUpgrade, out strFullPathOfSecondaryPackageFileName, out strError);
                        
                        if (!bIsOK)
                        {
                            SetupLog.Fatal("SendInstallInfoToSC() - Failed to download the secondary installation package from Service Center.");
                        }

                        _strCurrentInstallStatus = _resourceManager.GetString("IDS_Unzipping") + " " + _strMWProductName + " " + _resourceManager.GetString("IDS_Package");
                        SetupLog.Info(_strCurrentInstallStatus);

                        bIsOK = UnZipPackage(strFullPathOfSecondaryPackageFileName, out strError);
                        if (!bIsOK)
                        {
                            SetupLog.Fatal(strError);
                        }
                    }

                    if (File.Exists(GetSecondaryMWTemplateInfoXmlPath()))
                    {
                        string strTemplateGuidSetup =
                            GetMWTemplateInfoFromSecondaryPackage(MWSettingEntryString.TemplateGuid_Setup);
                        
                        if (string.IsNullOrEmpty(strTemplateGuidSetup))
                        {
                            SetupLog.Info("TemplateGuid_Setup does not exist - generate a new GUID.");
                            strTemplateGuidSetup = Guid.NewGuid().ToString();
                        }

                        templateGuid = new Guid(strTemplateGuidSetup);
                    }
                }
            }
            catch (Exception ex)
            {
                SetupLog.Info("Generate a new TemplateGuid." + ex);
            }

            return templateGuid;
        }

        #region Msi installation
        /// <summary>
        /// Empties the unzip folder, extracts the 7z into it and sorts out what it holds. With the
        /// MSI present, a nested hotfix 7z is extracted into a Hotfix subfolder and its exe
        /// recorded. Without the MSI, a hotfix exe at the top level makes a hotfix-only package,
        /// and finding neither returns false. This method only ever sets MsiSetupExist and
        /// HotfixExist to true.
        /// </summary>
        private bool UnZipPackage(string str7zFileName, out string strOutError)
        {
            bool bIsOK = true;
            strOutError = "";

            FileInfo fileInfo = new FileInfo(str7zFileName);
            if (!fileInfo.Exists)
            {
                bIsOK = false;
                strOutError = "Package does not exist." + str7zFileName;
                return bIsOK;
            }

            string strUnzipFolder = Unzip.GetUnzipFolder();

            // Cleaning first keeps files from an earlier package out of the existence checks
            // below.
            SetupHelper.CleanFolder(strUnzipFolder);

            Unzip.Unzip_7z(str7zFileName, strUnzipFolder);

            string omMsiFullPath = Path.Combine(strUnzipFolder, MsiFileName);
            if (File.Exists(omMsiFullPath))
            {
                MsiSetupExist = true;
                MsiFullPath = omMsiFullPath;
                MsiPackageDescription = GetMsiPackageDescriptionFromTxtFile(strUnzipFolder);

                string str7zHotfixFileName = Path.Combine(strUnzipFolder, Hotfix7zFileName);
                if (File.Exists(str7zHotfixFileName))
                {
                    string strHotfixUnzipFolder = Path.Combine(strUnzipFolder, "Hotfix");

                    Unzip.Unzip_7z(str7zHotfixFileName, strHotfixUnzipFolder);

                    string strHotfixExeFullPath = Path.Combine(strHotfixUnzipFolder, _strHotfixExeFileName);
                    if (File.Exists(strHotfixExeFullPath))
                    {
                        HotfixExist = true;
                        HotfixExeFullPath = strHotfixExeFullPath;
                        // GetHotfixTitle throws if the exe's .config file or its Title entry is
                        // missing, and nothing in this method catches it.
                        HotfixTitle = GetHotfixTitle(strHotfixExeFullPath);
                    }
                }
            } else
            {
                // LPIOM_Hotfix_*.exe
                string strHotfixExeFullPath = Path.Combine(strUnzipFolder, _strHotfixExeFileName);
                
                if (File.Exists(strHotfixExeFullPath))
                {
                    HotfixExist = true;
                    HotfixExeFullPath = strHotfixExeFullPath;
                    HotfixTitle = GetHotfixTitle(strHotfixExeFullPath);
                } else
                {
                    bIsOK = false;
                    strOutError = "Could not find any expected packages.";
                }
            }

            return bIsOK;
        }

        /// <summary>
        /// Runs msiexec quietly with a verbose log; StartHiddenProcess's return value is not used.
        /// Success is decided afterwards by IsOMLInstalled or IsOMInstalled. Example: MsiFullPath
        /// C:\P\om.msi and log L give the arguments /i "C:\P\om.msi" /qn /l* "L", and an OM upgrade
        /// appends UPGRADEFROM62=true. Any error text is logged once in the finally block.
        /// </summary>
        private bool InstallMsi()
        {
            bool bIsOK = true;

            string strErrMsg = "";

            try
            {
                if (File.Exists(MsiFullPath))
                {
                    string strWorkingDir = Path.GetDirectoryName(MsiFullPath);
                    string strArgument = string.Format(" /i \"{0}\" /qn /l* \"{1}\" ", MsiFullPath, MsiLogFileName);
                    if (!IsOML && IsUpgrade)
                    {
                        strArgument = string.Format(" /i \"{0}\" /qn /l* \"{1}\" UPGRADEFROM62=true ", MsiFullPath, MsiLogFileName);
                    }

                    SetupHelper.StartHiddenProcess("msiexec.exe", strArgument, strWorkingDir);

                    if (IsOML)
                    {
                        bIsOK = SetupHelper.IsOMLInstalled();
                    }
                    else
                    {
                        bIsOK = SetupHelper.IsOMInstalled();
                        if (IsUpgrade)
                        {
                            // For an OM upgrade the silent-upgrade key is written after msiexec,
                            // whether or not the product check passed.
                            PreInstall.WriteSilentUpgradeOMKey();
                        }
                    }

                    if (!bIsOK)
                    {
                        strErrMsg = "Failed to install " + MsiFullPath;
                    }
                    else
                    {
                        MsiInstalled = true;
                    }
                }
                else
                {
                    bIsOK = false;
                    strErrMsg = "Could not find MSI package " + MsiFullPath;
                }
            }
            catch (Exception ex)
            {
                bIsOK = false;
                strErrMsg = "MSI installation error: " + ex.Message;
            }
            finally
            {
                if (!string.IsNullOrEmpty(strErrMsg))
                {
                    SetupLog.Fatal(strErrMsg);
                }
            }

            return bIsOK;
        }

        #endregion

        #region Hotfix

        /// <summary>
        /// Sets HotfixInstallLaunched first, so SC gets a hotfix report even when the exe is
        /// missing. It writes SilentHotfix=true to the Install registry key, runs the exe hidden
        /// and waits for it to exit. Any non-zero exit code is a failure mapped by
        /// SetHotfixErrorCode. A launch exception sets the UnexpectedError exit code, which goes
        /// through the same check.
        /// </summary>
        private bool InstallHotfix(out int nExitCode)
        {
            bool bIsOK = true;

            HotfixInstallLaunched = true;

            nExitCode = 0;

            if (File.Exists(HotfixExeFullPath))
            {
                try
                {
                    string strWorkingDir = Path.GetDirectoryName(HotfixExeFullPath);

                    SetupHelper.WriteRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install",
                        "SilentHotfix", "true");

                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = HotfixExeFullPath;
                    startInfo.WorkingDirectory = strWorkingDir;
                    startInfo.CreateNoWindow = true;
                    startInfo.Arguments = "";
                    startInfo.UseShellExecute = false;
                    startInfo.RedirectStandardOutput = true;
                    startInfo.RedirectStandardError = true;
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    Process process = new Process();
                    process.StartInfo = startInfo;
                    process.Start();
                    // Both redirected streams are read asynchronously with no handlers attached,
                    // so output is discarded. The child still cannot stall on a full pipe while
                    // WaitForExit blocks.
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    process.WaitForExit();

                    nExitCode = process.ExitCode;

                    SetupLog.Info("Hotfix exit code: " + nExitCode);
                }
                catch (Exception ex)
                {
                    bIsOK = false;
                    SetupLog.Fatal("Failed to apply hotfix " + HotfixExeFullPath + Environment.NewLine + ex);
                    nExitCode = (int)EOMHotfixExitCode.OMHotfixExitCode_UnexpectedError;
                }

                if (nExitCode != 0)
                {
                    bIsOK = false;
                    SetHotfixErrorCode(nExitCode);
                }
            }
            else
            {
                bIsOK = false;
                FriendlyError = _resourceManager.GetString("HotfixFailedToFindPackage") + HotfixExeFullPath;
                LastInstallationError = "Could not find hotfix package.";
                ErrorCode = InstallPackageErrorCode.HotfixFailedToFindPackage;
            }

            return bIsOK;
        }

        /// <summary>
        /// Reads &lt;exe&gt;.config and returns the value attribute of the appSettings entry whose
        /// key is Title. XmlResolver is null so loading does not resolve external resources. A
        /// missing file, entry or attribute throws to the caller.
        /// </summary>
        private string GetHotfixTitle(string strHotfixExeFileName)
        {
            string strTitle = "";
            string strConfigFile = strHotfixExeFileName + ".config";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(strConfigFile);
            // Example: <add key="Title" value="Hotfix : MWE-72122 MWE-70649 MWE-74394" />
            string strXpath = "//configuration/appSettings/add[@key='Title']";
            XmlNode titleAttribute = xmlDoc.SelectSingleNode(strXpath);
            strTitle = titleAttribute.Attributes["value"].Value;

            return strTitle;
        }

        /// <summary>
        /// Returns the trimmed text of MWPackage.txt in the package folder. A missing file gives a
        /// fixed default description with a warning, and a read error gives an empty string.
        /// </summary>
        private string GetMsiPackageDescriptionFromTxtFile(string strMsiPackageDir)
        {
            string strPackageDesc = "";

            Stream fileStream = null;
            try
            {
                string strMsiTextFileFullPath = Path.Combine(strMsiPackageDir, "MWPackage.txt");
                if (File.Exists(strMsiTextFileFullPath))
                {
                    fileStream = new FileStream(strMsiTextFileFullPath, FileMode.Open, FileAccess.Read);
                    using (StreamReader MyReader = new StreamReader(fileStream))
                    {
                        strPackageDesc = MyReader.ReadToEnd().Trim();
                    }
                }
                else
                {
                    SetupLog.Warn("Package info file does not exist - " + strMsiTextFileFullPath);
                    strPackageDesc = "MW2011 Package 1";
                }

            }
            catch (Exception ex)
            {
                SetupLog.Warn("Failed to get package description. " + Environment.NewLine + ex.ToString());
                strPackageDesc = "";
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return strPackageDesc;
        }

        /// <summary>
        /// Maps a hotfix exit code to FriendlyError, LastInstallationError and ErrorCode for the
        /// nine codes handled. Any other code leaves all three unchanged. After InstallNow's reset
        /// ErrorCode then stays Success, and if FriendlyError is also empty OnFinally substitutes a
        /// generic text and FailedWithUnknownError.
        /// </summary>
        private void SetHotfixErrorCode(int nExitCode)
        {
            switch (nExitCode)
            {
                case (int)EOMHotfixExitCode.OMHotfixExitCode_TargetVersionIsNotCorrect:
                    FriendlyError = _resourceManager.GetString("HotfixVersionNotSupported");
                    LastInstallationError = "The target OM version is not a supported hotfix version.";
                    ErrorCode = InstallPackageErrorCode.HotfixTargetOmVersionNotCorrect;
                    break;

                case (int)EOMHotfixExitCode.OMHotfixExitCode_FailedToStopExpert:
                    FriendlyError = _resourceManager.GetString("HotfixFailedToStopExpert");
                    LastInstallationError = "Hotfix failed to stop MWExpertSystem Windows Service.";
                    ErrorCode = InstallPackageErrorCode.HotfixFailedToStopMWExpertSystem;
                    break;

                case (int)EOMHotfixExitCode.OMHotfixExitCode_FailedToStartExpert:
                    FriendlyError = _resourceManager.GetString("HotfixFailedToStartExpert");
                    LastInstallationError = "Hotfix failed to start MWExpertSystem Windows Service.";
                    ErrorCode = InstallPackageErrorCode.HotfixFailedToStartMWExpertSystem;
                    break;

                case (int)EOMHotfixExitCode.OMHotfixExitCode_FailedToStopOMNetwork:
                    FriendlyError = _resourceManager.GetString("HotfixFailedToStopOMNetwork");
                    LastInstallationError = "Hotfix failed to stop OMNetworkService Windows Service.";
                    ErrorCode = InstallPackageErrorCode.HotfixFailedToStopOMNetworkService;
                    break;

                case (int)EOMHotfixExitCode.OMHotfixExitCode_FailedToStartOMNetwork:
                    FriendlyError = _resourceManager.GetString("HotfixFailedToStartOMNetwork");
                    LastInstallationError = "Hotfix failed to start OMNetworkService Windows Service.";
                    ErrorCode = InstallPackageErrorCode.HotfixFailedToStartOMNetworkService;
                    break;

                case (int)EOMHotfixExitCode.OMHotfixExitCode_FailedToCopyDll:
                    FriendlyError = _resourceManager.GetString("HotfixFailedToCopyDll");
                    LastInstallationError = "Hotfix failed to copy dll.";
                    ErrorCode = InstallPackageErrorCode.FailedToCopyHotfixDll;
                    break;

                case (int)EOMHotfixExitCode.OMHotfixExitCode_FailedToUpdatedDatabase:
                    FriendlyError = _resourceManager.GetString("HotfixFailedToUpdateDatabase");
                    LastInstallationError = "Hotfix failed to update MWData database.";
                    ErrorCode = InstallPackageErrorCode.HotfixFailedToUpdateMwDataDatabaseSchema;
                    break;

                case (int)EOMHotfixExitCode.OMHotfixExitCode_FailedToUpdatedConfigFile:
                    FriendlyError = _resourceManager.GetString("HotfixFailedToUpdateConfigFile");
                    LastInstallationError = "Hotfix failed to update MWExpertSystem.exe.config file.";
                    ErrorCode = InstallPackageErrorCode.FailedToUpdateHotfixConfigFile;
                    break;

                case (int)EOMHotfixExitCode.OMHotfixExitCode_UnexpectedError:
                    FriendlyError = _resourceManager.GetString("HotfixUnexpectedError");
                    LastInstallationError = "Unexpected error occurred in hotfix installation.";
                    ErrorCode = InstallPackageErrorCode.HotfixFailedByUnexpectedException;
                    break;
            }
        }


        #endregion  hotfix

        #region Private helper functions

        private string Get_OML_LogFileName()
        {
            string strLogFileName = SetupLog.GetLanritorSetupLogFileDir();
            strLogFileName = Path.Combine(strLogFileName, "LANRITOR_OML_MSI" + VersioningControl.GetCurrentRunningAssemblyFileVersion() + ".log");

            return strLogFileName;
        }

        /// <summary>
        /// Same layout as the OML name, with _OM_MSI before the version.
        /// </summary>
        private string Get_OM_LogFileName()
        {
            string strLogFileName = SetupLog.GetLanritorSetupLogFileDir();
            strLogFileName = Path.Combine(strLogFileName, "LANRITOR_OM_MSI" + VersioningControl.GetCurrentRunningAssemblyFileVersion() + ".log");

            return strLogFileName;
        }

        /// <summary>
        /// Compares the new install's CustomerGuid with the one stored in the installed product's
        /// MWConfig. It returns true on a match and also when nothing is stored. It returns false
        /// for a different GUID or any exception, such as a malformed GUID. Example: nothing stored
        /// gives true, so the caller reports the same-site error.
        /// </summary>
        private bool IsTheSameCustomerGuid()
        {
            bool bSameCust = true;
            try
            {
                string customerGuid = _MWSettingProvider.GetValue(MWSettingEntryString.CustomerGuid);

                SetupLog.Info("Current CustomerGuid " + customerGuid);

                InitOMSQLConnection();

                string strExistingCustGuid = OMCommonDataProvider.GetValueFromMWConfig(MWSettingEntryString.CustomerGuid);
                if (strExistingCustGuid != null)
                {
                    if (new Guid(customerGuid).Equals(new Guid(strExistingCustGuid)))
                    {
                        SetupLog.Info("Existing CustomerGuid " + strExistingCustGuid);
                        return true;
                    }
                }

                if (strExistingCustGuid == null)
                {
                    SetupLog.Info("Could not find existing CustomerGuid.");
                    bSameCust = true;
                }
                else
                {
                    SetupLog.Info("Existing CustomerGuid " + strExistingCustGuid);
                    bSameCust = false;
                }

            }
            catch (Exception ex)
            {
                SetupLog.Warn("IsTheSameCustomerGuid() exception: " + ex);
                bSameCust = false;
            }

            return bSameCust;
        }

        /// <summary>
        /// Starts shutdown.exe /r /f /t 0, an immediate restart that forces running applications to
        /// close. It returns as soon as the process has started, and errors are only logged.
        /// </summary>
        public static void RebootMachine()
        {
            try
            {
                SetupLog.Info("Rebooting machine...");

                ProcessStartInfo Info = new ProcessStartInfo();
                Info.FileName = "shutdown.exe";
                Info.CreateNoWindow = true;
                Info.Arguments = "/r /f /t 0";
                Info.UseShellExecute = true;
                Info.WindowStyle = ProcessWindowStyle.Hidden;

                Process process = new Process();
                process.StartInfo = Info;
                process.Start();
            }
            catch (Exception ex)
            {
                SetupLog.Info("RebootMachine() Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// Resolves the connection string once, choosing OML or OM by OMHelpers.IsOML(), and caches
        /// it. It then points the shared SqlHelperGeneric instance at it on every call. For OM it
        /// also waits for the MSSQL$LPIMWOMEXPRESS service, and carries on even if the service
        /// never starts.
        /// </summary>
        public void InitOMSQLConnection()
        {
            if (OMHelpers.IsOML())
            {
                if (string.IsNullOrEmpty(_strConnectionString))
                {
                    _strConnectionString = ConfigurationHelper.GetOMConnectionString(true);
                }
                
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(_strConnectionString, DatabaseType.OML);
            }
            else
            { 
                if (string.IsNullOrEmpty(_strConnectionString))
                {
                    _strConnectionString = ConfigurationHelper.GetOMConnectionString(false);
                }
                
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(_strConnectionString, DatabaseType.OM);

                int nLoopCount = 0;
                bool bIsExpressRunning = SetupHelper.IsWindowServiceRunning("MSSQL$LPIMWOMEXPRESS");
                // nLoopCount++ < 15 passes for 0 through 14, so there are at most 15 sleeps of
                // 8000 ms, about 120 seconds. The log shows loop numbers 1 to 15.
                while (!bIsExpressRunning && (nLoopCount++ < 15))
                {
                    SetupLog.Info("InitOMSQLConnection() info: waiting for LPIMWOMEXPRESS service started. Loop number = " + nLoopCount);
                    Thread.Sleep(8000);
                    bIsExpressRunning = SetupHelper.IsWindowServiceRunning("MSSQL$LPIMWOMEXPRESS");
                }
            }
        }

        /// <summary>
        /// Reads the template XML named by a bare file name, not one inside the unzip folder;
        /// upgrades use it to learn the package type.
        /// </summary>
        private string GetMWTemplateInfoFromPrimaryPackage(string strKey)
        {
            MWTemplateInfoProvider mwTemplate = new MWTemplateInfoProvider(CommonConst.XmlFileNameMWTempalteInfo);
            return mwTemplate.GetValue(strKey);
        }

        /// <summary>
        /// Reads the template XML inside the unzip folder, so it needs UnZipPackage to have
        /// extracted the secondary package first.
        /// </summary>
        private string GetMWTemplateInfoFromSecondaryPackage(string strKey)
        {
            string secondaryTemplateXmlPath = GetSecondaryMWTemplateInfoXmlPath();

            MWTemplateInfoProvider mwTemplate = new MWTemplateInfoProvider(secondaryTemplateXmlPath);
            return mwTemplate.GetValue(strKey);
        }

        private string GetSecondaryMWTemplateInfoXmlPath()
        {
            string strSecondaryTemplateXmlPath = Unzip.GetUnzipFolder();
            strSecondaryTemplateXmlPath = Path.Combine(strSecondaryTemplateXmlPath, CommonConst.XmlFileNameMWTempalteInfo);
            return strSecondaryTemplateXmlPath;
        }

        /// <summary>
        /// Takes the package version from Properties\AssemblyInfoShared.cs under the current
        /// directory when that file exists, otherwise from the running assembly's file version. Any
        /// exception gives an empty string, which makes both upgrade paths skip their version
        /// check.
        /// </summary>
        private string GetPackageVersionFromMWVersionFile()
        {
            string packageVersion = "";
            try
            {
                string currentDir = Utils.GetCurrentDir();
                string assemblyInfoFilePath = Path.Combine(currentDir, "Properties");
                assemblyInfoFilePath = Path.Combine(assemblyInfoFilePath, "AssemblyInfoShared.cs");

                if (File.Exists(assemblyInfoFilePath))
                {
                    packageVersion = GetFileVersionFromAssemblyInfoFile(assemblyInfoFilePath);
                }
                else
                {
                    packageVersion = VersioningControl.GetCurrentRunningAssemblyFileVersion().ToString();
                    SetupLog.Warn("File does not exist " + assemblyInfoFilePath);
                }
            }
            catch (Exception ex)
            {
                SetupLog.Warn("Failed to get file version. " + Environment.NewLine + ex.ToString());
                packageVersion = "";
            }
            
            return packageVersion;
        }

        private string GetFileVersionFromAssemblyInfoFile(string strAssemblyFilePath)
        {
            // Example string format: [assembly: AssemblyFileVersion("1.0.0.0")]
            File.SetAttributes(strAssemblyFilePath, FileAttributes.Normal);
            System.IO.StreamReader sr = new System.IO.StreamReader(strAssemblyFilePath);
            string fileContent = sr.ReadToEnd();
            sr.Close();

            string strPattern = "\\[assembly:\\sAssemblyFileVersion\\(\"([0-9]+\\.[0-9]+\\.[0-9]+\\.[0-9]+)\"\\)\\]";
            Regex myRegEx = new Regex(strPattern, RegexOptions.None);
            Match m = myRegEx.Match(fileContent);
            string packageVersion = m.Value;
            packageVersion = packageVersion.Substring(packageVersion.LastIndexOf("(") + 1);
            packageVersion = packageVersion.Trim(new char[]{'"', ')', ']'});

            Version version = new Version(packageVersion);
            return version.ToString();
        }

        /// <summary>
        /// Removes the OMUpgradeIsLaunchedByMWInstallManager value from the Install key, through
        /// the 64-bit redirection helper, when present. A missing key or value is not an error, and
        /// exceptions are only logged.
        /// </summary>
        private void DeleteOMUpgradeIsLaunchedByMWInstallManagerKey()
        {
            try
            {
                string strRegistryPath = @"SOFTWARE\QuaveNo\Managed Workplace\Onsite Manager\Install";

                RegistryKey key = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode(strRegistryPath), true);

                if (key != null)
                {
                    object obj = key.GetValue("OMUpgradeIsLaunchedByMWInstallManager");
                    if (obj != null)
                    {
                        key.DeleteValue("OMUpgradeIsLaunchedByMWInstallManager");

                        SetupLog.Info("Deleted OMUpgradeIsLaunchedByMWInstallManager key");
                    }
                    key.Close();
                }
            }
            catch (Exception ex)
            {
                SetupLog.Warn("DeleteOMUpgradeIsLaunchedByMWInstallManagerKey() exception: " + ex.ToString());
            }
        }


        private void CleanUnzipFolder()
        {
            string unzipFolder = Unzip.GetUnzipFolder();
            SetupHelper.CleanFolder(unzipFolder);
        }

        #region Windows Services
        /// <summary>
        /// Starts MWExpertSystem for both flavours and OMNetworkService for OM only, skipping any
        /// service that does not exist. Outcomes are only logged. It returns nothing and catches
        /// its own exceptions, so OnFinally always carries on.
        /// </summary>
        public void StartWindowsServices()
        {
            bool bIsOK = true;

            try
            {
                #region start service MWExpertSystemService
                string strStartServiceError = "";

                if (SetupHelper.DoesWindowServiceExist(CommonConst.ServiceNameMWExpertSystem))
                {
                    bIsOK = SetupHelper.StartService(CommonConst.ServiceNameMWExpertSystem, out strStartServiceError);
                    if (!bIsOK && !string.IsNullOrEmpty(strStartServiceError))
                    {
                        SetupLog.Fatal(string.Format("One-click upgrade: Failed to start Windows Service {0}. Error: {1}", CommonConst.ServiceNameMWExpertSystem, strStartServiceError));
                    }
                }
                else
                {
                    SetupLog.Fatal(string.Format("One-click upgrade: Windows Service {0} does not exist.", CommonConst.ServiceNameMWExpertSystem));
                }
                #endregion

                #region start service OMNetworkService
                
                if (!IsOML)
                {
                    if (SetupHelper.DoesWindowServiceExist(CommonConst.ServiceNameOMNetworkService))
                    {
                        bIsOK = SetupHelper.StartService(CommonConst.ServiceNameOMNetworkService, out strStartServiceError);
                        if (!bIsOK && !string.IsNullOrEmpty(strStartServiceError))
                        {
                            SetupLog.Fatal(string.Format("One-click upgrade: Failed to start Windows Service {0}. Error: {1}", CommonConst.ServiceNameOMNetworkService, strStartServiceError));
                        }
                    }
                    else
                    {
                        SetupLog.Fatal(string.Format("One-click upgrade: Windows Service {0} does not exist.", CommonConst.ServiceNameOMNetworkService));
                        bIsOK = false;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                SetupLog.Warn("StartWindowsServices() exception: " + ex);
                bIsOK = false;
            }
        }
        #endregion

        #region BVT one-click upgrade OM register SC

        /// <summary>
        /// Re-registers the upgraded OM site using the SC messaging URL from the expert-system
        /// configuration and VarDomainName from MWConfig. Service credentials are empty, and the
        /// URL save, reboot and install-info report are all turned off; OnFinally sends its own
        /// report later.
        /// </summary>
        private bool OneclickUpgradeRegisterOM()
        {
            RegisterOM register = new RegisterOM();

            register.SCMessagingUrl = ConfigurationHelper.GetSCMessagingURLFromMWExpertSystemConfig();

            register.VarDomain = OMCommonDataProvider.GetValueFromMWConfig("VarDomainName");
            register.MWServiceUserName = "";
            register.MWServicePassword = "";
            register.NeedToSaveUrlToConfigFile = false;
            register.NeedToReboot = false;
            register.SendInstallationInfoToSC = false;

            SetupLog.Info(string.Format("OneclickUpgradeRegisterOM() - VarDomain = {0}", register.VarDomain));
            SetupLog.Info(string.Format("OneclickUpgradeRegisterOM() - SCMessagingUrl = {0}", register.SCMessagingUrl));
            return register.ReRegisterSite();
        }
        #endregion

        #endregion
    }
}
