/*
 * Installs the SQL Server Express database engine without user interaction by running a downloaded
 * setup package with a command line built at install time. Download fetches the package to
 * PackageFilePath, a location chosen for the platform, derived once from PackageRoot and then
 * cached. Install resolves the instance folder through GetDestinationFolder, runs setup and waits
 * for it to finish. It then maps the known exit codes either onto the reboot flag read by
 * RequireReboot or onto a localized message read by GetLastError. Install needs Download to have
 * placed the package first, and GetLastError returns null until one of the failure branches sets
 * it.
 */
using System;
using System.Text;

using Midalin.MW.Install.Business.Component;
using Midalin.MW.Install.Business;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;
using LANRITOR.Common;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;

namespace MWInstallManager.OMInstall
{
    public class ComponentSqlExpress : OMComponent
    {
        /// <summary>
        /// Overwritten on every GetDestinationFolder call, so it holds the most recently resolved
        /// folder rather than serving as a cache.
        /// </summary>
        string destinationFolder;
        /// <summary>
        /// Only the reboot-required exit code sets this. Nothing resets it, so after one such run
        /// RequireReboot stays true for the life of this instance.
        /// </summary>
        bool requireReboot = false;
        string downloadUrlKey;
        string _packagefilePath;

        string productName = "Microsoft SQL Server 2014 Express";

        public ComponentSqlExpress(InstallPreferenceXmlProvider preferenceProvider, InstallSupportXmlProvider installSupportProvider)
            : base(preferenceProvider, installSupportProvider)
        {
        }

        /// <summary>
        /// Used when no install path is configured. For example, with ProgramFiles set to
        /// C:\Program Files this yields C:\Program Files\Microsoft SQL Server.
        /// </summary>
        public static string DefaultDestinationFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("ProgramFiles");
                return Path.Combine(folder, "Microsoft SQL Server");
            }
        }

        public override void Install(Process installProcess)
        {
            string folder = GetDestinationFolder();

            // When the folder is invalid, setup is never started; the else branch logs a fatal
            // entry and sets LastError with the product name and the folder.
            if (MWComponent.IsDirectoryValid(folder))
            {
                string saPwd = "<sa-password>";

                //switch to delay reboot pending before installtion to avoid popup dialog at the end of installation
                OmInstallManager.DelayRebootPending();

                //Microsoft KB2008241
                string defaultSqlAcct = "NT AUTHORITY\\Network Service";

                // Strips trailing backslashes so the value placed inside the quoted /INSTANCEDIR
                // argument does not end with a backslash directly before the closing quote.
                folder = folder.TrimEnd('\\');
                // The Administrators group is looked up from its well-known SID rather than
                // written as a literal, so /SQLSYSADMINACCOUNTS gets the group name as localized
                // on this machine.
                SecurityIdentifier adminIdentifier = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null); //S-1-5-32-544
                NTAccount builtinAdminsAccount = (NTAccount)adminIdentifier.Translate(typeof(NTAccount));
                string builtInAdministratorsAccountName = builtinAdminsAccount.Value;

                // Short SDDL alias for the service account: Network Service normally, LocalSystem
                // on a domain controller. Translating the alias replaces the literal account name
                // above with the localized name.
                string sid = "NS"; //NetworkService
                if (SetupHelper.IsDomainController())
                {
                    sid = "SY";
                }
                SecurityIdentifier identifier = new SecurityIdentifier(sid);
                NTAccount account = (NTAccount)identifier.Translate(typeof(NTAccount));
                defaultSqlAcct = account.Value;

                // Placeholders: {0} instance name, {1} service account, {2} sa password, {3}
                // sysadmin group, {4} instance folder. Both account names and the folder are
                // quoted because they can contain spaces.
                string arguments = "/Q /ACTION=Install /FEATURES=SQLEngine /IAcceptSQLServerLicenseTerms=true /SECURITYMODE=SQL /SQLSVCSTARTUPTYPE=Automatic /HIDECONSOLE=true /ADDCURRENTUSERASSQLADMIN=true /TCPENABLED=1 /NPENABLED=1 /ENU /INSTANCENAME={0} /SQLSVCACCOUNT=\"{1}\" /SAPWD={2} /SQLSYSADMINACCOUNTS=\"{3}\" /INSTANCEDIR=\"{4}\"";
                arguments = string.Format(arguments, RequiredComponentsCommon.OMDefaultSQLInstanceName, defaultSqlAcct, saPwd, builtInAdministratorsAccountName, folder);
                // Every occurrence of the sa password is replaced with asterisks, so this log line
                // does not contain it; the unmasked string is handed only to the process below.
                SetupLog.Info(string.Format("SQL Express installation arguments= {0} ", arguments.Replace(saPwd, "********")));
                SetupLog.Info(string.Format("SQL Express installation PackageFilePath= {0} ", PackageFilePath));

                // Each access to PackageFilePath returns the cached path but also calls CreatePath
                // again.
                installProcess.StartInfo.FileName = PackageFilePath;
                installProcess.StartInfo.Arguments = arguments;

                installProcess.Start();

                // Wait for it to exit, and if it doesn't respond in 45 minutes, move on. 
                bool bExited = installProcess.WaitForExit(2700000);

                // ExitCode is read only inside this branch, because Process.ExitCode is
                // unavailable until the process has exited.
                if (bExited)
                {
                    // Exit codes other than the three handled below, including success and
                    // unlisted failures, are only logged and leave LastError unchanged.
                    SetupLog.Info(string.Format("{0} installation ExitCode = {1} ", productName, installProcess.ExitCode.ToString()));

                    //If a reboot is required to perform the installation, Setup fails with error code 0xC1110002
                    if (installProcess.ExitCode == -2067919934) //0xC1110002
                    {
                        SetupLog.Info(string.Format("Require a reboot for {0} installation.", productName));
                        requireReboot = true;
                    }
                    //-2147467259 = 0x80004005
                    else if (installProcess.ExitCode == -2147467259)
                    {
                        // Builds the text of a caspol reset command from SystemDrive; the resource
                        // string receives the exit code as {0} and this command text as {1}.
                        string caspol = Environment.GetEnvironmentVariable("SystemDrive") + @"\Windows\Microsoft.NET\Framework\v2.0.50727\caspol.exe -machine -reset";
                        LastError = string.Format(GetInstallResourceManager().GetString("IDS_FailedToInstallSQLExpress_2147467259"), installProcess.ExitCode.ToString(), caspol);
                        LastError = LastError + Environment.NewLine + GetInstallResourceManager().GetString("IDS_Find_MIDALIN_KB");

                        SetupLog.Info(LastError);
                    }
                    //-2053898239 = 0x84100001
                    else if (installProcess.ExitCode == -2053898239)
                    {
                        // The KB reference is passed as the second format argument of the
                        // localized message.
                        LastError = string.Format(GetInstallResourceManager().GetString("IDS_FailedToInstallSQLExpress_Microsoft_KB"), installProcess.ExitCode.ToString(), "2734782");
                        LastError = LastError + Environment.NewLine + GetInstallResourceManager().GetString("IDS_Find_MIDALIN_KB");

                        SetupLog.Info(LastError);
                    }
                }
                else
                {
                    // Reached when 2,700,000 ms pass without the process exiting; only the timeout
                    // message is recorded.
                    LastError = string.Format(GetInstallResourceManager().GetString("IDS_OMAbortedDueToTimeout"), productName);
                    SetupLog.Info(LastError);
                }
            }
            else
            {
                LastError = string.Format(GetInstallResourceManager().GetString("IDS_InvalideDestinationFolder"), productName, folder);
                SetupLog.Fatal(LastError);
            }
        }

        public override bool IsInstallOK()
        {
            return RequiredComponentsCommon.IsSQLExpressOK();
        }

        public override bool Configure()
        {
            return true;
        }

        public override bool Download()
        {
            return DownloadPackage(PackageFilePath, DownloadUrlKey);
        }

        public override string GetLastError()
        {
            return LastError;
        }

        string LastError { get; set; }

        public override string GetProductName()
        {
            return productName;
        }

        /// <summary>
        /// Reads the configured install path and trims whitespace and trailing backslashes; for
        /// example, "  D:\Data\  " becomes "D:\Data". An empty result falls back to
        /// DefaultDestinationFolder. Otherwise ParseFolder rewrites the path, and if that yields
        /// nothing, the raw, untrimmed setting is returned instead.
        /// </summary>
        public override string GetDestinationFolder()
        {
            destinationFolder = PreferenceProvider.GetSettingValue(EComponentProductName.MicrosoftSqlExpress, EComponentSettingName.InstallPath);
            destinationFolder = destinationFolder.Trim().TrimEnd('\\');
            if (string.IsNullOrEmpty(destinationFolder))
            {
                destinationFolder = ComponentSqlExpress.DefaultDestinationFolder;
            }
            else
            {
                destinationFolder = ParseFolder(destinationFolder);

                if (string.IsNullOrEmpty(destinationFolder))
                {
                    destinationFolder = PreferenceProvider.GetSettingValue(EComponentProductName.MicrosoftSqlExpress, EComponentSettingName.InstallPath);
                }
            }

            return destinationFolder;
        }

        public override string GetRequiredDiskSpace()
        {
            return SupportProvider.GetSettingValue(EInstallSupportGroupName.SQLComponent, EInstallSupportProductName.SQLExpressServer, EInstallSupportSettingName.RequiredDiskSpace);
        }

        public override int GetRequiredTimeInSeconds()
        {
            return Convert.ToInt32(SupportProvider.GetSettingValue(EInstallSupportGroupName.SQLComponent, EInstallSupportProductName.SQLExpressServer, EInstallSupportSettingName.RequiredTime));
        }

        public override bool RequireReboot()
        {
            return requireReboot;
        }

        /// <summary>
        /// The key is chosen by Utils.Is64Bit and cached once it is non-empty; an empty setting
        /// value is looked up again on the next access.
        /// </summary>
        public string DownloadUrlKey
        {
            get
            {
                if (string.IsNullOrEmpty(downloadUrlKey))
                {
                    EInstallSupportSettingName eSettingName = EInstallSupportSettingName.x64DownloadUrlKey;
                    if (!(Utils.Is64Bit()))
                    {
                        eSettingName = EInstallSupportSettingName.x86DownloadUrlKey;
                    }

                    downloadUrlKey = SupportProvider.GetSettingValue(EInstallSupportGroupName.SQLComponent, EInstallSupportProductName.SQLExpressServer, eSettingName);
                }

                return downloadUrlKey;
            }
        }

        /// <summary>
        /// Chooses the file by Environment.Is64BitOperatingSystem, while DownloadUrlKey chooses its
        /// key by Utils.Is64Bit. On a 64-bit OS the result is PackageRoot\x64\SQLEXPR_x64_ENU.exe.
        /// The path is cached, but CreatePath runs on every access.
        /// </summary>
        protected string PackageFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_packagefilePath))
                {
                    _packagefilePath = PackageRoot;
                    if (System.Environment.Is64BitOperatingSystem)
                    {
                        _packagefilePath = Path.Combine(_packagefilePath, @"x64");
                        _packagefilePath = Path.Combine(_packagefilePath, "SQLEXPR_x64_ENU.exe");
                    }
                    else
                    {
                        _packagefilePath = Path.Combine(_packagefilePath, @"x86");
                        _packagefilePath = Path.Combine(_packagefilePath, "SQLEXPR32_x86_ENU.exe");
                    }
                }

                CreatePath(_packagefilePath);

                return _packagefilePath;
            }
        }
    }
}
