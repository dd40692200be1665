using System;
using System.ServiceModel;
using MWInstallManager;

namespace LANRITOR.Business.Administration.Common.Install
{
    /// <summary>
    /// the Service Center's installer service (WCF), as the Device Manager install, upgrade and uninstall call it
    /// </summary>
    [ServiceContract]
    public interface IOMInstallerServiceV6
    {
        /// <returns>the package's URL relative to the SC messaging folder; null or "" with the error when none</returns>
        [OperationContract]
        string GetOMUpgradeInstallerUrl(Guid siteGuid, out string error);

        /// <returns>the Onsite Manager package of the VAR's domain and its file name; null with the error when none</returns>
        [OperationContract]
        byte[] GetOMInstaller(string domainName, out string fileName, out string error);

        [OperationContract]
        void ReportOMLUninstall(Guid omGuid);

        [OperationContract]
        SCRegistrationResponse RegisterAgent(DeviceManager agent);

        [OperationContract]
        SCRegistrationResponse ReRegisterAgent(DeviceManager agent);
    }
}
