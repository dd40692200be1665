/*
 * Entry point of the install manager. The first command-line argument picks one of several paths:
 * an OM or DM install, an upgrade, a step that continues after a reboot, or an uninstall
 * notification. With no argument it runs a DM new install. The DM paths all end in DMNewInstall,
 * which either runs Install silently or shows InstallManagerMain. Silent outcomes and fatal errors
 * are written as exit code, error code and message under the install registry key through
 * SaveExitInfoToRegstry. The SilentMode registry value turns on silent mode and is reset to false
 * in Main's finally block after each run. Main returns 0 for success and 1 for failure.
 */
using System;
using System.Windows.Forms;
using LANRITOR.Common.OM;
using LANRITOR.Common;
using LANRITOR.Setup;
using Midalin.MW.Install.Business;
using MWInstallManager.RebootHandling;
using Midalin.MW.OMInstall.Business.ScriptExec;

namespace MWInstallManager
{
    /// <summary>
    /// String values accepted as the first command-line argument of Main; each constant is matched
    /// by one case of its switch, while the DM silent install that takes GUID arguments is matched
    /// by a literal in Main instead.
    /// </summary>
    public class MWInstallManagerArg
    {
        public const string DMManualInstallResultAfterReboot = "ShowDmManualInstallResultAfterReboot";
        public const string MWInstallLauncherDMNewInstall = "MWInstallLauncherDMNewInstall";
        public const string OMNewInstallUI = "OMNewInstallUI";
        public const string OMSilentNewInstall = "OMSilentNewInstall";
        public const string OMNewInstallAfterReboot = "OMNewInstallAfterReboot";
        public const string OMConfigurationUI = "OMConfigurationUI";
        public const string OMRegistrationUI = "OMRegistrationUI";
        public const string OMSilentRegistration = "OMSilentRegistration";
        public const string Upgrade = "Upgrade";
        public const string RemoveMWInstallLauncherRebootPending = "RemoveMWInstallLauncherRebootPending";

        /// <summary>
        /// For these three the constant names differ from their string values; the switch compares
        /// the values, so the values are what must arrive in args[0].
        /// </summary>
        public const string DMNewInstall = "NewInstall";
        public const string DMUninstall = "DMUninstallNotification";
        public const string OMUninstall = "OMUninstallNotification";
    }

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        /// 
        [STAThread]
        static int Main(string[] args)
        {
            // Exit code of the process; it stays 0 unless a called path returns 1, so the OM
            // launch cases that return nothing always end with 0.
            int nStatus = 0;
            // Set only by the OMNewInstallUI and Upgrade cases; together with a zero status it
            // triggers the expired patch revision cleanup in the finally block.
            bool isOMUpgrade = false;
            string strOperation = "";
            // Version and operation are declared before the try so the finally block can log them
            // even after an exception.
            string strVersion = VersioningControl.GetCurrentRunningAssemblyFileVersion().ToString();
            try
            {
                SetupLog.Info("******************************************");
                // Applied before anything else is logged, so the culture written on the next line
                // is the overwritten one.
                LocalizationOverwriteSystemCulture.OverwriteSystemCulture();
                SetupLog.Info("CurrentCulture = " + System.Threading.Thread.CurrentThread.CurrentCulture.EnglishName);
                SetupLog.Info("OSVersion = " + Environment.OSVersion.Version.ToString());
                SetupLog.Info("OS ServicePack = " + Environment.OSVersion.ServicePack);
                MWInstallResourceManager resourceManager = new MWInstallResourceManager();

                // Only args[0] picks the operation; further arguments are read only by the
                // DMSilentNewInstall case.
                if (args.Length >= 1)
                {
                    #region OM scenario
                    string strArgs = args[0];
                    strOperation = strArgs;
                    SetupLog.Info(String.Format("Begin of Managed Workplace Install Manager {0} - {1}", strOperation, strVersion));
                    switch (strArgs)
                    {
                        case MWInstallManagerArg.OMNewInstallUI:
                            // Read before the install UI runs; for this case it is the only input
                            // that can enable the patch cleanup in finally.
                            isOMUpgrade = OMInstall.OmInstallManager.IsOMUpgrade;
                            LaunchOMInstall.OMNewInstallUI();
                            break;

                        case MWInstallManagerArg.OMConfigurationUI:
                            LaunchOMInstall.OMConfigurationUI();
                            break;

                        case MWInstallManagerArg.OMRegistrationUI:
                            LaunchOMInstall.OMRegistrationUI();
                            break;

                        case MWInstallManagerArg.OMSilentNewInstall:
                            LaunchOMInstall.OMSilentNewInstall();
                            break;

                        case MWInstallManagerArg.OMSilentRegistration:
                            LaunchOMInstall.OMSilentRegistration();
                            break;

                        case MWInstallManagerArg.OMNewInstallAfterReboot:
                            LaunchOMInstall.OMNewInstallAfterReboot();
                            break;

                        case MWInstallManagerArg.Upgrade:
                            // The upgrade reports success as the exit status and returns through
                            // isOMUpgrade whether the installed product was not OML.
                            nStatus = UpgradeOm_Dm(resourceManager, out isOMUpgrade);
                            break;

                        case MWInstallManagerArg.RemoveMWInstallLauncherRebootPending:
                            nStatus = OMUpgradeRebootHandling.AfterReboot();
                            break;
                        #endregion

                        #region  DM manual new install
                        case MWInstallManagerArg.DMManualInstallResultAfterReboot:
                            nStatus = DMNewManualInstallAfterReboot();
                            break;
                        #endregion

                        #region DM silent new install
                        case MWInstallManagerArg.MWInstallLauncherDMNewInstall:
                            nStatus = DMSilentNewInstallLaunchedByMWInstallLauncher(resourceManager);
                            break;

                        // args[1] and args[2] may carry the OM and device GUIDs; see
                        // DMSilentNewInstall for how partial or bad values are handled.
                        case "DMSilentNewInstall":
                            nStatus = DMSilentNewInstall(resourceManager, args);
                            break;

                        case MWInstallManagerArg.DMNewInstall:
                            nStatus = DMNewInstall(resourceManager);
                            break;
                        #endregion

                        case MWInstallManagerArg.DMUninstall:
                            OMUninstallNotification.NotifySCAboutDMUninstall();
                            break;

                        case MWInstallManagerArg.OMUninstall:
                            OMUninstallNotification.NotifySCAboutOMUninstall();
                            OMUninstallNotification.NotifyExpertSystemAboutOMUninstall();
                            break;

                        // Unknown argument: the failure is stored in the registry exit info as
                        // well as the log, and the process returns 1.
                        default:
                            SaveExitInfoToRegstry("1", "Invalid command line parameter.", (int)Install.ERR_NUM.ERR_INVALID_COMMAND_LINE_PARAMETER);
                            SetupLog.Fatal("Invalid command line parameter.");
                            nStatus = 1;
                            break;
                    }
                }
                #region If is DM manual new install
                else
                {
                    // No argument given: DM install that is interactive unless the SilentMode
                    // registry value is true.
                    strOperation = "DM manual new install.";
                    nStatus = DMNewInstall(resourceManager);
                }
                #endregion
            }
            catch (Exception exp)
            {
                // Any exception escaping a path is recorded as ERR_UNEXPECTED_ERROR with the full
                // exception text and makes the exit code 1.
                SaveExitInfoToRegstry("1", exp.ToString(), (int)Install.ERR_NUM.ERR_UNEXPECTED_ERROR);
                SetupLog.Fatal("Failed to launch Managed Workplace Install Manager. " + exp.ToString());
                nStatus = 1;
            }
            finally
            {
                // Runs on every exit path, so a SilentMode value set for this launch is cleared; a
                // failure here is logged, not thrown.
                RemoveDMSilentNewInstallSettingFromTheRegistry();
                if (nStatus == 0 && isOMUpgrade)
                {
                    // Runs only after a successful run that involved an OM upgrade, using the OM
                    // connection string.
                    DeleteAllExpiredPatchRevisions.Start(ConfigurationHelper.GetOMConnectionString(false));
                }
                SetupLog.Info(String.Format("End of Managed Workplace Install Manager {0} - {1}", strOperation, strVersion));
                SetupLog.Info("******************************************");
            }

            return nStatus;
        }

        /// <summary>
        /// Reads optional GUIDs from args, with args[1] as OM and args[2] as device; both must
        /// parse to reach DMNewInstall, otherwise the silent install runs without them. Example:
        /// args = {"DMSilentNewInstall", a valid GUID, "x"} logs the device parse failure and calls
        /// DMNewInstall(resourceManager, true).
        /// </summary>
        static int DMSilentNewInstall(MWInstallResourceManager resourceManager, string[] args)
        {
            int nStatus = 0;
            if (args.Length > 1)
            {
                Guid OMGuid = Guid.Empty;
                if (Guid.TryParse(args[1], out OMGuid))
                {
                    Guid DeviceGuid = Guid.Empty;
                    SetupLog.Info("OMGuid parameter provided - " + OMGuid);
                    if (args.Length > 2 && Guid.TryParse(args[2], out DeviceGuid))
                    {
                        SetupLog.Info("DeviceGuid parameter provided - " + DeviceGuid);
                        nStatus = DMNewInstall(resourceManager, true, OMGuid, DeviceGuid);
                    }
                    else
                    {
                        // Reached both when args[2] is missing and when it fails to parse; the
                        // logged text is empty in the first case.
                        SetupLog.Fatal("Failed to parse DeviceGuid parameter provided - " + (args.Length > 2 ? args[2].Trim() : ""));
                        nStatus = DMNewInstall(resourceManager, true);
                    }
                }
                else
                {
                    SetupLog.Fatal("Failed to parse OMGuid parameter provided - " + args[1].Trim());
                    nStatus = DMNewInstall(resourceManager, true);
                }
            }
            else
            {
                SetupLog.Warn("both OMGuid and DeviceGuid parameters are not provided.");
                nStatus = DMNewInstall(resourceManager, true);
            }

            return nStatus;
        }

        /// <summary>
        /// Same decision as DMSilentNewInstall, but the two GUIDs come from registry values under
        /// the install key; if either fails to parse, the silent install runs without GUIDs.
        /// </summary>
        static int DMSilentNewInstallLaunchedByMWInstallLauncher(MWInstallResourceManager resourceManager)
        {
            int nStatus = 0;
            Guid OMGuid = Guid.Empty;
            string strOMGuid = Utils.ReadRegistryValue(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmSilentNewInstallOMGuid);
            SetupLog.Info("OMGuid from registry " + CommonConst.RegKeyDmSilentNewInstallOMGuid + " - " + strOMGuid);
            string strDeviceGuid = Utils.ReadRegistryValue(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmSilentNewInstallDeviceGuid);
            SetupLog.Info("OMGuid from registry " + CommonConst.RegKeyDmSilentNewInstallDeviceGuid + " - " + strDeviceGuid);
            if (Guid.TryParse(strOMGuid.Trim(), out OMGuid))
            {
                // DM silent manual new install was launched from Service Center
                SetupLog.Info("OMGuid from registry " + CommonConst.RegKeyDmSilentNewInstallOMGuid + " - " + OMGuid);
                Guid DeviceGuid = Guid.Empty;
                if (Guid.TryParse(strDeviceGuid.Trim(), out DeviceGuid))
                {
                    SetupLog.Info("DeviceGuid from registry " + CommonConst.RegKeyDmSilentNewInstallDeviceGuid + " - " + DeviceGuid);
                    nStatus = DMNewInstall(resourceManager, true, OMGuid, DeviceGuid);
                }
                else
                {
                    // The OMGuid wasn't configured as autoselect on DM side but it was on OM side such as an agent being attached to VA.
                    SetupLog.Fatal("Failed to parse DeviceGuid from registry " + CommonConst.RegKeyDmSilentNewInstallDeviceGuid + ".");
                    nStatus = DMNewInstall(resourceManager, true);
                }
            }
            else
            {
                // DM silent manual new install was launced from DM installer.
                SetupLog.Fatal("Failed to parse OMGuid from registry " + CommonConst.RegKeyDmSilentNewInstallOMGuid + ".");
                nStatus = DMNewInstall(resourceManager, true);

            }

            return nStatus;
        }

        /// <summary>
        /// Runs Install with settings from MWSettingDBProvider and returns 1 if InstallNow fails.
        /// StartWindowsServices is called whether the install succeeded or failed.
        /// </summary>
        static int UpgradeOm_Dm(MWInstallResourceManager resourceManager, out bool isOMUpgrade)
        {
            int nStatus = 0;
            isOMUpgrade = false;
            Install installer = new Install(new MWSettingDBProvider(), true);

            string strMessage = "";

            bool bStatus = installer.InstallNow();

            if (bStatus == false)
            {
                strMessage = resourceManager.GetString("IDS_FailedToInstall") + " " + installer.MWProductName + ". ";
                SetupLog.Fatal(strMessage);
                SetupLog.Fatal("Failed to upgrade " + installer.MWProductName);
                nStatus = 1;
            }
            else
            {
                strMessage = installer.MWProductName + " " + resourceManager.GetString("IDS_InstallSuccessfully");
                SetupLog.Info(strMessage);
                SetupLog.Info("Upgrade succeeded.");
            }
            installer.StartWindowsServices();
            // Set on both outcomes; Main also requires status 0 before acting on it.
            isOMUpgrade = !installer.IsOML;

            return nStatus;
        }

        /// <summary>
        /// If a .NET installation reboot is still pending this does nothing; otherwise it removes
        /// its run entry, waits, then shows the DM result form. It always returns 0.
        /// </summary>
        static int DMNewManualInstallAfterReboot()
        {
            int nStatus = 0;
            if (!MWInstallLauncher.IsRebootPendingFromDotNetInstallation())
            {
                string strOmcOperation = "ShowProgressBarAfterReboot";
                SetupLog.Info("Begin of Managed Workplace Install Manager - " + strOmcOperation);
                // Removed before the wait and the form, so the entry is gone even if the form
                // closes early or fails.
                MWInstallLauncher.DeleteeRunKeyForShowDmManualInstallResultAfterReboot();
                System.Threading.Thread.Sleep(20000);  // 20 seconds delay.
                InstallManagerMain mainForm = new InstallManagerMain();
                mainForm.ShowDMNewInstallResult = true;
                Application.Run(mainForm);
            }

            return nStatus;
        }

        /// <summary>
        /// Shared by every DM install path. It runs silently when the caller passes isSilent or the
        /// registry SilentMode is true; because | does not short-circuit, IsSilentNewInstall is
        /// read even when isSilent is already true. Silent runs load MWSettingXMLProvider settings
        /// and report through the registry exit info. Interactive runs hand the same kind of
        /// provider to InstallManagerMain and always return 0.
        /// </summary>
        static int DMNewInstall(MWInstallResourceManager resourceManager, bool isSilent = false, Guid? omGuid = null, Guid? deviceGuid = null)
        {
            int nStatus = 0;

            if (IsSilentNewInstall() | isSilent)
            {
                string strMessage = "";
                Install installer = new Install(new MWSettingXMLProvider(CommonConst.XmlFileNameMWSetting), false);
                SetupLog.Info("Start silent " + installer.MWProductName + " new install.");
                installer.IsSilentNewInstall = true;
                // GUIDs are applied only as a pair; one without the other is ignored.
                if (deviceGuid.HasValue && omGuid.HasValue)
                {
                    installer.OMGuid = omGuid.Value;
                    installer.DeviceGuid = deviceGuid.Value;
                }
                bool bStatus = installer.InstallNow();

                if (bStatus == false)
                {
                    strMessage = resourceManager.GetString("IDS_FailedToInstall") + " " + installer.MWProductName + ". ";
                    SetupLog.Fatal(installer.FriendlyError);
                    // The installer's own error text and code go to the registry, while the log
                    // gets FriendlyError.
                    SaveExitInfoToRegstry("1", installer.LastInstallationError, (int)installer.ErrorCode);
                    nStatus = 1;
                }
                else
                {
                    SaveExitInfoToRegstry("0", "Installation finished successfully.", (int)Install.ERR_NUM.ERR_SUCCESS);
                    strMessage = installer.MWProductName + " " + resourceManager.GetString("IDS_InstallSuccessfully");
                    SetupLog.Info(strMessage);
                }
            }
            else
            {
                Application.Run(new InstallManagerMain(new MWSettingXMLProvider(CommonConst.XmlFileNameMWSetting)));
            }

            return nStatus;
        }

        /// <summary>
        /// Writes the exit code and error code as DWORD values, each twice: once directly under
        /// HKLM and once through SetupHelper, matching the two reads in IsSilentNewInstall. The
        /// error text is written only when non-empty, so an empty message leaves any earlier text
        /// in place. Exceptions are logged and swallowed, so a failed write never replaces the
        /// caller's result.
        /// </summary>
        static void SaveExitInfoToRegstry(string strExitCode, string strExitError, int errorCode)
        {
            try
            {
                WriteRegistryValueWithoutRedirection(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmExitCode, strExitCode, Microsoft.Win32.RegistryValueKind.DWord);
                SetupHelper.WriteRegistryValue(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmExitCode, strExitCode, Microsoft.Win32.RegistryValueKind.DWord);
                WriteRegistryValueWithoutRedirection(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmErrorCode, errorCode, Microsoft.Win32.RegistryValueKind.DWord);
                SetupHelper.WriteRegistryValue(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmErrorCode, errorCode, Microsoft.Win32.RegistryValueKind.DWord);
                if (strExitError.Length > 0)
                {
                    WriteRegistryValueWithoutRedirection(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmExitError, strExitError, Microsoft.Win32.RegistryValueKind.String);
                    SetupHelper.WriteRegistryValue(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmExitError, strExitError, Microsoft.Win32.RegistryValueKind.String);
                }
            }
            catch (Exception exp)
            {
                SetupLog.Fatal(String.Format("SaveExitInfoToRegstry(ExitCode:{0}, ExitError: {1}, ErrorCode:{2}) Exception: {3}", strExitCode, strExitError, errorCode, exp));
            }
        }

        /// <summary>
        /// True when SilentMode, read through either of the two registry paths, equals "true" after
        /// lower-casing and trimming. A missing value comes back empty from the direct read and
        /// counts as false there.
        /// </summary>
        private static bool IsSilentNewInstall()
        {
            bool bStatus = false;

            string strSilentMode = ReadRegistryValueWithoutRedirection(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmSilentMode);
            // InstManager will also examine "SilentMode" setting.
            if (strSilentMode.ToLower().Trim() == "true" || 
                SetupHelper.ReadRegistryValue(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmSilentMode).ToLower().Trim() == "true")
            {
                bStatus = true;
            }

            return bStatus;
        }

        private static void RemoveDMSilentNewInstallSettingFromTheRegistry()
        {
            try
            {
                // Resets through SetupHelper only, storing the string false rather than deleting
                // the value.
                SetupHelper.WriteRegistryValue(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmSilentMode, "false");
            }
            catch (Exception exp)
            {
                // WitteRegistryValue() throws exceptoin if "SilentMode" key doesn't exist.
                SetupLog.Fatal(String.Format("RemoveDMSilentNewInstallSettingFromTheRegistry() Exception: {0}", exp));
            }
        }

        /// <summary>
        /// Opens the key under HKLM with write access and returns the value's string form, or an
        /// empty string when the key or value is missing; the key is closed only when it was
        /// opened.
        /// </summary>
        static string ReadRegistryValueWithoutRedirection(string strRootKey, string strName)
        {
            string strValue = "";
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRootKey, true);
            if (regKey != null)
            {
                object obj = regKey.GetValue(strName);
                if (obj != null)
                {
                    strValue = obj.ToString();
                }
                regKey.Close();
            }

            return strValue;
        }

        /// <summary>
        /// Creates the key under HKLM when it does not exist, then sets the value with the given
        /// kind.
        /// </summary>
        static void WriteRegistryValueWithoutRedirection(string strRootKey, string strName, object objValue, Microsoft.Win32.RegistryValueKind regKind)
        {
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRootKey, true);
            if (regKey == null)
            {
                regKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(strRootKey);
            }

            regKey.SetValue(strName, objValue, regKind);
            regKey.Close();
        }
    }
}
