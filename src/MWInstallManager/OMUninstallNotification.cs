/*
 * Notifies other components that Onsite Manager or Device Manager is being uninstalled: either the
 * Service Center or, over .NET remoting, the local Expert System. The two Service Center methods
 * point the data layer at the database and read the stored InstallationID. They then parse it as a
 * Guid and pass it to a private overload that builds the Service Center proxy and reports the
 * uninstall. Every public method catches all exceptions and only logs a warning, so a failed
 * notice never stops the uninstall.
 */
using System;
using LANRITOR.Setup;
using Midalin.MW.OM.DataAccess;
using LANRITOR.Common;
using System.Xml.Serialization;
using System.Security;
using LANRITOR.Business.Administration.Common;
using LANRITOR.Common.Configuration;
using Midalin.MW.OM.Business.Common;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using LANRITOR.Business.Administration.Common.Install;
using LANRITOR.SetupWCFfProxy;

namespace MWInstallManager
{
    //used by uninstall to send notification to SC about OM/DM uninstall
    public class OMUninstallNotification
    {
        /// <summary>
        /// This uses GetOMConnectionString(true) with DatabaseType.SqlServer, while the Onsite
        /// Manager variant uses false with Msde2000; keep each pairing matched to its database.
        /// </summary>
        public static void NotifySCAboutDMUninstall()
        {
            try
            {
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(ConfigurationHelper.GetOMConnectionString(true), DatabaseType.SqlServer);
                string installationGuid = OMCommonDataProvider.GetValueFromMWConfig("InstallationID");
                // The Guid constructor throws on a null, empty or malformed InstallationID; the
                // catch below logs it and nothing is sent.
                NotifySCAboutDMUninstall(new Guid(installationGuid));
                SetupLog.Info("Notified Service Center about the Device Manager uninstall - " + installationGuid);
            }
            catch (Exception ex)
            {
                SetupLog.Warn("Failed to notify Service Center about the Device Manager uninstall. " + ex.ToString());
            }
        }

        public static void NotifySCAboutOMUninstall()
        {
            try
            {
                SqlHelperGeneric.NonMWExpertSystemOnly_SetInstance(ConfigurationHelper.GetOMConnectionString(false), DatabaseType.Msde2000);
                string installationGuid = OMCommonDataProvider.GetValueFromMWConfig("InstallationID");
                NotifySCAboutOMUninstall(new Guid(installationGuid));
                SetupLog.Info("Notified Service Center about the Onsite Manager uninstall - " + installationGuid);
            }
            catch (Exception ex)
            {
                SetupLog.Warn("Failed to notify Service Center about the Onsite Manager uninstall. " + ex.ToString());
            }
        }

        public static void NotifyExpertSystemAboutOMUninstall()
        {
            try
            {
                Configurator confConfig = new Configurator();
                string strRemotingPort = confConfig.GetKey("MW/General", "RemotingPort"); //port number for remoting
                string tcpAddress = "tcp://localhost:" + strRemotingPort + "/ExpertSystemRemote"; //the server URL

                //init remoting proxy...
                IInstallableApplication installableApplication = (IInstallableApplication)Activator.GetObject(typeof(IInstallableApplication), tcpAddress);
                // Activator.GetObject only creates a proxy without contacting the server, so an
                // unreachable or missing endpoint fails here, inside the try.
                installableApplication.Uninstall();
            }
            catch (Exception ex)
            {
                SetupLog.Warn("Failed to notify Expert System about the Onsite Manager uninstall. " + ex.ToString());
            }        
        }

        /// <summary>
        /// It replaces the process-wide AdminProxy.CurrentAdminProxy before GetInstallerService
        /// reads it, so the order matters. Exceptions are not caught here and reach the public
        /// caller's handler.
        /// </summary>
        static void NotifySCAboutDMUninstall(Guid omGuid)
        {
            Configurator confConfig = new Configurator();
            string serviceCenterUrl = confConfig.GetKey("MW/Primary", "ServiceCenterURL");

            AdminProxy.CurrentAdminProxy = new SetupAdminProxy(serviceCenterUrl);
            IOMInstallerServiceV6 service = LANRITOR.Business.Administration.Common.AdminProxy.CurrentAdminProxy.GetInstallerService();
            service.ReportOMLUninstall(omGuid);
        }

        /// <summary>
        /// This follows the same steps as the Device Manager overload but uses the V8 installer
        /// interface and ReportOMUninstall.
        /// </summary>
        static void NotifySCAboutOMUninstall(Guid omGuid)
        {
            Configurator confConfig = new Configurator();
            string serviceCenterUrl = confConfig.GetKey("MW/Primary", "ServiceCenterURL");
            
            AdminProxy.CurrentAdminProxy = new SetupAdminProxy(serviceCenterUrl);
            IOMInstallerServiceV8 service = LANRITOR.Business.Administration.Common.AdminProxy.CurrentAdminProxy.GetInstallerService();
            service.ReportOMUninstall(omGuid);
        }
    }
}
