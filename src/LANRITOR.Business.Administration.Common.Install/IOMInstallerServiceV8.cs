/*
 * Extends the V6 installer contract for site-level agents. It adds registration and
 * re-registration of an OnsiteManager, a pre-install conflict check, Service Center details, a
 * domain-name check and an uninstall report.
 */
using System;
using System.ServiceModel;
using LANRITOR.Common.OMInstall;
using MWInstallManager;

namespace LANRITOR.Business.Administration.Common.Install
{
    /// <summary>
    /// the installer service with the Onsite Manager's registration, install check and uninstall
    /// </summary>
    [ServiceContract]
    public interface IOMInstallerServiceV8 : IOMInstallerServiceV6
    {
        [OperationContract]
        void ReportOMUninstall(Guid omGuid);

        /// <summary>
        /// The explicit Name keeps this overload apart from the inherited
        /// RegisterAgent(DeviceManager), because WCF operation names must be unique within a
        /// contract.
        /// </summary>
        [OperationContract(Name = "RegisterOnsiteManager")]
        SCRegistrationResponse RegisterAgent(OnsiteManager agent);

        [OperationContract(Name = "ReRegisterOnsiteManager")]
        SCRegistrationResponse ReRegisterAgent(OnsiteManager agent);

        [OperationContract]
        SCOmInstallCheckResponse CheckOmInstall(OMInstallCheckAgent agent);

        [OperationContract]
        SCInfo GetSCInfo();

        [OperationContract]
        bool IsVarDomainNameValid(string domainName);
    }
}
