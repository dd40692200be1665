/*
 * Registers this Onsite Manager installation with the Service Center and brings its two Windows
 * services, MWExpertSystem and OMNetworkService, back up afterwards. Register is the entry point.
 * It settles the installation GUID, can write the Service Center URLs to the expert-system config,
 * and then takes one of two paths based on the "Registered" config flag: RegisterEmptyOMSite for a
 * first registration or ReRegisterSite for a repeat one. Both paths build an OnsiteManager record,
 * send it through the WCF installer proxy and write "Registered" back in a finally block. On
 * success they run RaiseRegistrationSucceededEvent, which posts settings and install status over
 * the WSE web service, fixes registry run keys and may turn off Expect100Continue. Failures
 * collect into LastError, with each message on its own line, and are logged.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using LANRITOR.Security;
using System.Configuration;
using Microsoft.Win32;
using System.Windows.Input;
using System.Threading;
using System.ServiceProcess;
using System.IO;
using System.Management;
using System.Net;
using System.Data.OleDb;
using LANRITOR.Business.Administration.Common.Install;
using Midalin.MW.OM.DataAccess;
using LANRITOR.Common;
using LANRITOR.Setup;
using LANRITOR.Common.OMInstall;
using LANRITOR.Common.Configuration.OM;
using LANRITOR.SetupWCFfProxy;
using Midalin.MW.Install.Business;
using LANRITOR.Common.Configuration;
using Midalin.MW.OM.Business.Common;
using MWInstallManager.WebReference.SCCommunication;
using MWInstallManager;
using System.Net.Security;

namespace MWInstallManager.OMInstall
{
    /// <summary>
    /// Callers set the public properties, chiefly SCMessagingUrl, SCUrl, VarDomain and the service
    /// account, before calling Register, because every later step reads them.
    /// </summary>
    public class RegisterOM
    {
        /// <summary>
        /// Backing field for IsHosted. ReRegisterSite overwrites it from the Service Center
        /// response, and RaiseRegistrationSucceededEvent writes it to config as "true" or "false".
        /// </summary>
        bool isHosted;
        private MWInstallResourceManager _resourceManager;
        /// <summary>
        /// Defaults to true, so the install-status report is sent unless the caller turns it off.
        /// </summary>
        bool sendInstallationInfoToSC = true;
        public RegisterOM()
        {
            // The connection string is initialised before anything else, because the database
            // lookups of the site GUID in Register and elsewhere depend on it.
            ConfigureOM.InitConnectionString(false);
            _resourceManager = new MWInstallResourceManager();
            // Starting from an empty string lets the append logic use IsNullOrEmpty to decide
            // whether a new message needs a newline separator in front of it.
            LastError = "";
        }
        public string CustomerGuid { get; set; }
        public bool IsHosted
        {
            get { return isHosted; }
            set { isHosted = value; }
        }
        public bool SendInstallationInfoToSC
        {
            get { return sendInstallationInfoToSC; }
            set { sendInstallationInfoToSC = value; }
        }
        public string VarDomain { get; set; }
        public string SCMessagingUrl { get; set; }
        public string SCUrl { get; set; }
        public string MWServiceUserName { get; set; }
        public string MWServicePassword { get; set; }
        public bool NeedToReboot { get; set; }
        public bool NeedToSaveUrlToConfigFile { get; set; }
        public bool NeedToRestartService { get; set; }
        public string LastError { get; set; }
        public ServiceAccountValidationStatus AccountStatus { get; set; }
        /// <summary>
        /// Returns whether registration succeeded. The out parameter reports separately whether
        /// both services started, so a caller can tell "registered but services down" from a
        /// registration failure. The services are started even when registration fails.
        /// </summary>
        public bool Register(out bool serviceOK)
        {
            bool success = true;
            serviceOK = true;

            #region Get CustomerGuid

            // The site GUID stored in the database wins. An empty GUID means none is stored yet,
            // so one is either taken from the CustomerGuid property or generated.
            Guid customerGuid = DataBaseUtil.GetSiteGUID();
            if (customerGuid.CompareTo(Guid.Empty) == 0)
            {
                // With no CustomerGuid supplied, a fresh installation ID is generated and returned
                // through the out parameter.
                if (String.IsNullOrEmpty(CustomerGuid))
                {
                    ConfigurationHelper.SetNewInstallationID(out customerGuid);
                }
                else
                {
                    // CustomerGuid must be a valid GUID string. This runs outside any try, so a
                    // malformed value throws out of Register.
                    customerGuid = new Guid(CustomerGuid);
                    ConfigurationHelper.SetInstallationID(customerGuid);
                }
            }
            #endregion Get CustomerGuid

            #region Save URL to MWExpertSyste.exe.config
            if (NeedToSaveUrlToConfigFile)
            {
                // The result of this save only affects LastError and the log. The success variable
                // is reassigned by the registration step below, so a failed save does not by
                // itself make Register return false.
                success = SaveUrlsToMWExpertSystemConfigFile(SCMessagingUrl, SCUrl);
            }

            if (!success)
            {
                LastError = String.Format(_resourceManager.GetString("IDS_FailedToSaveSCMessagingURL"));
                SetupLog.Fatal(LastError);
                SetupLog.Fatal("Failed to save " + SCMessagingUrl);
                SetupLog.Fatal("Failed to save " + SCUrl);
            }
            #endregion Save URL to MWExpertSyste.exe.config

            // The "Registered" config value decides the path. An empty value counts as not
            // registered, so a fresh install goes to RegisterEmptyOMSite.
            if (!IsRegistered)
            {
                SetupLog.Info(String.Format("Register a new site {0}", customerGuid));
                success = RegisterEmptyOMSite();
            }
            else
            {
                SetupLog.Info(String.Format("Re-register site {0}", customerGuid));
                // The re-registration path can also restart the services, depending on
                // NeedToRestartService and NeedToSaveUrlToConfigFile.
                success = SilentRegisterOMWithHandleOMService();
            }

            #region Start services
            if (!success)
            {
                // Messages accumulate with a newline between them. For example, a URL-save failure
                // followed by a registration failure gives two lines in LastError.
                if (!String.IsNullOrEmpty(LastError))
                {
                    LastError += Environment.NewLine;
                }
                LastError += String.Format(_resourceManager.GetString("IDS_FailedToRegister"), "MIDALIN Managed Workplace 11.2.0 - Onsite Manager");
                SetupLog.Fatal(LastError);
            }
            string expertSystemError;
            // This start runs whatever the registration result was. It is needed because
            // RegisterEmptyOMSite's fallback stops both services after a retry.
            if (!Midalin.MW.Install.Business.SetupHelper.StartService("MWExpertSystem", out expertSystemError))
            {
                serviceOK = false;
                if (!String.IsNullOrEmpty(LastError))
                {
                    LastError += Environment.NewLine;
                }
                LastError += String.Format(_resourceManager.GetString("IDS_UnableToStartService"), "MWExpertSystem", expertSystemError);
                SetupLog.Fatal(LastError);
            }
            string networkServiceError;
            // Each service gets its own error message, so if both fail to start, LastError holds
            // two lines naming each service and its error.
            if (!Midalin.MW.Install.Business.SetupHelper.StartService("OMNetworkService", out networkServiceError))
            {
                serviceOK = false;
                if (!String.IsNullOrEmpty(LastError))
                {
                    LastError += Environment.NewLine;
                }
                LastError += String.Format(_resourceManager.GetString("IDS_UnableToStartService"), "OMNetworkService", networkServiceError);
                SetupLog.Fatal(LastError);
            }
            #endregion Start services

            return success;
        }
        /// <summary>
        /// Re-registers first, then restarts the services only when a new URL was saved or a
        /// restart was requested. The services only read the URLs when they start.
        /// </summary>
        public bool SilentRegisterOMWithHandleOMService()
        {
            bool registerSucceeded = ReRegisterSite();

            if (this.NeedToRestartService || this.NeedToSaveUrlToConfigFile)
            {
                // ReStartOMServices is called before the && so the restart happens even when
                // re-registration failed. Putting registerSucceeded first would skip it by
                // short-circuit.
                registerSucceeded = ReStartOMServices() && registerSucceeded;
            }

            return registerSucceeded;
        }

        /// <summary>
        /// Stops both services and starts them again. Errors from stopping are ignored, because the
        /// same error variable is overwritten by the start calls that follow.
        /// </summary>
        public bool ReStartOMServices()
        {
            bool restartServiceSucceeded = true;
            string error;

            Midalin.MW.Install.Business.SetupHelper.StopService("MWExpertSystem", out error);
            Midalin.MW.Install.Business.SetupHelper.StopService("OMNetworkService", out error);

            if (!Midalin.MW.Install.Business.SetupHelper.StartService("MWExpertSystem", out error))
            {
                restartServiceSucceeded = false;
                // On the first failure LastError is replaced, not appended to, so any earlier text
                // is dropped here. A "please start manually" hint follows the error.
                LastError = String.Format(_resourceManager.GetString("IDS_UnableToStartService"), "MWExpertSystem", error);
                LastError += Environment.NewLine;
                LastError += String.Format(_resourceManager.GetString("IDS_PleaseStartServiceManually"), "MWExpertSystem");
                SetupLog.Fatal(LastError);
            }

            if (!Midalin.MW.Install.Business.SetupHelper.StartService("OMNetworkService", out error))
            {
                // When the first service also failed, a blank line separates the two services'
                // messages.
                if (!String.IsNullOrEmpty(LastError))
                {
                    LastError += Environment.NewLine;
                    LastError += Environment.NewLine;
                }
                restartServiceSucceeded = false;
                LastError += String.Format(_resourceManager.GetString("IDS_UnableToStartService"), "OMNetworkService", error);
                LastError += Environment.NewLine;
                LastError += String.Format(_resourceManager.GetString("IDS_PleaseStartServiceManually"), "OMNetworkService");
                SetupLog.Fatal(LastError);
            }

            return restartServiceSucceeded;
        }

        /// <summary>
        /// Sends a repeat registration for a site that is already registered. Returns false if the
        /// product's registry key is missing, the response is null or unsuccessful, or any step
        /// throws. Every outcome except the early registry return writes the result to the
        /// "Registered" config value.
        /// </summary>
        public bool ReRegisterSite()
        {
            bool success = true;

            #region Check Registry Entries
            // The key is only checked for existence and then closed. Its absence means the product
            // was not installed, so the method returns before touching config, which is why the
            // finally below does not run for this case.
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager"), false);
            if (regKey == null)
            {
                SetupLog.Fatal("SilentRegisterOM() - The Onsite Manager does not appear to have been properly installed.");
                success = false;
                return success;
            }
            regKey.Close();
            #endregion Check Registry Entries

            try
            {
                // The installation ID from config becomes both the agent GUID and the customer
                // GUID further down. An empty or malformed value makes the Guid constructor throw,
                // and the catch below turns that into failure.
                string installationID = OMCommonDataProvider.GetValueFromMWConfig("InstallationID");

                #region Get MachinesGuid from OM Registry Key
                // The machine GUID is read from the registry, or created here when absent. It is
                // written back to the registry only if the Service Center accepts the
                // registration.
                string machineGuid = Utils.GetMachineGuidFromRegistry();
                if (string.IsNullOrEmpty(machineGuid))
                {
                    // There is no Guid stored in the registry, we need to create one.
                    machineGuid = System.Guid.NewGuid().ToString();
                }
                #endregion Get MachinesGuid from OM Registry Key

                #region Calculating the proper value for attributes

                string strOperationSystemVersion = String.Empty;
                // A failure to read the OS version is only a warning, and the version is then sent
                // as an empty string.
                try
                {
                    strOperationSystemVersion = Environment.OSVersion.Version.ToString();
                    SetupLog.Info("OS Version: " + strOperationSystemVersion);
                }
                catch (Exception ex)
                {
                    SetupLog.Warn("OS Version() Exception:" + Environment.NewLine + ex.ToString());
                }
                Configurator cfg = new Configurator();
                string strMWExpertSystemPort = cfg.GetKey("MW/General", "RemotingPort");
                // A missing RemotingPort setting gives port 0. A non-numeric value makes Convert
                // throw, and the outer catch ends the re-registration.
                int intMWExpertSystemPort = String.IsNullOrEmpty(strMWExpertSystemPort) ? 0 : Convert.ToInt32(strMWExpertSystemPort);
                string ip = @"127.0.0.1";

                // Sets the certificate callback for the whole process, not just this proxy, so
                // every later HTTPS call in this installer uses the same validation.
                ServicePointManager.ServerCertificateValidationCallback
                    = new System.Net.Security.RemoteCertificateValidationCallback
                    (ConfigurationHelper.ValidateServerCertificate);

                // Address and contact fields are sent empty. The agent IP is fixed to loopback and
                // VPN ranges are left null, matching the first-registration path.
                OnsiteManager AgentToBeRegistered = new OnsiteManager();
                AgentToBeRegistered.AgentGuid = new Guid(installationID);
                AgentToBeRegistered.CustomerGuid = new Guid(installationID);
                AgentToBeRegistered.City = "";
                AgentToBeRegistered.Country = "";
                AgentToBeRegistered.Company = OmInstallManager.OnsiteManagerDefaultName;
                AgentToBeRegistered.ContactEmail = "";
                AgentToBeRegistered.ContactName = "";
                AgentToBeRegistered.ContactPhone = "";
                AgentToBeRegistered.MWExpertSystemPort = intMWExpertSystemPort;
                AgentToBeRegistered.OMIps = ip;
                AgentToBeRegistered.OMVpnRanges = null;
                AgentToBeRegistered.OSVersion = strOperationSystemVersion;
                AgentToBeRegistered.PoBox = "";
                AgentToBeRegistered.PostalCode = "";
                AgentToBeRegistered.Province = "";
                AgentToBeRegistered.Street = "";
                AgentToBeRegistered.TimeOnAgent = DateTime.UtcNow;
                AgentToBeRegistered.VarCode = VarDomain;
                AgentToBeRegistered.Version = Utils.GetInstalledOMProductVersion().ToString();
                AgentToBeRegistered.UltraVncVersion = ComponentUltraVnc.GetUltraVncVersion();

                AgentToBeRegistered.InstallMachineName = Environment.MachineName;
                AgentToBeRegistered.InstallMachineGuid = new Guid(machineGuid);

                SetupAdminProxy wcfProxy = new SetupAdminProxy(SCMessagingUrl);
                IOMInstallerServiceV8 installerService = wcfProxy.GetInstallerService();
                // Three outcomes follow: an explicit failure, a success, or a null response. Each
                // of the two failure cases sets LastError its own way.
                SCRegistrationResponse registrationResponse = installerService.ReRegisterAgent(AgentToBeRegistered);
                if (registrationResponse != null && !registrationResponse.Success)
                {
                    // SaveRegistrationError sets LastError from the response's error messages as
                    // well as logging them.
                    SaveRegistrationError(registrationResponse.ErrorMessages);
                    SetupLog.Fatal("ReRegisterSite() failed.");
                    success = false;
                }
                else
                {
                    if (registrationResponse != null && registrationResponse.Success)
                    {
                        // The hosted flag comes only from a successful response, so if
                        // registration fails IsHosted keeps the value the caller set.
                        this.isHosted = registrationResponse.IsHosted;

                        SetupLog.Info("Silent registration succeeded!");

                        // Upgrade handling of the service account catches and logs its own
                        // exceptions, so it cannot turn a successful registration into a failure.
                        OMUpgradeHandleMWServiceAccount();

                        SetupHelper.WriteRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install", "MachineGuid", machineGuid);
                        SetupLog.Info(String.Format("Machine Guid ({0}) saved to Registry.", machineGuid));

                        // Runs the post-registration work, which includes settings upload, config
                        // writes and the optional install report. Its exceptions fall into the
                        // catch below and mark the re-registration as failed.
                        RaiseRegistrationSucceededEvent(MWServiceUserName, MWServicePassword);

                        //After site registered, we may need to modiy Expect100Continue settings
                        HandleExpect100ContinueConfigSetting();
                    }
                    else
                    {
                        this.LastError = "ReRegisterSite could not get response.";

                        success = false;
                        SetupLog.Fatal("ReRegisterSite() SCWebService.ReRegisterSite() return null. ");
                    }
                }

                #endregion Call SC web service
            }
            catch (Exception ex)
            {
                this.LastError = "ReRegisterSite - exception occurred.";

                success = false;
                SetupLog.Fatal("ReRegisterSite() Exception:" + Environment.NewLine + ex.ToString());
            }
            finally
            {
                // Always writes "true" or "false" (lower-cased) so that IsRegistered can parse it
                // on the next run. A failed re-registration therefore makes the next run register
                // as a new site.
                ConfigurationHelper.UpdateMWConfig("Registered", success.ToString().ToLower());
            }

            return success;
        }

        private ScWebServicesWse scWebService;
        /// <summary>
        /// Every get builds a new client with a five-minute timeout (300000 ms), WSE policy and a
        /// username token. Its URL comes from the primary ServiceCenterURL config key, not from
        /// SCUrl, and its proxy from the saved proxy settings. The field only holds the most recent
        /// instance.
        /// </summary>
        public ScWebServicesWse SCWebService
        {
            get
            {
                Configurator cfg = new Configurator();
                scWebService = new ScWebServicesWse();
                scWebService.Timeout = 300000;
                scWebService.SetPolicy(Midalin.MW.OM.Business.Common.SCCommunication.WseSecurityProvider.GetPolicy());
                scWebService.SetClientCredential<Microsoft.Web.Services3.Security.Tokens.UsernameToken>(Midalin.MW.OM.Business.Common.SCCommunication.WseSecurityProvider.GetToken());
                scWebService.Url = cfg.GetKey("MW/Primary", "ServiceCenterURL");

                // use proxy configuration settings
                ProxyConfiguration pc = new ProxyConfiguration();
                pc.LoadSettings();
                scWebService.Proxy = pc.BuildDefaultWebProxy();

                return scWebService;
            }
        }

        /// <summary>
        /// Returns false when the "Registered" value is empty. Any other value goes through
        /// Convert.ToBoolean, so "true" or "false" in any letter case parse, and other text throws.
        /// </summary>
        private bool IsRegistered
        {
            get
            {
                string value = OMCommonDataProvider.GetValueFromMWConfig("Registered");
                if (String.IsNullOrEmpty(value))
                {
                    return false;
                }
                return Convert.ToBoolean(value);
            }
        }

        /// <summary>
        /// First registration of a site. It uses the database site GUID or a newly generated one,
        /// sends RegisterAgent, and retries once with a new installation ID if the Service Center
        /// rejects a duplicate. The result is written to "Registered" in every case.
        /// </summary>
        private bool RegisterEmptyOMSite()
        {
            bool registerSucceeded = false;

            try
            {
                #region Calculating the proper value for attributes

                Version omVersion = Utils.GetInstalledOMProductVersion();
                SetupLog.Info("Current Onsite Manager Version: " + omVersion.ToString());


                string strOperationSystemVersion = Environment.OSVersion.Version.ToString();
                SetupLog.Info("OS Version: " + strOperationSystemVersion);

                Configurator cfg = new Configurator();

                string valueString = cfg.GetKey("MW/General", "RemotingPort");
                int intRemotingPort = string.IsNullOrEmpty(valueString) ? 0 : Convert.ToInt32(valueString);

                string ip = @"127.0.0.1";
                // The installation ID is looked up again here rather than passed in from Register.
                // A GUID already saved by Register is found again, so both steps use the same ID.
                Guid installationID = DataBaseUtil.GetSiteGUID();

                if (installationID.CompareTo(Guid.Empty) == 0)
                {
                    ConfigurationHelper.SetNewInstallationID(out installationID);
                }

                #region Get MachinesGuid from OM Registry Key
                Guid machineGuid = Guid.Empty;

                // The machine GUID is chosen in order: the registry value first, then the
                // installer's MachineGuid, then a new GUID if both are empty.
                string strMachineGuid = Utils.GetMachineGuidFromRegistry();
                if (string.IsNullOrEmpty(strMachineGuid))
                {
                    machineGuid = OmInstallManager.MachineGuid;
                    if (machineGuid.CompareTo(Guid.Empty) == 0)
                    {
                        //creatinga new Guid for machine identified
                        machineGuid = Guid.NewGuid();
                    }
                }
                else
                {
                    machineGuid = new Guid(strMachineGuid);
                }
                #endregion Get MachinesGuid from OM Registry Key

                #endregion Calculating the proper value for attributes

                #region Call SC web service

                ServicePointManager.ServerCertificateValidationCallback
                    = new System.Net.Security.RemoteCertificateValidationCallback
                    (ConfigurationHelper.ValidateServerCertificate);

                SetupAdminProxy wcfProxy = new SetupAdminProxy(SCMessagingUrl);
                IOMInstallerServiceV8 installerService = wcfProxy.GetInstallerService();

                // Holds the concatenated error text returned by SaveRegistrationError, which is
                // also used to spot the rejection case below.
                string message = "";

                OnsiteManager AgentToBeRegistered = new OnsiteManager();
                AgentToBeRegistered.AgentGuid = installationID;
                AgentToBeRegistered.CustomerGuid = installationID;
                AgentToBeRegistered.City = "";
                AgentToBeRegistered.Country = "";
                AgentToBeRegistered.Company = OmInstallManager.OnsiteManagerDefaultName;
                AgentToBeRegistered.ContactEmail = "";
                AgentToBeRegistered.ContactName = "";
                AgentToBeRegistered.ContactPhone = "";
                AgentToBeRegistered.MWExpertSystemPort = intRemotingPort;
                AgentToBeRegistered.OMIps = ip;

                // We are not sending OM VPN ranges. At this point OMCS will be null
                // because OM database does not have the local administrator user.
                // When RA launher is started, the first OM VPN ranges are sent to OMCS.
                AgentToBeRegistered.OMVpnRanges = null;
                AgentToBeRegistered.OSVersion = strOperationSystemVersion;
                AgentToBeRegistered.PoBox = "";
                AgentToBeRegistered.PostalCode = "";
                AgentToBeRegistered.Province = "";
                AgentToBeRegistered.Street = "";
                AgentToBeRegistered.TimeOnAgent = DateTime.UtcNow;
                AgentToBeRegistered.VarCode = VarDomain;
                AgentToBeRegistered.Version = omVersion.ToString();
                AgentToBeRegistered.UltraVncVersion = ComponentUltraVnc.GetUltraVncVersion();

                AgentToBeRegistered.InstallMachineName = Environment.MachineName;
                AgentToBeRegistered.InstallMachineGuid = machineGuid;

                // RegisterAgent is the first-time call; ReRegisterSite uses ReRegisterAgent
                // instead.
                SCRegistrationResponse registrationResponse = installerService.RegisterAgent(AgentToBeRegistered);
                if (!registrationResponse.Success)
                {
                    message = SaveRegistrationError(registrationResponse.ErrorMessages);
                    SetupLog.Fatal("RegisterEmptyOMSite()failed.");

                    #region fallback
                    // A rejection is recognised by the text "OMRejectedException" anywhere in the
                    // joined error messages. The retry happens only once, with a newly generated
                    // installation ID.
                    if (message.Contains("OMRejectedException"))
                    {
                        // 8526: Same installation ID is being used on multiple sites
                        // In this case [Generate a new installation ID automatically] should be done
                        ConfigurationHelper.SetNewInstallationID(out installationID);

                        AgentToBeRegistered.AgentGuid = installationID;
                        AgentToBeRegistered.CustomerGuid = installationID;
                        SetupLog.Warn(String.Format("OMRejectedException generate a new CustomerGuid/InstallationID {0} and register again.", installationID));

                        // The retry reuses the same agent record, changing only the two GUIDs.
                        registrationResponse = installerService.RegisterAgent(AgentToBeRegistered);
                        if (!registrationResponse.Success)
                        {
                            message = SaveRegistrationError(registrationResponse.ErrorMessages);
                            SetupLog.Fatal("Register rejected site failed.");
                        }
                        else
                        {
                            #region stop services
                            // After a successful retry both services are stopped, so they come
                            // back up with the new installation ID when Register starts them
                            // afterwards. Stop errors are only logged as warnings.
                            string error;
                            Midalin.MW.Install.Business.SetupHelper.StopService("MWExpertSystem", out error);
                            if (!String.IsNullOrEmpty(error))
                            {
                                SetupLog.Warn(String.Format("Failed to stop {0} Error: {1}",
                                    "MWExpertSystem", error));
                            }

                            Midalin.MW.Install.Business.SetupHelper.StopService("OMNetworkService", out error);
                            if (!String.IsNullOrEmpty(error))
                            {
                                SetupLog.Warn(String.Format("Failed to stop {0} Error: {1}",
                                    "OMNetworkService", error));
                            }
                            #endregion stop servies
                        }
                    }
                    #endregion fallback
                }

                // This checks whichever response is current, the first one or the retry. On
                // failure LastError is set to the raw joined error text, replacing the formatted
                // message that SaveRegistrationError put there.
                if (!registrationResponse.Success)
                {
                    LastError = message;
                    registerSucceeded = false;
                }
                else
                {
                    registerSucceeded = true;

                    // The machine GUID is stored only after acceptance, so a later run through
                    // ReRegisterSite reads the same value back.
                    SetupHelper.WriteRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install", "MachineGuid", machineGuid.ToString());
                    SetupLog.Info(String.Format("Machine Guid ({0}) saved to Registry.", machineGuid.ToString()));

                    SetupLog.Info("Registration succeeded!");

                    RaiseRegistrationSucceededEvent(MWServiceUserName, MWServicePassword);

                    //After site registered, we may need to modiy Expect100Continue settings
                    HandleExpect100ContinueConfigSetting();
                }

                #endregion Call SC web service
            }
            catch (Exception ex)
            {
                registerSucceeded = false;
                // Any exception, including a null response or a malformed RemotingPort, ends here
                // with a formatted message that includes the exception text.
                LastError = String.Format(_resourceManager.GetString("IDS_FailedToRegisterWithError"), "MIDALIN Managed Workplace 11.2.0 - Onsite Manager", ex.Message);
                SetupLog.Fatal("Error occurred while trying to register Onsite Manager: " + ex.ToString());
            }
            finally
            {
                ConfigurationHelper.UpdateMWConfig("Registered", registerSucceeded.ToString().ToLower());
            }

            return registerSucceeded;
        }

        /// <summary>
        /// Brings the service account's rights up to date during a repeat registration. It does
        /// nothing when no account name is stored. Every failure is logged and swallowed.
        /// </summary>
        private void OMUpgradeHandleMWServiceAccount()
        {
            try
            {
                string serviceAccountUsername = MWServiceAccount.GetServiceAccountUserName();
                if (!string.IsNullOrEmpty(serviceAccountUsername))
                {
                    // strip the domain from the account name
                    string userName = MWServiceAccount.GetAccountNameNoDomain(serviceAccountUsername);
                    // Logon rights are granted to the account name without its domain part, while
                    // the terminal-server and welcome-screen steps below use the full stored name.
                    MWServiceAccount.AddLogonRights(userName);

                    //no need to handle these for appliance
                    if (!OMHelpers.IsOML())
                    {
                        string theMessage = "";
                        //handling of terminal service and AD needed only for non-workstation, also not for appliance
                        if (!OSVersionHelper.IsWorkStation(out theMessage))
                        {
                            // The terminal-server logon setting is changed only when the machine
                            // is not a workstation and is joined to a domain. A failure is only
                            // logged as a warning.
                            string domainRole = "";
                            //need to do only if OM is in a domain
                            bool isInDomain = OMEnvironment.IsPartOfDomain(ref domainRole, out theMessage);
                            if (isInDomain && !OMEnvironment.UncheckDenyLogonTerminalServer(
                                serviceAccountUsername, out theMessage))
                            {
                                SetupLog.Warn(theMessage);
                            }
                        }

                        // only hide for non-appliance install
                        // for appliance it is better to not log logon events at all
                        if (!OMEnvironment.HideMWServiceFromWindowsWelcomeScreen
                            (serviceAccountUsername, out theMessage))
                        {
                            SetupLog.Warn(theMessage);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetupLog.Fatal("OMUpgradeHandleMWServiceAccount() Exception:" + Environment.NewLine + ex.ToString());
            }

        }

        /// <summary>
        /// When the Service Center rejects Expect: 100-continue, this turns the header off for this
        /// process and in both services' configuration, then stops and starts both services so they
        /// pick up the change. Start failures are only logged.
        /// </summary>
        private void HandleExpect100ContinueConfigSetting()
        {
            bool result = NeedToModifyExpect100Continue(DataBaseUtil.GetSiteGUID(), SCMessagingUrl);
            if (result)
            {
                System.Net.ServicePointManager.Expect100Continue = false;
                OMHelper.ModifyExpect100ContinueForMWExpertSystem(false);
                OMHelper.ModifyExpect100ContinueForOMNetworkService(false);

                //restart services after modify Expect100Continue settings
                string error;
                // A service is stopped only if it is running, but both are then started
                // regardless.
                if (Midalin.MW.Install.Business.SetupHelper.IsServiceStarted("MWExpertSystem"))
                {
                    Midalin.MW.Install.Business.SetupHelper.StopService("MWExpertSystem", out error);
                }
                if (Midalin.MW.Install.Business.SetupHelper.IsServiceStarted("OMNetworkService"))
                {
                    Midalin.MW.Install.Business.SetupHelper.StopService("OMNetworkService", out error);
                }

                if (!Midalin.MW.Install.Business.SetupHelper.StartService("MWExpertSystem", out error))
                {
                    SetupLog.Fatal("Unable to start Windows service MWExpertSystem");
                    SetupLog.Fatal(error);
                }

                if (!Midalin.MW.Install.Business.SetupHelper.StartService("OMNetworkService", out error))
                {
                    SetupLog.Fatal("Unable to start Windows service OMNetworkService");
                    SetupLog.Fatal(error);
                }
            }
        }
        #region Event - Registration Succeeded
        /// <summary>
        /// Runs the work that follows an accepted registration, in order: registry run keys, the
        /// settings upload, the service account name, config values, and the optional
        /// install-status report. Only the UseGlobalSettings read can throw out of it, because the
        /// other steps catch their own exceptions.
        /// </summary>
        private void RaiseRegistrationSucceededEvent(string strServiceAccountUsername, string strServiceAccountPassword)
        {
            // [8320]ONSITE: Installing OM setup.exe while RA launcher is installed, 
            // RA launcher has no sound for incoming connections
            // so we need to ertart the RemoteAccessLauncher process
            SetRunKeyForRemoteAccessLauncher();

            #region delete ConfigureMWOM run key for appliance
            DeleteRunKeyForApplianceInstall();
            #endregion delete ConfigureMWOM run key for appliance

            // The settings upload swallows its own errors, so a failed upload does not stop the
            // config writes below.
            SendOMSettingsToSC(strServiceAccountUsername, strServiceAccountPassword);

            // A supplied account name always overwrites ObjectName. With none supplied,
            // "MWService" is written only when ObjectName is still empty, so an existing value is
            // kept.
            if (!String.IsNullOrEmpty(strServiceAccountUsername))
            {
                Utils.WriteRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install", "ObjectName", strServiceAccountUsername);
            }
            else
            {
                string objectName = Utils.ReadRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install", "ObjectName");
                if (String.IsNullOrEmpty(objectName))
                {
                    Utils.WriteRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install", "ObjectName", "MWService");
                }
            }

            // The installation ID is copied into the CustomerGuid setting, so after registration
            // both entries hold the same GUID.
            string installationID = OMCommonDataProvider.GetValueFromMWConfig("InstallationID");
            ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.CustomerGuid, installationID);
            ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.SCMessagingURL, SCMessagingUrl);
            ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.VarDomainName, VarDomain);
            ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.HostedInstall, IsHosted.ToString().ToLower());

            ConfigurationHelper.SetInstallType(false);
            //update Use Global Setting MWConfig value with runtime value
            ConfigurationHelper.UpdateMWConfig(DataBaseUtil.UseGlobalSettings, UseGlobalSettings.ToString());

            if (this.SendInstallationInfoToSC)
            {
                SendInstallInfoToSC();
            }
        }

        /// <summary>
        /// Cached Service Center info. It is fetched on the first read of UseGlobalSettings and
        /// reused for the life of this object.
        /// </summary>
        SCInfo scInfo;
        /// <summary>
        /// Starts true and is only ever set to false, so a single host mismatch sticks for this
        /// instance.
        /// </summary>
        bool bUseGlobalSettings = true;
        /// <summary>
        /// True while the Service Center's own messaging URL and SCMessagingUrl point at the same
        /// host. Host names are compared ignoring case, and scheme, port and path are not compared.
        /// </summary>
        public bool UseGlobalSettings
        {
            get
            {
                #region Get SCInfo from SC
                if (scInfo == null)
                {
                    SetupAdminProxy wcfProxy = new SetupAdminProxy(SCMessagingUrl);
                    scInfo = wcfProxy.GetInstallerService().GetSCInfo();
                }
                Uri scScurl = new Uri(scInfo.SCMessagingUrl);
                Uri omScurl = new Uri(SCMessagingUrl);
                string scHost = scScurl.Host;
                string omHost = omScurl.Host;
                if (!scHost.Equals(omHost, StringComparison.OrdinalIgnoreCase))
                {
                    bUseGlobalSettings = false;
                }
                #endregion

                return bUseGlobalSettings;
            }
        }
        /// <summary>
        /// Joins the messages with no separator, so ["A", "B"] gives "AB". It sets a formatted
        /// LastError, logs it and returns the joined text. A null array throws in the foreach.
        /// </summary>
        private string SaveRegistrationError(string[] errors)
        {
            string error = String.Empty;
            foreach (string errorItem in errors)
            {
                error += errorItem;
            }

            LastError = String.Format(_resourceManager.GetString("IDS_FailedToRegisterWithError"), "MIDALIN Managed Workplace 11.2.0 - Onsite Manager", error);
            SetupLog.Fatal("Unable to register with the Service Center - ErrorMessage: " + error);

            return error;
        }

        /// <summary>
        /// Writes both URLs to the MWExpertSystem config. Returns false if either write fails. A
        /// URL that fails the reachability check is still saved, and the failure is only logged.
        /// </summary>
        private bool SaveUrlsToMWExpertSystemConfigFile(string scMessagingURL, string scURL)
        {
            bool success = true;
            SetupLog.Info(String.Format("Saving URL settings to  MWExpertSystem.exe.config file."));

            string errMessage;
            // The template takes {0} for the connection error and {1} for the URL. It is used only
            // as log text here.
            string message = "Unable to connect to the URL with error: {0}" + Environment.NewLine
                + Environment.NewLine;
            message += "Do you wish to continue with the following URL?" + Environment.NewLine;
            message += "{1}" + Environment.NewLine + Environment.NewLine;
            message += "Click Yes to continue with the URL setting.";

            //FOr E39727, OM Setup shall only record the error message instead of prompt to end user
            if (!OMHelper.IsURLValid(scURL, out errMessage))
            {
                SetupLog.Fatal(String.Format(message, errMessage, scURL));
            }

            // The result of the first save seeds the return value. The second save can only lower
            // it to false, never raise it back to true.
            success = ConfigurationHelper.SaveSCURLToMWExpertSystemConfig(scURL, out errMessage);
            if (!success)
            {
                SetupLog.Fatal(String.Format("Failed to save Service Center URL {0} to MWExpertSystem configuration file. ",
                    scURL));
            }

            //FOr E39727, OM Setup shall only record the error message instead of prompt to end user
            if (!OMHelper.IsURLValid(scMessagingURL, out errMessage))
            {
                SetupLog.Fatal(String.Format(message, errMessage, scMessagingURL));
            }

            if (!ConfigurationHelper.SaveSCMessagingURLToMWExpertSystemConfig(scMessagingURL, out errMessage))
            {
                success = false;
                SetupLog.Fatal(String.Format("Failed to save SSMessaging URL {0}  to MWExpertSystem configuration file. ",
                    scMessagingURL));
            }

            return success;
        }

        /// <summary>
        /// Builds an install-status DataSet and reports it through the WSE client. Every failure,
        /// including a missing or malformed product code, is logged and not returned to the caller.
        /// </summary>
        private void SendInstallInfoToSC()
        {
            // This only logs the account name. The credentials themselves went to the Service
            // Center earlier, in SendOMSettingsToSC.
            if (!string.IsNullOrEmpty(MWServiceUserName) && !string.IsNullOrEmpty(MWServicePassword))
            {
                SetupLog.Info("MWService account " + MWServiceUserName + " has been sent to Service Center");
            }

            bool success = true;

            Version installerVersion = Utils.GetInstalledOMProductVersion();
            SetupLog.Info("Sending " + installerVersion.ToString() + " installation version information to Service Center");

            try
            {
                string error;
                Guid siteGuid = DataBaseUtil.GetSiteGUID();
                Guid productCode = Guid.Empty;
                // A configured template GUID wins. Otherwise the registry ProductCode is used, and
                // an empty or malformed value makes the Guid constructor throw into the catch
                // below.
                string strTemplateGuid = OMCommonDataProvider.GetValueFromMWConfig(MWSettingEntryString.TemplateGuid_Setup);
                if (string.IsNullOrEmpty(strTemplateGuid))
                {
                    string strGuid = Utils.ReadRegistryValue("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install", "ProductCode");
                    productCode = new Guid(strGuid);
                    SetupLog.Info("Using ProductCode as TemplateGuid: " + strGuid);
                }
                else
                {
                    productCode = new Guid(strTemplateGuid);
                }
                string sqlVersion = DataBaseUtil.GetSQLServerVersion();

                string omConnectionString = OmConfigurator.GetConnectionString();
                bool sqliCurrentlyLocalToOnsiteManager = Utils.IsSQLServerLocal(omConnectionString, Environment.MachineName, Utils.GetThisMachineIp());
                //40825: Onsite installer sets port to 0 in logfile
                string remoteAccessWcfPort = "";

                // Install status basis:
                string installResultMessage = String.Empty;
                OMInstallStatus installStatus = OMInstallStatus.InstallSucceeded;

                #region Check if a reboot is needed
                // Without NeedToReboot the status stays InstallSucceeded with an empty message.
                // With it, the status is RestartPending unless HandleRebootPendingKey reports a
                // restart since the saved boot time, in which case it goes back to
                // InstallSucceeded while keeping the reboot message.
                if (NeedToReboot)
                {
                    installStatus = OMInstallStatus.RestartPending;
                    installResultMessage = "Install succeeded but a reboot is required.";

                    bool isRebootNeeded = HandleRebootPendingKey();
                    if (isRebootNeeded)
                    {
                        installStatus = OMInstallStatus.InstallSucceeded;
                    }
                }
                #endregion Check if a reboot is needed

                // The port is sent as an empty string. A null DataSet signals failure, with the
                // reason in error.
                DataSet installInfoDataSet = ConfigurationHelper.GetInstallStatusDataSet(siteGuid, productCode,
                    installerVersion.ToString(), installStatus,
                    installResultMessage, sqlVersion, true,
                    remoteAccessWcfPort, "MIDALIN Managed Workplace 11.2.0 - Onsite Manager", out error,
                    InstallPackageErrorCode.NoError, "");

                if (installInfoDataSet != null)
                {
                    // Needed because of potential self-signed certificate in IIS.
                    ServicePointManager.ServerCertificateValidationCallback
                        = new System.Net.Security.RemoteCertificateValidationCallback
                        (ConfigurationHelper.ValidateServerCertificate);

                    success = SCWebService.ReportOMInstallResult(installInfoDataSet, out error);

                    if (!success)
                    {
                        SetupLog.Fatal("ReportOMInstallResult() failed: " + error);
                    }
                }
                else
                {
                    SetupLog.Fatal("GetInstallStatusDataSet() failed: " + error);
                    success = false;
                }
            }
            catch (Exception ex)
            {
                success = false;
                SetupLog.Fatal("SendInstallInfoToSC() Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// Uploads the current settings, including the given service account details, under the
        /// installation ID from config. Errors are logged and swallowed.
        /// </summary>
        private void SendOMSettingsToSC(string serviceUserName, string servicePassword)
        {
            try
            {
                string installationID = OMCommonDataProvider.GetValueFromMWConfig("InstallationID");
                DataSet configDataSet = OMConfigurationUtil.GetOMSettings(serviceUserName, servicePassword);

                // Needed because of potential self-signed certificate in IIS.
                ServicePointManager.ServerCertificateValidationCallback
                    = new System.Net.Security.RemoteCertificateValidationCallback
                    (ConfigurationHelper.ValidateServerCertificate);

                SCWebService.PostOMSettings(new Guid(installationID), configDataSet);
            }
            catch (Exception ex)
            {
                SetupLog.Fatal("Error sending OM settings to SC. Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Removes the ConfigureMWOM value from the machine Run key. DeleteValue throws when the
        /// value is absent, and the empty catch swallows that, so a missing value is silently
        /// skipped.
        /// </summary>
        private void DeleteRunKeyForApplianceInstall()
        {
            string strRegRunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";

            RegistryKey regKeyRun = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode(strRegRunKey), true);
            if (regKeyRun != null)
            {
                try
                {
                    regKeyRun.DeleteValue("ConfigureMWOM");
                    SetupLog.Info("Deleted Run key ConfigureMWOM.");
                }
                catch
                {
                }
                regKeyRun.Close();
            }
            else
            {
                SetupLog.Warn("DeleteRunKeyForApplianceInstall() - Could not find key " + strRegRunKey);
            }
        }

        /// <summary>
        /// Schedules the installer to run once at the next logon with the argument
        /// OMNewInstallAfterReboot. With install path P, the value is
        /// "\"P\Bin\MWInstallManager.exe\" OMNewInstallAfterReboot", with quotes around the path so
        /// spaces survive.
        /// </summary>
        public static void SetRunOnceKey_OMNewInstallAfterReboot()
        {
            string strRegRunOnceKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce";

            // Opened without the 64-bit redirection helper, just like the RunOnce read in
            // HandleRebootPendingKey, so both touch the same key.
            RegistryKey regKeyRunOnce = Registry.LocalMachine.OpenSubKey(strRegRunOnceKey, true);
            if (regKeyRunOnce != null)
            {
                try
                {
                    string fullpath = Utils.GetOMInstallPath();
                    fullpath = Path.Combine(fullpath, "Bin");
                    fullpath = Path.Combine(fullpath, "MWInstallManager.exe");


                    string runInNewInstall = "\"" + fullpath + "\" " + "OMNewInstallAfterReboot";

                    regKeyRunOnce.SetValue("OMNewInstallAfterReboot", runInNewInstall);
                    SetupLog.Info("Added RunOnce key OMNewInstallAfterReboot.");
                }
                catch (Exception ex)
                {
                    SetupLog.Fatal(String.Format("SetRunOnceKey_OMNewInstallAfterReboot() Exception: {0}", ex.ToString()));
                }
                regKeyRunOnce.Close();
            }
            else
            {
                SetupLog.Fatal("SetRunOnceKey_OMNewInstallAfterReboot() - Could not find key " + strRegRunOnceKey);
            }
        }

        /// <summary>
        /// Returns true when a restart has happened since the saved boot time, or when the RunOnce
        /// entry exists but no boot time was saved. On the first call, with neither present, it
        /// schedules RunOnce, saves the boot time and returns false. Returning true also clears the
        /// reboot bookkeeping values.
        /// </summary>
        private bool HandleRebootPendingKey()
        {
            bool isRebootNeeded = false;

            #region checking if a reboot is already needed for the operating system.
            RegistryKey regKeyRunOnce = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce", false);
            RegistryKey regKeyOMInstall = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode("SOFTWARE\\QuaveNo\\Managed Workplace\\Onsite Manager\\Install"), true);
            // Read before the try, because the inner catch needs to know whether this value
            // existed so it can delete it.
            object RebootPendingKeyObject = regKeyOMInstall.GetValue(CommonConst.OMNewInstallUI_RebootPending);
            try
            {
                try
                {
                    #region check if a reboot is needed

                    object lastBootUpTimeObject = regKeyOMInstall.GetValue(OMInstallHelper.KeyLastBootUpTime);
                    object RunOnce_OMNewInstallAfterRebootObject = regKeyRunOnce.GetValue("OMNewInstallAfterReboot");

                    // First pass: neither marker exists, so both are created and the method
                    // returns false. A later call can then tell whether the machine has restarted
                    // in between.
                    if (RunOnce_OMNewInstallAfterRebootObject == null && lastBootUpTimeObject == null)
                    {
                        SetRunOnceKey_OMNewInstallAfterReboot();
                        OMInstallHelper.SaveLastBootUpTime();
                    }
                    else
                    {
                        if (lastBootUpTimeObject != null)
                        {
                            // The saved value is compared as a tick count. For example, saved 100
                            // and current 150 means a restart happened, so the result is true,
                            // while a current value of 100 or less leaves it false.
                            long savedLastBootupTime = Convert.ToInt64(lastBootUpTimeObject.ToString());

                            ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                               "root\\CIMV2",
                               "SELECT LastBootUpTime FROM Win32_OperatingSystem WHERE Primary='true'");
                            ManagementObjectCollection queryObjs = searcher.Get();

                            // Only the first result is examined, because both branches break.
                            foreach (ManagementObject queryObj in queryObjs)
                            {
                                DateTime lastBootupTime = ManagementDateTimeConverter.ToDateTime(queryObj.Properties[
                                    OMInstallHelper.KeyLastBootUpTime].Value.ToString());
                                long currentLastBootupTime = lastBootupTime.Ticks;

                                if (currentLastBootupTime <= savedLastBootupTime)
                                    break;

                                isRebootNeeded = true;
                                break;
                            }
                            queryObjs.Dispose();
                            searcher.Dispose();
                        }
                        else
                        {
                            // RunOnce is set but no boot time was saved, and that case is also
                            // treated as a restart having happened.
                            isRebootNeeded = true;
                        }
                    }

                    #endregion check if a reboot is needed

                    #region clean up the registry
                    // The three values are removed only when true is returned, so a false result
                    // leaves the markers in place for the next check.
                    if (isRebootNeeded)
                    {
                        if (RebootPendingKeyObject != null)
                        {
                            regKeyOMInstall.DeleteValue(CommonConst.OMNewInstallUI_RebootPending);
                            SetupLog.Info("HandleRebootPendingKey() - removed OMNewInstallUI_RebootPending key");
                        }

                        if (lastBootUpTimeObject != null)
                        {
                            regKeyOMInstall.DeleteValue(OMInstallHelper.KeyLastBootUpTime);
                            SetupLog.Info("HandleRebootPendingKey() - removed KeyLastBootUpTime key");
                        }

                        object SecondTimeToSetRunOnceKeyObject = regKeyOMInstall.GetValue(CommonConst.SecondTimeToSetRunOnceKey);
                        if (SecondTimeToSetRunOnceKeyObject != null)
                        {
                            regKeyOMInstall.DeleteValue(CommonConst.SecondTimeToSetRunOnceKey);
                            SetupLog.Info("HandleRebootPendingKey() - removed SecondTimeToSetRunOnceKey key");
                        }
                    }
                    #endregion clean up the registry
                }
                catch (Exception ex)
                {
                    SetupLog.Warn("HandleRebootPendingKey() Exception: " + ex);

                    // After any failure only the RebootPending value is cleared, and problems
                    // doing that are logged as well.
                    try
                    {
                        if (regKeyOMInstall != null)
                        {
                            if (RebootPendingKeyObject != null)
                            {
                                regKeyOMInstall.DeleteValue(CommonConst.OMNewInstallUI_RebootPending);
                                SetupLog.Info("HandleRebootPendingKey() - removed OMNewInstallUI_RebootPending key");
                            }
                        }
                    }
                    catch (Exception ex1)
                    {
                        SetupLog.Warn("HandleRebootPendingKey() Exception occurred inside of the catch: " + ex1);
                    }
                }

            }
            finally
            {
                // Both keys are closed on every path, including failures.
                if (regKeyOMInstall != null)
                {
                    regKeyOMInstall.Close();
                }
                if (regKeyRunOnce != null)
                {
                    regKeyRunOnce.Close();
                }
            }
            #endregion checking if a reboot is already needed or not.

            return isRebootNeeded;
        }

        /// <summary>
        /// Registers RemoteAccessLauncher in the machine Run key as
        /// "\"P\bin\RemoteAccessLauncher.exe\" -V" for install path P, so it starts at logon. Each
        /// call overwrites the value.
        /// </summary>
        private void SetRunKeyForRemoteAccessLauncher()
        {
            string strRegRunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";

            RegistryKey regKeyRun = Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode(strRegRunKey), true);
            if (regKeyRun != null)
            {
                try
                {
                    string fullpath = Utils.GetOMInstallPath();
                    fullpath = Path.Combine(fullpath, @"bin\RemoteAccessLauncher.exe");

                    fullpath = "\"" + fullpath + "\"" + " -V";

                    regKeyRun.SetValue("LANRITORRemoteAccessLauncher", fullpath);
                    SetupLog.Info("Created a run key LANRITORRemoteAccessLauncher.");
                }
                catch
                {
                    SetupLog.Fatal("Failed to create a run key - LANRITORRemoteAccessLauncher.");
                }
                regKeyRun.Close();
            }
            else
            {
                SetupLog.Fatal("SetRunKeyForRemoteAccessLauncher() - Could not find key " + strRegRunKey);
            }
        }


        /// <summary>
        /// Joins the IPAddress column into a semicolon list, skipping empty cells. Rows "a", "" and
        /// "b" give "a;b". An empty table gives "".
        /// </summary>
        private string ConstructOmIPsString(DataTable dtIPs)
        {
            StringBuilder sb = new StringBuilder();

            foreach (DataRow dr in dtIPs.Rows)
            {
                string ip = dr["IPAddress"].ToString();

                if (!String.IsNullOrEmpty(ip))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(";");
                    }

                    sb.Append(ip);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Check weather site requires modification of .Net Expect100Continue setting
        /// </summary>
        private bool NeedToModifyExpect100Continue(Guid siteGuid, string scMessagingURL)
        {
            // Stays false unless the Service Center answers with HTTP 417, and the probe is only
            // attempted when a proxy is enabled. With the proxy off this always returns false.
            bool needToModify = false;

            #region call SC web service to get SiteInfo
            SiteInfoToken token = null;
            bool scSupportsDomainAccount = false;

            //For E38754, need to access SC Web Service in order to get SiteInfo
            //use proxy configuration settings
            ProxyConfiguration pc = new ProxyConfiguration();
            pc.LoadSettings();
            IWebProxy proxyForFindServicePoint = null;

            #region Call GetSiteInfo (might fail with 417)
            try
            {
                if (pc.EnableProxy)
                {
                    // Expect100Continue is forced on, both globally and for this URL's service
                    // point, so the probe shows whether the path through the proxy rejects the
                    // header.
                    proxyForFindServicePoint = pc.BuildDefaultWebProxy();
                    ServicePoint serverServicePoint = ServicePointManager.FindServicePoint(scMessagingURL, proxyForFindServicePoint);
                    System.Net.ServicePointManager.Expect100Continue = true;
                    serverServicePoint.Expect100Continue = true;

                    ScWebServicesWse scws = new ScWebServicesWse();
                    scws.Timeout = 300000;
                    scws.SetPolicy(Midalin.MW.OM.Business.Common.SCCommunication.WseSecurityProvider.GetPolicy());
                    scws.SetClientCredential<Microsoft.Web.Services3.Security.Tokens.UsernameToken>(Midalin.MW.OM.Business.Common.SCCommunication.WseSecurityProvider.GetToken());
                    scws.Url = scMessagingURL;
                    scws.Proxy = proxyForFindServicePoint;

                    // The site info and the domain-account flag are not used. The call only serves
                    // to test the connection.
                    scws.GetSiteInfo(siteGuid, out token, out scSupportsDomainAccount);
                }
            }
            catch (WebException webex)
            {
                // if we fail we might get a 417, so deal with it
                if (webex.Status == WebExceptionStatus.ProtocolError)
                {
                    // Only a protocol error carries an HTTP response. Other WebException statuses
                    // fall through and leave the result false.
                    HttpWebResponse response = (HttpWebResponse)webex.Response;
                    if (response.StatusCode == HttpStatusCode.ExpectationFailed)
                    {
                        // expectation failed - the only way to connect to MWExpertSystem
                        // is via HTTP
                        needToModify = true;
                        // The header is turned off immediately for this process and this service
                        // point, so later calls in this run already send without it.
                        System.Net.ServicePointManager.Expect100Continue = false;

                        ServicePoint serverServicePoint = ServicePointManager.FindServicePoint(scMessagingURL, proxyForFindServicePoint);
                        serverServicePoint.Expect100Continue = false;
                    }
                }
            }
            #endregion Call GetSiteInfo
            #endregion call SC web service to get SiteInfo

            return needToModify;
        }

        #endregion Event - Registration Succeeded
    }
}
