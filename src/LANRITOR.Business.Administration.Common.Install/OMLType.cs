using System.Runtime.Serialization;

namespace LANRITOR.Business.Administration.Common.Install
{
    /// <summary>
    /// the kind of machine a Device Manager runs on
    /// </summary>
    [DataContract]
    public enum OMLType
    {
        [EnumMember]
        Workstation,

        [EnumMember]
        Server
    }
}
