using System;
using System.Runtime.Serialization;

namespace LANRITOR.Business.Administration.Common.Install
{
    /// <summary>
    /// the Onsite Manager about to be installed, as the Service Center checks it against the registered ones
    /// </summary>
    [DataContract]
    public class OMInstallCheckAgent
    {
        [DataMember]
        public Guid OMGuid { get; set; }

        [DataMember]
        public Guid InstallMachineGuid { get; set; }

        [DataMember]
        public string InstallMachineName { get; set; }

        [DataMember]
        public string VarCode { get; set; }
    }
}
