/*
 * Carries the registration details of a site-level agent for RegisterAgent and ReRegisterAgent of
 * IOMInstallerServiceV8: the site's address and contact, its network ranges and the machine it is
 * installed on. Each property is a DataMember.
 */
using System;
using System.Runtime.Serialization;

namespace LANRITOR.Business.Administration.Common.Install
{
    /// <summary>
    /// an Onsite Manager site as it registers with the Service Center
    /// </summary>
    [DataContract]
    public class OnsiteManager
    {
        /// <summary>
        /// No DataMember here sets a Name, so each member is keyed by its property name, and
        /// renaming a property changes the wire format the service reads.
        /// </summary>
        [DataMember]
        public Guid AgentGuid { get; set; }

        [DataMember]
        public Guid CustomerGuid { get; set; }

        [DataMember]
        public string Company { get; set; }

        [DataMember]
        public string Street { get; set; }

        [DataMember]
        public string PoBox { get; set; }

        [DataMember]
        public string City { get; set; }

        [DataMember]
        public string Province { get; set; }

        [DataMember]
        public string PostalCode { get; set; }

        [DataMember]
        public string Country { get; set; }

        [DataMember]
        public string ContactName { get; set; }

        [DataMember]
        public string ContactPhone { get; set; }

        [DataMember]
        public string ContactEmail { get; set; }

        [DataMember]
        public int MWExpertSystemPort { get; set; }

        [DataMember]
        public string OMIps { get; set; }

        [DataMember]
        public string OMVpnRanges { get; set; }

        [DataMember]
        public string OSVersion { get; set; }

        [DataMember]
        public DateTime TimeOnAgent { get; set; }

        [DataMember]
        public string VarCode { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string UltraVncVersion { get; set; }

        /// <summary>
        /// These two members carry the same names as InstallMachineName and InstallMachineGuid in
        /// OMInstallCheckAgent, which CheckOmInstall takes.
        /// </summary>
        [DataMember]
        public string InstallMachineName { get; set; }

        [DataMember]
        public Guid InstallMachineGuid { get; set; }
    }
}
