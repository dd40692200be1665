using System.Xml.Serialization;

namespace MWInstallManager
{
    /// <summary>
    /// The Service Center's answer to a site registration: returned by the SOAP proxies (ScWebServices, ScWebServicesWse)
    /// and by the WCF installer service.
    /// </summary>
    [XmlType(Namespace = "http://www.quaveno.com/managedworkplace/servicecenter/3.0/")]
    public class SCRegistrationResponse
    {
        public bool Success { get; set; }

        public bool IsHosted { get; set; }

        public string[] ErrorMessages { get; set; }
    }
}
