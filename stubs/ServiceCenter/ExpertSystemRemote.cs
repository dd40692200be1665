// Stand-in for the Expert System's remoting endpoint (tcp://localhost:N/ExpertSystemRemote), served by the
// Service Center stand-in when started with --remoting-port N.
using System;
using Midalin.MW.OM.Business.Common;

namespace ServiceCenter
{
    public class ExpertSystemRemote : MarshalByRefObject, IInstallableApplication
    {
        private readonly StandInServiceCenter sc;

        public ExpertSystemRemote(StandInServiceCenter sc)
        {
            this.sc = sc;
        }

        public void Uninstall()
        {
            sc.ExpertSystemUninstallCalls++;
            sc.Log("ExpertSystemRemote.Uninstall() called: the Onsite Manager is uninstalled");
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
