/*
 * Installs the onsite manager product from its MSI and, when one is delivered with it, runs a
 * hotfix executable afterwards. Download works only when IsDownloadedFromSC is set: it fetches a
 * zip from a service, extracts it into the folder of PackageFilePath, and records in HotfixExist
 * and HotfixExeFullPath whether a hotfix came with it. Install reads those properties, so Download
 * must run first on the same instance for the hotfix to be applied. Install builds silent msiexec
 * arguments from the destination folder, the shared MWData connection string without its catalog,
 * and the MWDBExists, IsUpgrade and appliance flags. It then waits up to 45 minutes and runs the
 * hotfix unless a reboot is required. Most failures are recorded in LastError and the log.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Management;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;

namespace MWInstallManager.OMInstall
{
	/// <summary>
	/// Summary description for ComponentOnsiteManager.
	/// </summary>
	public class ComponentOnsiteManager: OMComponent
	{
		/// <summary>
		/// Shared by all instances and filled on the first use of MWDataConnectionString, so the
		/// lookup happens once per process. Once set, it carries the MWData catalog.
		/// </summary>
		private static string connectionString;
		private string productName = "MIDALIN Managed Workplace 11.2.0 - Onsite Manager";
		private string destinationFolder = null;
		private bool requireReboot = false;
		/// <summary>
		/// Backing field for PackageFilePath; a value given through the setter takes precedence
		/// over the computed path.
		/// </summary>
		private string _packageFilePath;

		public ComponentOnsiteManager(InstallPreferenceXmlProvider preferenceProvider, Midalin.MW.Install.Business.Component.InstallSupportXmlProvider installSupportProvider) : base(preferenceProvider, installSupportProvider)
		{
		}

        /// <summary>
        /// Base folder used when the preference is empty: ProgramFiles, or ProgramFiles(x86) on a
        /// 64-bit OS, with no product subfolder.
        /// </summary>
        public static string DefaultDestinationFolder
        {
            get
            {
                string programfile = Environment.GetEnvironmentVariable("ProgramFiles");

                if (Environment.Is64BitOperatingSystem)
                    programfile = Environment.GetEnvironmentVariable("ProgramFiles(x86)");

                return programfile;
            }
        }

		/// <summary>
		/// Returns early with LastError set, without starting msiexec, when the folder is invalid
		/// or the MSI is missing.
		/// </summary>
		public override void Install(Process installProcess)
		{
			// A local copy, so trimming the suffix below does not change the cached field that
			// GetDestinationFolder returns later.
			string destinationFolder = GetDestinationFolder();
			if (Midalin.MW.Install.Business.Component.MWComponent.IsDirectoryValid(destinationFolder))
			{
                //IF destFolder HAS trailing "Level Platforms\Onsite Manager"
                //THEN 
                //  INSTALLDIRECTORY AND DESTINATIONFOLDER = destFolder - "Level Platforms\Onsite Manager"
                string PostPendFolder = "\\Level Platforms\\Onsite Manager";
                // Turns a full product path back into its base folder, so INSTALLDIR gets the
                // base. For example, C:\Program Files (x86) followed by the suffix becomes
                // C:\Program Files (x86). Replace removes every occurrence of the matched text,
                // not only the trailing one.
                if (destinationFolder.EndsWith(PostPendFolder, StringComparison.OrdinalIgnoreCase))
                {
                    int nStart = destinationFolder.IndexOf(PostPendFolder, StringComparison.OrdinalIgnoreCase);
                    int nLen = PostPendFolder.Length;
                    destinationFolder = destinationFolder.Replace(destinationFolder.Substring(nStart, nLen), "");
                }
				//If OM db already exists, the connection string should be from where the OM db is located
				SqlConnectionStringBuilder sqlCSBuilder = new SqlConnectionStringBuilder(MWDataConnectionString);
				// The MSI receives a server-level connection string: the MWData catalog forced by
				// MWDataConnectionString is removed, leaving only the server and credential keys.
				sqlCSBuilder.Remove("Initial Catalog");
				String csWithoutDBCatalog = sqlCSBuilder.ConnectionString;

				// Set log file
				string OMLogFileName = GetOMLogFileName();
				// Passed to the MSI as the literal text true or false, matching the lower-cased
				// form of MWDBEXISTS.
				string bApplianceInstall = "false";
				if (OmInstallManager.IsOMAppliance)
					bApplianceInstall = "true";
				
				// Tested only after the folder check passes, so an invalid folder is reported
				// before a missing package.
				if (!File.Exists(PackageFilePath))
				{
					LastError = string.Format(GetInstallResourceManager().GetString("IDS_CouldNotFindInstallationPackage"), PackageFilePath);
					SetupLog.Fatal(LastError);
					return;
				}

				// /q runs without UI, /norestart suppresses automatic reboots so a reboot need
				// comes back as the exit code, and /l* logs everything to the versioned log file.
				string installArguments = String.Format(" /i \"{0}\" /q /norestart /l* \"{1}\" MWDBEXISTS={2} MWFORCE=true APPLIANCEINSTALL={3} INSTALLDIR=\"{4}\" CONNECTIONSTRING=\"{5}\"",
					PackageFilePath, OMLogFileName, MWDBExists.ToString().ToLower(), bApplianceInstall, destinationFolder, csWithoutDBCatalog);
				//In case of an upgrade, do not pass the install path. OM installer uses the install path in the Registry.
				if(IsUpgrade)
					installArguments = String.Format(" /i \"{0}\" /q /norestart /l* \"{1}\" MWFORCE=true", PackageFilePath, OMLogFileName);
				
				// Only the logged copy has its password masked; the arguments given to msiexec
				// keep it. Replace needs the exact text, and the upgrade form contains no
				// connection string, so nothing is replaced there.
				string loggedArguments = installArguments;
				if (!string.IsNullOrEmpty(csWithoutDBCatalog))
					loggedArguments = installArguments.Replace(csWithoutDBCatalog, HidePassword(csWithoutDBCatalog));
				SetupLog.Info(String.Format("OM install arguments= {0} ", loggedArguments));

				// Configure the installer
				ProcessStartInfo pInfo = new ProcessStartInfo();
				// The caller's Process object is configured and started here, so its state after
				// return reflects the MSI run.
				pInfo.FileName = "msiexec.exe";
				pInfo.Arguments = installArguments;
				pInfo.UseShellExecute = true;
				pInfo.WindowStyle = ProcessWindowStyle.Normal;
				installProcess.StartInfo = pInfo;

				installProcess.Start();
				SetupLog.Info("Launched OM installation.");

				// Wait for the process to exit or time out (45 mins)
				bool exited = installProcess.WaitForExit(45 * 60 * 1000);
				// The wait is 45 × 60 × 1000 = 2,700,000 ms. On timeout the method only records
				// the error and returns, without the hotfix step.
				if (exited)
				{
					// Capture the exit code
					if (installProcess.ExitCode == Midalin.MW.Install.Business.Component.WindowsSetupProgram.ExitCodeRebootRequired)
					{
						// A reboot-required exit skips the hotfix and sets the flag that
						// RequireReboot returns.
						SetupLog.Info(string.Format("Require a reboot for {0} installation.", productName));
						this.requireReboot = true;
					}
					else
					{
						SetupLog.Info(string.Format("{0} installation ExitCode = {1} ", productName, installProcess.ExitCode.ToString()));
                        // Runs for every other exit code, including failure codes, since the code
                        // is only logged here.
                        HandleHotfix();
					}
				}
				else
				{
					LastError = String.Format(GetInstallResourceManager().GetString("IDS_OMAbortedDueToTimeout"), productName);
					SetupLog.Info(LastError);
				}
			}

			else
			{
				LastError = String.Format(GetInstallResourceManager().GetString("IDS_InvalideDestinationFolder"), productName, destinationFolder);
				SetupLog.Fatal(LastError);
			}		
		}

		/// <summary>
		/// Success means this exact build is installed or, for a service-delivered package, that an
		/// equal or newer version is already present.
		/// </summary>
		public override bool IsInstallOK()
		{
			//OM MSI can install when OM does not exist, or higher version upgrade. 
			//If OM already exists and is a higher version than this installer, the OM MSI reports an error and quit, meaning the installation failed.
			bool ret = false;
			ret = Midalin.MW.Install.Business.SetupHelper.IsThisOMInstalled();
			if (ret == false)
			{
				try
				{
					// OM is downloaded from SC
					if (PreferenceProvider.IsDownloadedFromSC && Midalin.MW.Install.Business.SetupHelper.IsOMInstalled())
					{
						// OM higher or same version is installed, return true.
						Version InstalledOM = LANRITOR.Common.Utils.GetInstalledOMProductVersion();
						if (InstalledOM >= VersioningControl.GetCurrentRunningAssemblyFileVersion())
						{
							ret = true;
						}
					}
				}
				catch (Exception e)
				{
					// A failed version lookup counts as not installed, and the exception text is
					// kept as LastError.
					ret = false;
					LastError = e.Message;
                    SetupLog.Fatal("ComponentOnsiteManager IsInstallOK Exception: " + e.ToString());
				}
			}
			return ret;
		}

		public override bool Configure()
		{
			return true;
		}

        /// <summary>
        /// Does nothing and returns true when the package is not service-delivered, since
        /// PackageFilePath then points at the MSI beside the bootstrapper's parent folder.
        /// </summary>
        public override bool Download()
        {
            bool ret = true;
            // There are two ways that we can get the MW package zip:
            // Downloaded from SC as a finished product - customer installer
            // Unzipped from a zip file. - bootstrapper
            if (PreferenceProvider.IsDownloadedFromSC)
            {
                SetupLog.Info(string.Format("From {0}", this.PreferenceProvider.SCMessagingUrl));
                string filePathName = "";
                string strErrInfo = "";
                byte[] installerZipBuffer;

                try
                {
                    // The service returns the zip bytes, fills filePathName with where to save
                    // them, and fills strErrInfo with a reason when it sends none. A transport
                    // exception fails the download at once.
                    LANRITOR.SetupWCFfProxy.SetupAdminProxy setupAdminService = new LANRITOR.SetupWCFfProxy.SetupAdminProxy(this.PreferenceProvider.SCMessagingUrl);
                    installerZipBuffer = setupAdminService.GetInstallerService().GetOMInstaller(PreferenceProvider.VarDomainName, out filePathName, out strErrInfo);
                }
                catch (Exception e)
                {
                    ret = false;
                    LastError = e.Message;
                    SetupLog.Fatal("Detailed Exception: " + e.ToString());
                    return ret;
                }

                // An empty reply fails the download. LastError is set only when the service gave a
                // reason; otherwise it keeps its earlier value.
                if (installerZipBuffer == null || installerZipBuffer.Length == 0)
                {
                    if (!string.IsNullOrEmpty(strErrInfo))
                    {
                        LastError = strErrInfo;
                        SetupLog.Fatal(LastError);
                    }
                    ret = false;
                    return ret;
                }

                // Any earlier file at that path is deleted so the new bytes replace it rather than
                // mix with it.
                if (File.Exists(filePathName))
                {
                    File.Delete(filePathName);
                }
                // Write the manager buffer into file
                FileStream fs = new FileStream(filePathName, FileMode.Create, FileAccess.Write);
                fs.Write(installerZipBuffer, 0, installerZipBuffer.Length);
                fs.Close();
                // Unzip the files into the folder of the installation package
                string CurrentOMDir = Path.GetDirectoryName(PackageFilePath);
                Midalin.MW.Install.Business.SetupHelper.CleanFolder(CurrentOMDir);

                Unzip.Unzip_7z(filePathName, CurrentOMDir);

                // detect and handle OM hotfix
                string omHotfixZipFile = Path.Combine(CurrentOMDir, LANRITOR.Common.OMInstall.OMPackageNameString.OM_HFSecondaryFileName_7z);
                // A hotfix counts only if the secondary 7z archive is present and, once extracted
                // into a Hotfix subfolder, contains the expected executable. Otherwise HotfixExist
                // stays false and Install skips the hotfix.
                if (File.Exists(omHotfixZipFile))
                {
                    SetupLog.Info("Detected OM hotfix package " + omHotfixZipFile);
                    string strHotfixFolder = Path.Combine(CurrentOMDir, "Hotfix");
                    Unzip.Unzip_7z(omHotfixZipFile, strHotfixFolder);
                    SetupLog.Info("Unzipped OM hotfix package to " + strHotfixFolder);
                    string strPossibleHotfixExeFullPath = Path.Combine(strHotfixFolder, LANRITOR.Common.OMInstall.OMPackageNameString.OM_Hotfix_EXE_Name);
                    if (File.Exists(strPossibleHotfixExeFullPath))
                    {
                        HotfixExist = true;
                        this.HotfixExeFullPath = strPossibleHotfixExeFullPath;
                    }
                }

                SetupLog.Info(string.Format("Downloaded {0}\\{1}", CurrentOMDir, filePathName));
            }
            return ret;
        }

        /// <summary>
        /// Set only by Download; it defaults to false, so Install skips the hotfix when Download
        /// did not run on this instance.
        /// </summary>
        private bool HotfixExist
        {
            get;
            set;
        }

        private string HotfixExeFullPath
        {
            get;
            set;
        }

        /// <summary>
        /// Never throws. Any exception from the hotfix is logged and mapped to code 999 so
        /// LastError gets the unexpected-error text, while the main install result stands.
        /// </summary>
        private void HandleHotfix()
        {
            try
            {
                if (HotfixExist)
                {
                    SetupLog.Info("Hotfix exists - installing Onsite Manager hotfix...");
                    InstallHotfix();
                }
                else
                {
                    SetupLog.Info("Hotfix does not exist.");
                }
            }
            catch (Exception ex)
            {
                SetupLog.Fatal("Failed to apply hotfix " + Environment.NewLine + ex.ToString());
                SaveHotfixError(999);
            }
        }

        private bool InstallHotfix()
        {
            bool ret = true;
            int exitCode = 0;
            // Writes a registry flag marking the hotfix as silent, then runs the executable hidden
            // from its own folder and waits with no timeout. Returns false on a nonzero exit or a
            // missing file.
            if (File.Exists(HotfixExeFullPath))
            {
                //Getting WorkingDirectory
                string strWorkingDirectory = Path.GetDirectoryName(HotfixExeFullPath);
                //Prepare starting the Application
                Midalin.MW.Install.Business.SetupHelper.WriteRegistryValue("SOFTWARE\\Level Platforms\\Managed Workplace\\Onsite Manager\\Install", "SilentHotfix", "true");
                // Hotfixing needs to Stop several OM Services, which need appoprite permission to do so. The permission is granted to Local System Account. 
                // So the OM hotfix should be launched using a Local System account. 
                ProcessStartInfo p = new ProcessStartInfo();
                p.FileName = HotfixExeFullPath;
                p.WorkingDirectory = strWorkingDirectory;
                p.CreateNoWindow = true;
                p.Arguments = "SupressStartOMServices";
                // Shell execution must be off for output redirection. Both streams are read
                // asynchronously with no handlers attached, which keeps the child from blocking on
                // full pipes while the lines are discarded.
                p.UseShellExecute = false;
                p.RedirectStandardOutput = true;
                p.RedirectStandardError = true;
                p.WindowStyle = ProcessWindowStyle.Hidden;
                Process ps = new Process();
                ps.StartInfo = p;
                ps.Start();
                ps.BeginOutputReadLine();
                ps.BeginErrorReadLine();
                ps.WaitForExit();
                // ExitCode is read before Dispose releases the process.
                exitCode = ps.ExitCode;
                ps.Dispose();
                SetupLog.Info("Hotfix exit code: " + exitCode.ToString());
                //Hotfixing has finished, checking error code
                if(exitCode != 0)
                {
                    // Zero means success; any other code is translated by SaveHotfixError.
                    ret = false;
                    SaveHotfixError(exitCode);
                }
            }
			else
			{
				ret = false;
                LastError = GetInstallResourceManager().GetString("HotfixFailedToFindPackage") + HotfixExeFullPath;
                SetupLog.Fatal("Could not find hotfix package.");
			}
            return ret;
        }

        /// <summary>
        /// Maps the hotfix's known exit codes to localized messages. An unknown code matches no
        /// case, so LastError keeps its previous value and nothing more is logged.
        /// </summary>
        private void SaveHotfixError(int nExitCode)
        {
            switch(nExitCode)
            {
                case 100:
                    LastError = GetInstallResourceManager().GetString("HotfixVersionNotSupported");
                    SetupLog.Fatal("The target OM version is not a supported hotfix version.");
                    break;
                case 200:
                    LastError = GetInstallResourceManager().GetString("HotfixFailedToStopExpert");
                    SetupLog.Fatal("Hotfix failed to stop MWExpertSystem Windows Service.");
                    break;
                case 201:
                    LastError = GetInstallResourceManager().GetString("HotfixFailedToStartExpert");
                    SetupLog.Fatal("Hotfix failed to start MWExpertSystem Windows Service.");
                    break;
                case 300:
                    LastError = GetInstallResourceManager().GetString("HotfixFailedToStopOMNetwork");
                    SetupLog.Fatal("Hotfix failed to stop OMNetworkService Windows Service.");
                    break;
                case 301:
                    LastError = GetInstallResourceManager().GetString("HotfixFailedToStartOMNetwork");
                    SetupLog.Fatal("Hotfix failed to start OMNetworkService Windows Service.");
                    break;
                case 500:
                    LastError = GetInstallResourceManager().GetString("HotfixFailedToCopyDll");
                    SetupLog.Fatal("Hotfix failed to copy dll.");
                    break;
                case 600:
                    LastError = GetInstallResourceManager().GetString("HotfixFailedToUpdateDatabase");
                    SetupLog.Fatal("Hotfix failed to update MWData database.");
                    break;
                case 900:
                    LastError = GetInstallResourceManager().GetString("HotfixFailedToUpdateConfigFile");
                    SetupLog.Fatal("Hotfix failed to update MWExpertSystem.exe.config file.");
                    break;
                case 999:
                    LastError = GetInstallResourceManager().GetString("HotfixUnexpectedError");
                    SetupLog.Fatal("Unexpected error occurred in hotfix installation.");
                    break;
            }
        }

        /// <summary>
        /// Resolved once per process: the stored OM connection string is used, or else integrated
        /// security against the local named express instance. In both cases the catalog is forced
        /// to MWData, and every access logs the string with its password masked.
        /// </summary>
        private static string MWDataConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(connectionString))
                {
                    // Read from registry.
                    connectionString = MWInstallManager.ConfigurationHelper.GetOMConnectionString(false);
                    if (string.IsNullOrEmpty(connectionString))
                    {
                        // No existing OM database, new connection string is built using local express instance.
                        SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                        builder.IntegratedSecurity = true;
						builder.DataSource = ".\\LPIMWOMEXPRESS";
                        connectionString = builder.ConnectionString;
                        SetupLog.Info(string.Format("Built a new OM connection string {0}", connectionString));
                    }
                    // Overwrites any catalog in the stored string; Install removes it again to get
                    // the server-level form.
                    SqlConnectionStringBuilder sqlCSBuilder = new SqlConnectionStringBuilder(connectionString);
                    sqlCSBuilder.InitialCatalog = "MWData";
                    connectionString = sqlCSBuilder.ConnectionString;
                }
                SetupLog.Info(string.Format("OM MWData connection string - {0}", HidePassword(connectionString)));
                return connectionString;
            }
        }

        /// <summary>
        /// Round-trips through SqlConnectionStringBuilder, so the result is in the builder's
        /// normalized form even when there is no password to mask.
        /// </summary>
        private static string HidePassword(string connection)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connection);
            if (!string.IsNullOrEmpty(builder.Password))
                builder.Password = "*****";
            return builder.ConnectionString;
        }

        public override String GetLastError()
		{
			return LastError;
		}

		private string LastError
		{
			get;
			set;
		}
		
		public override String GetProductName()
		{
			return productName;
		}
		
		/// <summary>
		/// Computed once and cached. The value is trimmed and stripped of trailing backslashes, and
		/// falls back to DefaultDestinationFolder if empty. Otherwise %ProgramFiles% is redirected
		/// on a 64-bit OS and the result is passed through ParseFolder.
		/// </summary>
		public override String GetDestinationFolder()
		{				
			if (String.IsNullOrEmpty(destinationFolder))
			{
				//Default Value is DefaultDestinationFolder.
				destinationFolder = PreferenceProvider.GetSettingValue(EComponentProductName.OnsiteManager,
																		EComponentSettingName.DestinationFolder);
				destinationFolder = destinationFolder.Trim().TrimEnd('\\');
				if (String.IsNullOrEmpty(destinationFolder))
				{
					destinationFolder = DefaultDestinationFolder;
				}
                else
                {
                    // Process a special circumstance - we want to install by default in "%ProgramFiles%" but it must
                    // go to "%ProgramFiles(x86) on 64 bit operating systems.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        string strProgramFiles = "%ProgramFiles%";
                        if (destinationFolder.StartsWith(strProgramFiles, StringComparison.OrdinalIgnoreCase))
                        {
                            int nStart = destinationFolder.IndexOf(strProgramFiles, StringComparison.OrdinalIgnoreCase);
                            int nLen = strProgramFiles.Length;
                            // On a 64-bit OS, %ProgramFiles%\Foo becomes %ProgramFiles(x86)%\Foo.
                            // The prefix match ignores case, and the matched text is replaced as
                            // it is spelled in the setting.
                            destinationFolder = destinationFolder.Replace(destinationFolder.Substring(nStart, nLen), "%ProgramFiles(x86)%");
                        }
                    }

					destinationFolder = Midalin.MW.Install.Business.Component.MWComponent.ParseFolder(destinationFolder);
					if (string.IsNullOrEmpty(destinationFolder))
					{
                        // If ParseFolder yields nothing, the raw setting is used as read, without
                        // the trimming or the x86 redirection applied above.
                        destinationFolder = PreferenceProvider.GetSettingValue(EComponentProductName.OnsiteManager,
                                                    EComponentSettingName.DestinationFolder);
                    }
				}
			}
			return destinationFolder;
		}
		
		public override String GetRequiredDiskSpace()
		{
			return SupportProvider.GetSettingValue(Midalin.MW.Install.Business.Component.EInstallSupportGroupName.OperatingSystemComponent,
													Midalin.MW.Install.Business.Component.EInstallSupportProductName.OnsiteManager,
													Midalin.MW.Install.Business.Component.EInstallSupportSettingName.RequiredDiskSpaceInKB);
		}

		public override int GetRequiredTimeInSeconds()
		{
			return Convert.ToInt32(SupportProvider.GetSettingValue(Midalin.MW.Install.Business.Component.EInstallSupportGroupName.OperatingSystemComponent,
																	Midalin.MW.Install.Business.Component.EInstallSupportProductName.OnsiteManager,
																	Midalin.MW.Install.Business.Component.EInstallSupportSettingName.RequiredTimeInSeconds));
		}

		public override bool RequireReboot()
		{
			return requireReboot;
		}

        /// <summary>
        /// A property indicating if OM db already exists.
        /// </summary>
        public bool MWDBExists
        {
            get;
            set;
        }

        /// <summary>
        /// Set by the caller before Install; when true, only the package, log and MWFORCE are
        /// passed to the MSI.
        /// </summary>
        public bool IsUpgrade
        {
            get;
            set;
        }

		protected string PackageFilePath
		{
			get
			{
				if (string.IsNullOrEmpty(_packageFilePath))
				{
					if (!PreferenceProvider.IsDownloadedFromSC)
					{
						DirectoryInfo parent = Directory.GetParent(CurrentDir);
						_packageFilePath = parent.FullName;
						string myPath = @"MWOnsiteManager\Managed Workplace Onsite Manager.msi";
						_packageFilePath = Path.Combine(_packageFilePath, myPath);
					}
					else
					{
						_packageFilePath = PackageRoot;
						_packageFilePath = Path.Combine(_packageFilePath, "unzip");
						_packageFilePath = Path.Combine(_packageFilePath, "Managed Workplace Onsite Manager.msi");
						CreatePath(_packageFilePath);
					}
				}

				return _packageFilePath;
			}
			set
			{
				_packageFilePath = value;
			}
		}

		/// <summary>
		/// The file name joins a fixed prefix, the running assembly's file version and .log with no
		/// separator, so each build writes its own MSI log in the setup log folder.
		/// </summary>
		private string GetOMLogFileName()
		{
			string fullPath = SetupLog.GetLanritorSetupLogFileDir();
			return Path.Combine(fullPath, "LANRITOR_OM_MSI" + VersioningControl.GetCurrentRunningAssemblyFileVersion().ToString() + ".log");
		}
	}
}
