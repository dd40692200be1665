// Stand-in for the Service Center (SC), the server that commands the Onsite and Device Managers; it is not rebuilt.
// ServiceCenter.exe <port> <package folder> <VAR domain name>... [--remoting-port N] [--site <GUID>]...
// answers on http://localhost:<port>/ the WCF installer service (IOMInstallerServiceV6/V8 of MWInstallManager), the
// scwebservices.asmx SOAP operations the installer calls, and GET of the package folder's files. With --remoting-port it
// also stands in for the Expert System's remoting endpoint tcp://localhost:N/ExpertSystemRemote. Each --site enters an
// Onsite Manager with that agent GUID, as the Service Center's database would hold it, before it listens.
using System;
using System.Collections.Generic;
using System.Threading;
using LANRITOR.Business.Administration.Common.Install;

namespace ServiceCenter
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            List<string> rest = new List<string>(args);
            int remotingPort = 0;
            int at = rest.IndexOf("--remoting-port");
            if (at >= 0 && at + 1 < rest.Count)
            {
                remotingPort = int.Parse(rest[at + 1]);
                rest.RemoveRange(at, 2);
            }
            List<Guid> sites = new List<Guid>();
            while ((at = rest.IndexOf("--site")) >= 0 && at + 1 < rest.Count)
            {
                sites.Add(new Guid(rest[at + 1]));
                rest.RemoveRange(at, 2);
            }
            if (rest.Count < 3)
            {
                Console.Error.WriteLine("usage: ServiceCenter.exe <port> <package folder> <VAR domain name>... [--remoting-port N] [--site <GUID>]...");
                return 2;
            }

            StandInServiceCenter sc = new StandInServiceCenter(int.Parse(rest[0]), rest[1], rest.GetRange(2, rest.Count - 2));
            foreach (Guid site in sites)
            {
                sc.Agents[site] = new OnsiteManager { AgentGuid = site };
            }
            sc.Start();
            if (remotingPort > 0)
            {
                sc.StartExpertSystemRemote(remotingPort);
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
