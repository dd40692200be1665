/*
 * Removes the Device Manager's MSI and the MWInstallLauncher service. Each method returns false
 * with a message in strError when it fails. Both run a command-line tool hidden and then check the
 * system again instead of relying on the tool's outcome: UninstallDM asks
 * SetupHelper.IsOMLInstalled, and UninstallMWInstallLauncher asks whether the service still
 * exists.
 */
using System;
using LANRITOR.Setup;
using Midalin.MW.Install.Business;

namespace MWInstallManager
{
    /// <summary>
    /// removes what a failed Device Manager install left: the DM itself (its MSI) and the MWInstallLauncher service
    /// </summary>
    public static class Uninstall
    {
        /// <summary>
        /// uninstalls the DM's MSI by the product code its setup left in the install key
        /// </summary>
        public static bool UninstallDM(out string strError)
        {
            strError = "";
            string productCode = SetupHelper.ReadRegistryValue(MWProductKey.RegRootKeyInstall, "ProductCode");
            // An empty product code stops here, before msiexec runs.
            if (productCode.Length == 0)
            {
                strError = "Failed to uninstall Device Manager: its product code is not in the registry.";
                return false;
            }
            try
            {
                SetupLog.Info("Uninstalling Device Manager " + productCode);
                // The /x switch removes the product and /qn shows no UI. msiexec's exit code is
                // not read; the IsOMLInstalled check that follows judges success.
                SetupHelper.StartHiddenProcess("msiexec.exe", string.Format(" /x {0} /qn ", productCode), SetupHelper.GetCurrentDir());
            }
            catch (Exception ex)
            {
                strError = "Failed to uninstall Device Manager: " + ex.Message;
                return false;
            }
            if (SetupHelper.IsOMLInstalled())
            {
                strError = "Failed to uninstall Device Manager " + productCode + ".";
                return false;
            }
            return true;
        }

        /// <summary>
        /// stops and deletes the MWInstallLauncher Windows service
        /// </summary>
        public static bool UninstallMWInstallLauncher(out string strError)
        {
            string name = CommonConst.ServiceNameMWInstallLauncher;
            strError = "";
            try
            {
                // A running service is stopped first, and StopService's message becomes strError.
                // A service that is not running goes straight to sc delete.
                if (SetupHelper.IsServiceStarted(name) && !SetupHelper.StopService(name, out strError))
                {
                    return false;
                }
                SetupHelper.StartHiddenProcess("sc.exe", "delete " + name, SetupHelper.GetCurrentDir());
            }
            catch (Exception ex)
            {
                strError = "Failed to uninstall " + name + ": " + ex.Message;
                return false;
            }
            // Whether the service still exists after sc delete decides the result.
            if (SetupHelper.DoesWindowServiceExist(name))
            {
                strError = "Failed to uninstall " + name + ".";
                return false;
            }
            return true;
        }
    }
}
