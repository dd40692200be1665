/*
 * Carries the registration details of a device-level agent to the Service Center, through
 * RegisterAgent or ReRegisterAgent of IOMInstallerServiceV6. Every property is a DataMember, so
 * each one travels in the WCF message.
 */
using System;
using System.Runtime.Serialization;

namespace LANRITOR.Business.Administration.Common.Install
{
    /// <summary>
    /// a Device Manager as it registers with the Service Center
    /// </summary>
    [DataContract]
    public class DeviceManager
    {
        [DataMember]
        public Guid AgentGuid { get; set; }

        [DataMember]
        public Guid CustomerGuid { get; set; }

        [DataMember]
        public int MWExpertSystemPort { get; set; }

        /// <summary>
        /// Sent under its enum member name, Workstation or Server.
        /// </summary>
        [DataMember]
        public OMLType OMLType { get; set; }

        [DataMember]
        public string OSVersion { get; set; }

        [DataMember]
        public DateTime TimeOnAgent { get; set; }

        [DataMember]
        public string UltraVncVersion { get; set; }

        [DataMember]
        public string VarCode { get; set; }

        [DataMember]
        public string Version { get; set; }
    }
}
