// Stand-in for the Service Center: the WCF installer service's answers, computed from its package folder, VAR domains
// and the agents it has registered.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using LANRITOR.Business.Administration.Common.Install;
using LANRITOR.Common.OMInstall;
using MWInstallManager;

namespace ServiceCenter
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class InstallerService : IOMInstallerServiceV8
    {
        private readonly StandInServiceCenter sc;

        public InstallerService(StandInServiceCenter sc)
        {
            this.sc = sc;
        }

        public string GetOMUpgradeInstallerUrl(Guid siteGuid, out string error)
        {
            error = null;
            object agent;
            string package = null;
            if (!sc.Agents.TryGetValue(siteGuid, out agent))
            {
                error = "Site " + siteGuid + " is not registered with the Service Center.";
            }
            else
            {
                string packageType = agent is DeviceManager ? "OML" : "OM";
                package = sc.FindPackage(packageType);
                if (package == null)
                {
                    error = "The Service Center has no " + packageType + " package.";
                }
            }
            string url = package == null ? null : "Packages/" + Path.GetFileName(package);
            sc.Log("GetOMUpgradeInstallerUrl({0}): {1}", siteGuid, url ?? error);
            return url;
        }

        public byte[] GetOMInstaller(string domainName, out string fileName, out string error)
        {
            return ReadPackage("GetOMInstaller", domainName, "OM", out fileName, out error);
        }

        internal byte[] ReadPackage(string operation, string domainName, string packageType, out string fileName, out string error)
        {
            fileName = null;
            error = null;
            string package = null;
            if (!sc.IsKnownDomain(domainName))
            {
                error = "Unknown VAR domain name '" + domainName + "'.";
            }
            else if ((package = sc.FindPackage(packageType)) == null)
            {
                error = "The Service Center has no " + packageType + " package.";
            }
            byte[] content = package == null ? null : File.ReadAllBytes(package);
            fileName = package == null ? null : Path.GetFileName(package);
            sc.Log("{0}({1}, {2}): {3}", operation, domainName, packageType, content == null ? error : fileName + ", " + content.Length + " bytes");
            return content;
        }

        public void ReportOMLUninstall(Guid omGuid)
        {
            sc.DeviceManagerUninstalls.Add(omGuid);
            sc.Log("ReportOMLUninstall({0}): Device Manager uninstalled{1}", omGuid, sc.Agents.ContainsKey(omGuid) ? "" : " (not registered)");
        }

        public void ReportOMUninstall(Guid omGuid)
        {
            sc.OnsiteManagerUninstalls.Add(omGuid);
            sc.Log("ReportOMUninstall({0}): Onsite Manager uninstalled{1}", omGuid, sc.Agents.ContainsKey(omGuid) ? "" : " (not registered)");
        }

        public SCRegistrationResponse RegisterAgent(DeviceManager agent)
        {
            return Register("RegisterAgent(DeviceManager)", agent.AgentGuid, agent.VarCode, agent, null);
        }

        public SCRegistrationResponse ReRegisterAgent(DeviceManager agent)
        {
            return ReRegister("ReRegisterAgent(DeviceManager)", agent.AgentGuid, agent);
        }

        public SCRegistrationResponse RegisterAgent(OnsiteManager agent)
        {
            // the same installation ID on another machine is rejected (the installer then makes a new one)
            object existing;
            string rejection = null;
            if (sc.Agents.TryGetValue(agent.AgentGuid, out existing) && existing is OnsiteManager
                && ((OnsiteManager)existing).InstallMachineGuid != agent.InstallMachineGuid)
            {
                rejection = "OMRejectedException: site " + agent.AgentGuid + " is already registered from " + ((OnsiteManager)existing).InstallMachineName + ".";
            }
            return Register("RegisterAgent(OnsiteManager)", agent.AgentGuid, agent.VarCode, agent, rejection);
        }

        public SCRegistrationResponse ReRegisterAgent(OnsiteManager agent)
        {
            return ReRegister("ReRegisterAgent(OnsiteManager)", agent.AgentGuid, agent);
        }

        private SCRegistrationResponse Register(string operation, Guid agentGuid, string varCode, object agent, string rejection)
        {
            string error = rejection;
            if (!sc.IsKnownDomain(varCode))
            {
                error = "Unknown VAR domain name '" + varCode + "'.";
            }
            else if (error == null)
            {
                sc.Agents[agentGuid] = agent;
            }
            return Answer(operation, agentGuid, error);
        }

        private SCRegistrationResponse ReRegister(string operation, Guid agentGuid, object agent)
        {
            string error = null;
            if (!sc.Agents.ContainsKey(agentGuid))
            {
                error = "Agent " + agentGuid + " is not registered with the Service Center.";
            }
            else
            {
                sc.Agents[agentGuid] = agent;
            }
            return Answer(operation, agentGuid, error);
        }

        private SCRegistrationResponse Answer(string operation, Guid agentGuid, string error)
        {
            sc.Log("{0} {1}: {2}", operation, agentGuid, error ?? "registered");
            return new SCRegistrationResponse
            {
                Success = error == null,
                IsHosted = false,
                ErrorMessages = error == null ? new string[0] : new[] { error }
            };
        }

        public SCOmInstallCheckResponse CheckOmInstall(OMInstallCheckAgent agent)
        {
            SCOmInstallCheckResponse check = new SCOmInstallCheckResponse();
            check.Success = sc.IsKnownDomain(agent.VarCode);
            OnsiteManager existing = sc.Agents.Values.OfType<OnsiteManager>().FirstOrDefault(om => om.AgentGuid == agent.OMGuid);
            if (existing != null && existing.InstallMachineGuid != agent.InstallMachineGuid)
            {
                check.DoesOMAlreadyExist = true;
                check.ExistingInstallMachineName = existing.InstallMachineName;
                check.ExistingOMSiteName = existing.Company;
            }
            sc.Log("CheckOmInstall({0} on {1}): {2}", agent.OMGuid, agent.InstallMachineName,
                !check.Success ? "unknown VAR domain " + agent.VarCode : check.DoesOMAlreadyExist ? "installed on " + check.ExistingInstallMachineName : "no other install");
            return check;
        }

        public SCInfo GetSCInfo()
        {
            // the server as the caller named it
            HttpRequestMessageProperty request = (HttpRequestMessageProperty)OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name];
            string server = "http://" + request.Headers[HttpRequestHeader.Host];
            SCInfo info = new SCInfo
            {
                ScUrl = server + "/",
                SCMessagingUrl = server + "/scwebservices.asmx",
                IsHosted = false
            };
            sc.Log("GetSCInfo(): {0}", info.SCMessagingUrl);
            return info;
        }

        public bool IsVarDomainNameValid(string domainName)
        {
            bool valid = sc.IsKnownDomain(domainName);
            sc.Log("IsVarDomainNameValid({0}): {1}", domainName, valid);
            return valid;
        }
    }
}
