using System.Runtime.Serialization;

namespace LANRITOR.Business.Administration.Common.Install
{
    /// <summary>
    /// what the Service Center says about itself: its URLs and whether it is hosted
    /// </summary>
    [DataContract]
    public class SCInfo
    {
        [DataMember]
        public string ScUrl { get; set; }

        [DataMember]
        public string SCMessagingUrl { get; set; }

        [DataMember]
        public bool IsHosted { get; set; }
    }
}
