/*
 * Runs OMConfigureCertificateTool.exe from the setup directory. If it fails, the tool is run again
 * under the default OM Windows credential; if that also fails, MW/Antivirus AvPolicyServiceSchema
 * is set to http and the tool is run a third time. On an upgrade from a major version below 11,
 * the tool is first run with the Uninstall argument. The credential run logs on with LogonUser,
 * loads the user profile, starts the tool with CreateProcessAsUser and waits for it, then unloads
 * the profile and closes the token. Configure catches and logs every exception, so none escapes
 * it.
 */
using System;
using LANRITOR.Common;
using Midalin.MW.OM.DataAccess;
using LANRITOR.Security.CredentialManagement;


namespace MWInstallManager
{
    public class ConfigureCertificate
    {
        /// <summary>
        /// Win32 LogonUser. The token it returns must be closed by the caller, which is done with
        /// CloseHandle after the second run.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword,
        int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        /// <summary>
        /// existingVersion is read only when isUpgrade is true, so a fresh install can leave it
        /// out.
        /// </summary>
        public static void Configure(bool isUpgrade = false, Version existingVersion = null)
        {
            try
            {
                if (isUpgrade && existingVersion.Major < 11)
                {
                    string t_sCurrentDirectory = Midalin.MW.Install.Business.SetupHelper.GetCurrentDir();
                    string t_sOMConfigCertToolPath = System.IO.Path.Combine(t_sCurrentDirectory, "OMConfigureCertificateTool.exe");
                    string t_sUninstallArgument = "Uninstall";
                    Midalin.MW.Install.Business.SetupHelper.StartHiddenProcess(t_sOMConfigCertToolPath, t_sUninstallArgument, t_sCurrentDirectory);
                }

                LaunchOMConfigureCertificateTool();
            }
            catch (Exception ex)
            {
                LANRITOR.Setup.SetupLog.Fatal(String.Format("ConfigureCertificate.Configure() failed with exception: {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Exit code 0 means success; any other value starts the fallback. When IsOML() is true the
        /// fallback is skipped and only a warning is logged.
        /// </summary>
        private static void LaunchOMConfigureCertificateTool()
        {
            string t_sCurrentDirectory = Midalin.MW.Install.Business.SetupHelper.GetCurrentDir();
            string t_sOMConfigCertToolPath = System.IO.Path.Combine(t_sCurrentDirectory, "OMConfigureCertificateTool.exe");
            string t_sArguments = "";
            int t_iRetVal = Midalin.MW.Install.Business.SetupHelper.StartHiddenProcess(t_sOMConfigCertToolPath, t_sArguments, t_sCurrentDirectory);

            if (t_iRetVal == 0)
            {  // succeeded
                return; 
            }
            else
            {
                // Launching this tool failed. It is most likely because our SoftwareForge (SC/DM) may not have correct impersonation rights.
                // In such case, we configure AV Policy Service to use 'http' schema. Otherwise, 'https' is used.

                // Before configuring AV Policy Service to use 'http' - we try to launch OMConfigureCertificateTool under AV Policy Service process token.
                // This may solve the problem as well.
                if (Midalin.MW.OM.Business.Common.OMHelpers.IsOML())
                {
                    LANRITOR.Setup.SetupLog.Warn("DM OMConfigureCertificateTool.exe returned false.");
                    return;
                }

                LANRITOR.Setup.SetupLog.Warn("First try of OMConfigureCertificateTool.exe returned false - try again now.");
               
                bool bRetVal = true;
                try {
                    // The SQL helper and the connection string provider are set from the non-DM
                    // connection string before CredentialProvider is asked for the default OM
                    // credential.
                    string t_strConnectionString = ConfigurationHelper.GetOMConnectionString(false);

                    SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(t_strConnectionString, DatabaseType.MsSql);
                    ConnectionStringProvider.CurrentProvider = new DefaultConnectionStringProvider(t_strConnectionString, "System.Data.SqlClient");
                    WindowsCredential defaultCredential = CredentialProvider.Instance.GetDefaultCredential<WindowsCredential>(AuthenticationType.OM);
                    string svcId = defaultCredential == null ? null : defaultCredential.GetFullyQualifiedUserName();
                    string svcIdPwd = defaultCredential == null ? null : defaultCredential.Password;
                    // With no credential, or one without a domain, "." is passed, which LogonUser
                    // takes as the local account database.
                    string domain = defaultCredential == null || String.IsNullOrEmpty(defaultCredential.Domain) ? "." : defaultCredential.Domain;

                    string[] userName = svcId.Split('\\');
                    if (userName.Length > 1)
                    {
                        svcId = userName[1];
                    }
                    // Without both a user name and a password no logon is tried, and the HTTP
                    // fallback follows.
                    if (!String.IsNullOrEmpty(svcId) && !String.IsNullOrEmpty(svcIdPwd))
                    {
                        IntPtr phToken = IntPtr.Zero;
                        // Logon type 4 is a batch logon and provider 0 is the default logon
                        // provider.
                        if (!LogonUser(svcId, domain, svcIdPwd, 0x00000004, 0, out phToken))
                        {
                            bRetVal = false;
                            LANRITOR.Setup.SetupLog.Warn("LogonUser() returned false - AV Policy Service is using HTTP schema.");
                        }
                        else
                        {
                            // For some reason, the process launched by OMConfigureCertificateTool ('sppocert.exe') with this token causes instant Win App popup message saying...
                            // 'Windows has detected a configuration issue with your installation. /API-MS-Win-Core-Processthreads-L1-1-2.dll'.
                            // In order to mitigate this issue, we then loaded user profile finally it returned true, and then the problem is gone.

                            Midalin.MW.OM.Business.Common.PROFILEINFO profileInfo = new Midalin.MW.OM.Business.Common.PROFILEINFO();
                            // LoadUserProfile needs dwSize set to the size of the structure; flag
                            // 1 stops the profile load from showing any UI.
                            profileInfo.dwSize = System.Runtime.InteropServices.Marshal.SizeOf(profileInfo);
                            profileInfo.lpUserName = svcId;
                            profileInfo.dwFlags = 0x00000001;
                            if (!Midalin.MW.OM.Business.Common.LaunchProcessAsUserNative.LoadUserProfile(phToken, ref profileInfo))
                            {
                                LANRITOR.Setup.SetupLog.Warn("LoadUserProfile() returned false - AV Policy Service is using HTTP schema.");
                                bRetVal = false;
                            }
                            else if (StartHiddenProcessAsUser(phToken, t_sOMConfigCertToolPath, t_sArguments, t_sCurrentDirectory) != 0)
                            {
                                LANRITOR.Setup.SetupLog.Warn("Second try of OMConfigureCertificateTool.exe returned false - AV Policy Service is using HTTP schema.");
                                bRetVal = false;
                            }
                            else
                                LANRITOR.Setup.SetupLog.Info("Second try of OMConfigureCertificateTool.exe succeeded.");
                            // The profile is unloaded only if one was loaded, and the token is
                            // closed whether or not the second run succeeded.
                            if (profileInfo.hProfile != IntPtr.Zero)
                                Midalin.MW.OM.Business.Common.LaunchProcessAsUserNative.UnloadUserProfile(phToken, profileInfo.hProfile);
                            Midalin.MW.OM.Business.Common.LaunchProcessAsUserNative.CloseHandle(phToken);
                        }
                    }
                    else
                        bRetVal = false;
                }
                catch (Exception ex)
                {
                    LANRITOR.Setup.SetupLog.Warn("Second try of OMConfigureCertificateTool.exe threw an exception - AV Policy Service is using HTTP schema. " + ex);
                    bRetVal = false;
                }

                // Fallback path. http is stored before the third run, and the MWExpertSystem
                // service is stopped and started only when that run exits with 0.
                if (!bRetVal)
                {
                    LANRITOR.Common.Configuration.Configurator configurator = new LANRITOR.Common.Configuration.Configurator();
                    configurator.SetKey("MW/Antivirus", "AvPolicyServiceSchema", "http");

                    LANRITOR.Setup.SetupLog.Info("Launching OMConfigureCertificateTool.exe with configuring HTTP schema.");
                    if (Midalin.MW.Install.Business.SetupHelper.StartHiddenProcess(t_sOMConfigCertToolPath, t_sArguments, t_sCurrentDirectory) != 0)
                    {
                        LANRITOR.Setup.SetupLog.Fatal(String.Format("HTTP AvPolicyServiceSchema configuration - OMConfigureCertificateTool.exe returned false."));
                        return;
                    }

                    LANRITOR.Setup.SetupLog.Info("OMConfigureCertificateTool.exe succeeded with configuring HTTP schema - restarting MWExpertSystem service.");
                    string strServiceStopErrorMsg;
                    Midalin.MW.Install.Business.SetupHelper.StopService("MWExpertSystem", out strServiceStopErrorMsg);
                    string strServiceRestartErrorMsg;
                    Midalin.MW.Install.Business.SetupHelper.StartService("MWExpertSystem", out strServiceRestartErrorMsg);
                }
            }
        }

        // starts the tool under the token's user, without a window, and returns its exit code; -1 when it cannot be started
        private static int StartHiddenProcessAsUser(IntPtr token, string fileName, string arguments, string workingDir)
        {
            Midalin.MW.OM.Business.Common.STARTUPINFO startupInfo = new Midalin.MW.OM.Business.Common.STARTUPINFO();
            startupInfo.cb = System.Runtime.InteropServices.Marshal.SizeOf(startupInfo);
            Midalin.MW.OM.Business.Common.PROCESS_INFORMATION processInfo;
            // The file name is quoted as the first token of the command line, so a path with
            // spaces stays one argument; CREATE_NO_WINDOW keeps the tool from opening a console.
            if (!Midalin.MW.OM.Business.Common.LaunchProcessAsUserNative.CreateProcessAsUser(token, fileName, new System.Text.StringBuilder("\"" + fileName + "\" " + arguments),
                IntPtr.Zero, IntPtr.Zero, false, 0x08000000 /* CREATE_NO_WINDOW */, IntPtr.Zero, workingDir, ref startupInfo, out processInfo))
            {
                return -1;
            }

            int exitCode;
            // Blocks until the tool exits, with no timeout, before the exit code is read and both
            // handles are closed.
            Midalin.MW.OM.Business.Common.LaunchProcessAsUserNative.WaitForSingleObject(processInfo.hProcess, -1); // INFINITE
            Midalin.MW.OM.Business.Common.LaunchProcessAsUserNative.GetExitCodeProcess(processInfo.hProcess, out exitCode);
            Midalin.MW.OM.Business.Common.LaunchProcessAsUserNative.CloseHandle(processInfo.hThread);
            Midalin.MW.OM.Business.Common.LaunchProcessAsUserNative.CloseHandle(processInfo.hProcess);
            return exitCode;
        }
    }
}
