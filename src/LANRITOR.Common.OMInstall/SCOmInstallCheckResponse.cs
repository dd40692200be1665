using System.Runtime.Serialization;

namespace LANRITOR.Common.OMInstall
{
    /// <summary>
    /// the Service Center's answer whether this Onsite Manager is already installed on another machine
    /// </summary>
    [DataContract]
    public class SCOmInstallCheckResponse
    {
        public SCOmInstallCheckResponse()
        {
            // a check that is skipped finds no conflict
            Success = true;
        }

        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public bool DoesOMAlreadyExist { get; set; }

        [DataMember]
        public string ExistingInstallMachineName { get; set; }

        [DataMember]
        public string ExistingOMSiteName { get; set; }
    }
}
