/*
 * Shared string names for registry values, XML setting files, Windows services and a process, used
 * across the install manager.
 */
namespace MWInstallManager
{
    public class CommonConst
    {
        /// <summary>
        /// These are static fields rather than constants, so their values are read at run time and
        /// not copied into the code that uses them.
        /// </summary>
        public static string RegKeyDmSilentMode = "DmSilentMode";
        public static string RegKeyDmExitError = "DmExitError";
        public static string RegKeyDmExitCode = "DmExitCode";
        public static string RegKeyDmErrorCode = "DmErrorCode";
        public static string RegKeyDmSilentNewInstallOMGuid = "DmSilentNewInstallOMGuid";
        public static string RegKeyDmSilentNewInstallDeviceGuid = "DmSilentNewInstallDeviceGuid";
        public static string XmlFileNameMWSetting = "MWSetting.xml";
        public static string XmlFileNameMWTempalteInfo = "MWTempalteInfo.xml";
        public static string ServiceNameMWExpertSystem = "MWExpertSystem";
        public static string ServiceNameOMNetworkService = "OMNetworkService";
        public static string ServiceNameMWInstallLauncher = "MWInstallLauncher";
        public static string ProcessNameMWInstallLauncher = "MWInstallLauncher";
        public static string OMNewInstallUI_RebootPending = "OMNewInstallUI_RebootPending";
        public static string SecondTimeToSetRunOnceKey = "SecondTimeToSetRunOnceKey";
    }
}
