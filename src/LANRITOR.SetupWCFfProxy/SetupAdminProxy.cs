using System;
using System.ServiceModel;
using LANRITOR.Business.Administration.Common;
using LANRITOR.Business.Administration.Common.Install;

namespace LANRITOR.SetupWCFfProxy
{
    /// <summary>
    /// the installer's WCF client of the Service Center. It is given the Service Center URL or the SC messaging URL
    /// (.../scwebservices.asmx): both lead to the installer service at InstallerServicePath on the same server.
    /// </summary>
    public class SetupAdminProxy : AdminProxy
    {
        public const string InstallerServicePath = "/OMInstallerService.svc";

        private readonly string _url;

        public SetupAdminProxy(string url)
        {
            _url = url;
        }

        public override IOMInstallerServiceV8 GetInstallerService()
        {
            Uri uri = new Uri(_url);
            BasicHttpBinding binding = new BasicHttpBinding(uri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            // installer packages come back in one message
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.SendTimeout = TimeSpan.FromMinutes(5);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(5);
            EndpointAddress address = new EndpointAddress(uri.GetLeftPart(UriPartial.Authority) + InstallerServicePath);
            ChannelFactory<IOMInstallerServiceV8> factory = new ChannelFactory<IOMInstallerServiceV8>(binding, address);
            return factory.CreateChannel();
        }
    }
}
