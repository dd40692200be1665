/*
 * ConfigureOML registers this machine with the SC through SetupAdminProxy, taking its inputs from
 * the IMWSettingProvider given at construction. Settings such as the SC URLs, VAR domain, hosted
 * flag and customer GUID are read lazily by private properties and cached in fields. SetOMGuid
 * settles the machine GUID, and RegisterOML calls it when needed before sending a DeviceManager
 * record with RegisterAgent or ReRegisterAgent. The outcome is then written to the MW config as
 * Registered, together with the customer GUID.
 */
using System;
using System.Net;
using Midalin.MW.Install.Business;
using Midalin.MW.OM.Business.Common;
using Midalin.MW.OM.DataAccess;
using LANRITOR.Business.Administration.Common;
using LANRITOR.Business.Administration.Common.Install;
using LANRITOR.Common;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;
using LANRITOR.SetupWCFfProxy;
using MWInstallManager.OMInstall;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using LANRITOR.Common.Configuration;

namespace MWInstallManager
{
    /// <summary>
    /// Help to register with Service Center
    /// </summary>
    public class ConfigureOML
    {
        IMWSettingProvider _MWSettingProvider;
        bool? _isUpgrade = null;
        bool? _isHosted = null;
        Guid _customerGuid;
        string _strSCURL = "";
        string _strSCMessagingURL = "";
        string _strVarDomain = "";
        Guid _omGuid = Guid.Empty;

        public ConfigureOML(IMWSettingProvider mwSettingProvider)
        {
            _MWSettingProvider = mwSettingProvider;
        }

        public Guid OMGuid { get; set; }

        /// <summary>
        /// Read once and cached. It is true only when InstallType, trimmed, equals UPGRADE in any
        /// letter case.
        /// </summary>
        bool? IsUpgrade
        {
            get
            {
                if (_isUpgrade == null)
                {
                    string strValue = _MWSettingProvider.GetValue(MWSettingEntryString.InstallType);
                    if (strValue.Trim().ToUpper() == "UPGRADE") 
                        _isUpgrade = true;
                    else
                        _isUpgrade = false;
                }

                return _isUpgrade;
            }
        }

        /// <summary>
        /// Empty values are not cached, so a setting that reads as empty is fetched again on every
        /// access; the same holds for the two properties below.
        /// </summary>
        public string SCURL
        {
            get
            {
                if (string.IsNullOrEmpty(_strSCURL))
                {
                    _strSCURL = _MWSettingProvider.GetValue(MWSettingEntryString.SCURL);
                }

                return _strSCURL;
            }
        }

        string SCMessagingURL
        {
            get
            {
                if (string.IsNullOrEmpty(_strSCMessagingURL))
                {
                    _strSCMessagingURL = _MWSettingProvider.GetValue(MWSettingEntryString.SCMessagingURL);
                }

                return _strSCMessagingURL;
            }
        }

        string VarDomainName
        {
            get
            {
                if (string.IsNullOrEmpty(_strVarDomain))
                {
                    _strVarDomain = _MWSettingProvider.GetValue(MWSettingEntryString.VarDomainName);
                }

                return _strVarDomain;
            }
        }


        /// <summary>
        /// Any value other than "0" after trimming, including an empty string, counts as hosted.
        /// </summary>
        bool? IsHosted
        {
            get
            {
                if (_isHosted == null)
                {
                    string strValue = _MWSettingProvider.GetValue(MWSettingEntryString.HostedInstall);
                    if (strValue.Trim() == "0" )
                        _isHosted = false;
                    else
                        _isHosted = true;
                }

                return _isHosted;
            }
        }



        /// <summary>
        /// Guid.Empty marks the value as not yet read. A setting that is not a valid GUID makes new
        /// Guid throw, and the exception goes to the caller.
        /// </summary>
        Guid CustomerGuid
        {
            get
            {
                if (_customerGuid == Guid.Empty)
                {
                    string strCustomerGuid = _MWSettingProvider.GetValue(MWSettingEntryString.CustomerGuid);
                    _customerGuid = new Guid(strCustomerGuid);
                }

                return _customerGuid;
            }
        }

        /// <summary>
        /// Once _omGuid is set, later calls do nothing. A preset OMGuid wins and is stored as
        /// InstallationID. Otherwise the database site GUID is used, and a new ID is generated and
        /// stored only when that site GUID is empty.
        /// </summary>
        public void SetOMGuid()
        {
            if (_omGuid == Guid.Empty)
            {
                if (OMGuid == Guid.Empty)
                {
                    _omGuid = DataBaseUtil.GetSiteGUID();
                    if (_omGuid == Guid.Empty)
                    {
                        ConfigurationHelper.SetNewInstallationID(out _omGuid);
                    }
                }
                else
                {
                    _omGuid = OMGuid;
                    ConfigurationHelper.SetInstallationID(_omGuid);
                }
            }
        }

        /// <summary>
        /// The messaging URL is saved first. If that fails, the AutoUpdateURL save is skipped and
        /// strOutError holds the first failure.
        /// </summary>
        public bool SaveSCUrl(out string strOutError)
        {
            bool bRetVal = true;
            bRetVal = ConfigurationHelper.SaveSCMessagingURLToMWExpertSystemConfig(SCMessagingURL, out strOutError);
            if (bRetVal)
                bRetVal = ConfigurationHelper.SaveSCURLToMWExpertSystemConfig(SCURL, out strOutError); //engines URL

            return bRetVal;
        }

        /// <summary>
        /// Workstation is kept if the check throws. A non-empty errMsg is logged even when a type
        /// was decided.
        /// </summary>
        public OMLType GetDeviceOsType()
        {
            OMLType deviceOs = OMLType.Workstation;
            try
            {
                string errMsg = string.Empty;
                if (OMEnvironment.IsWorkStation(out errMsg))
                {
                    deviceOs = OMLType.Workstation;
                }
                else
                {
                    deviceOs = OMLType.Server;
                }

                if (errMsg.Length > 0)
                {
                    SetupLog.Warn(errMsg);
                }
            }
            catch (Exception ex)
            {
                SetupLog.Warn("GetDeviceOsType() exception: " + ex.ToString());
            }

            return deviceOs;
        }

        /// <param name="strOutError">
        /// The error message if fail to register
        /// </param>
        /// <returns>
        /// if register successfully, return true
        /// if fail to register, return false
        /// </returns>
        public bool RegisterOML(out string strOutError, bool isReRegister)
        {
            bool bRetVal = true;
            strOutError = "";
            try
            {
                Version omVersion = null;
                try
                {
                    // A failed version read clears bRetVal, which skips the whole registration
                    // block below, including the Registered write.
                    omVersion = Utils.GetInstalledOMProductVersion();
                    SetupLog.Info("Current Managed Workplace Device Manager Version: " + omVersion.ToString());
                }
                catch (Exception ex)
                {
                    bRetVal = false;
                    SetupLog.Warn("GetCurrentVersion() Exception:" + Environment.NewLine + ex.ToString());
                }

                string strOSVersion = string.Empty;
                try
                {
                    strOSVersion = Environment.OSVersion.Version.ToString();
                    SetupLog.Info("OS Version: " + strOSVersion);
                }
                catch (Exception ex)
                {
                    SetupLog.Warn("OS Version() Exception:" + Environment.NewLine + ex.ToString());
                }

                Configurator configurator = new Configurator();
                string strPort = configurator.GetKey("MW/Primary", "RemotingPort");
                // A missing RemotingPort becomes 0. A non-numeric value throws into the outer
                // catch and the method returns false.
                int port = string.IsNullOrEmpty(strPort) ? 0 : Convert.ToInt32(strPort);

                if (_omGuid == Guid.Empty)
                    SetOMGuid();

                if (bRetVal)
                {
                    // SSL certificate validation for SetupProxy
                    ServicePointManager.ServerCertificateValidationCallback = ConfigurationHelper.ValidateServerCertificate;
                    try
                    {
                        // The proxy uses ServiceCenterURL from the service config, the value
                        // SaveSCUrl stores as the messaging URL, and not the SCURL setting.
                        string svcurl = configurator.GetKey("MW/Primary", "ServiceCenterURL");
                        AdminProxy.CurrentAdminProxy = new SetupAdminProxy(svcurl);
                        IOMInstallerServiceV6 installService = AdminProxy.CurrentAdminProxy.GetInstallerService();
                        OMLType deviceOs = GetDeviceOsType();
                        DeviceManager registerObj = new DeviceManager();
                        registerObj.AgentGuid = _omGuid;
                        registerObj.CustomerGuid = CustomerGuid;
                        registerObj.MWExpertSystemPort = port;
                        registerObj.OMLType = deviceOs;
                        registerObj.OSVersion = strOSVersion;
                        registerObj.TimeOnAgent = DateTime.UtcNow;
                        registerObj.VarCode = VarDomainName;
                        // omVersion cannot be null here, because a failed read would have cleared
                        // bRetVal.
                        registerObj.Version = omVersion.ToString();
                        registerObj.UltraVncVersion = ComponentUltraVnc.GetUltraVncVersion();

                        SCRegistrationResponse registrationResponse = null;
                        if (isReRegister)
                        {
                            registrationResponse = installService.ReRegisterAgent(registerObj);
                        }
                        else
                        {
                            registrationResponse = installService.RegisterAgent(registerObj);
                        }

                        if (!registrationResponse.Success)
                        {
                            bRetVal = false;
                            string messages = string.Empty;
                            // Error messages are joined with no separator, e.g. "A" and "B" give
                            // "AB".
                            foreach (string strResponse in registrationResponse.ErrorMessages)
                            {
                                messages += strResponse;
                            }
                            strOutError = messages;
                            if (isReRegister)
                            {
                                SetupLog.Fatal("Unable to register with the Service Center - DeviceManager.ReRegisterAgent() response ErrorMessage: " + messages);
                            }
                            else
                            {
                                SetupLog.Fatal("Unable to register with the Service Center - DeviceManager.RegisterAgent() response ErrorMessage: " + messages);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        bRetVal = false;
                        if (isReRegister)
                        {
                            SetupLog.Fatal("Unable to register with the Service Center - DeviceManager.ReRegisterAgent() Exception: " + ex.ToString());
                        }
                        else
                        {
                            SetupLog.Fatal("Unable to register with the Service Center - DeviceManager.RegisterAgent() Exception: " + ex.ToString());
                        }
                    }

                    // Both writes run whether or not the request succeeded, so Registered records
                    // the outcome, e.g. false after a rejected request; an unreadable CustomerGuid
                    // throws into the outer catch.
                    ConfigurationHelper.UpdateMWConfig(MWSettingEntryString.CustomerGuid, CustomerGuid.ToString());
                    ConfigurationHelper.UpdateMWConfig("Registered", bRetVal.ToString().ToLower());
                }

            }
            catch (Exception ex)
            {
                bRetVal = false;
                SetupLog.Fatal("Error occurred while trying to register Device Manager Agent: " + ex.ToString());
            }
            return bRetVal;
        }

    }
}
