using System;
using System.IO;
using Microsoft.Win32;
using LANRITOR.Common;
using LANRITOR.Setup;

namespace Midalin.MW.Install.Business.PreUpgrade
{
    /// <summary>
    /// Gets a Device Manager ready for its MSI upgrade: stops the MWExpertSystem service that holds bin\MWData.sdf,
    /// keeps the file in the backup folder of the version before the upgrade and makes the copy the database upgrade
    /// works on; after the MSI the upgraded copy goes back into bin, after a failure the kept file does.
    /// </summary>
    public class PrepareUpgradeDM
    {
        private const string ServiceNameMWExpertSystem = "MWExpertSystem";
        private const string SdfFileName = "MWData.sdf";
        private const string RunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";

        private readonly string _installationPath;
        private readonly string _backupDir;

        public PrepareUpgradeDM(ProductInitial product, string productVersionBeforeUpgrade, string installationPath)
        {
            Version version;
            ProductVersionBeforeUpgrade = Version.TryParse(productVersionBeforeUpgrade, out version) ? version : null;
            _installationPath = installationPath;
            _backupDir = SetupHelper.GetBackupDir(product.ToString(), productVersionBeforeUpgrade);
            FriendlyError = "";
        }

        public bool Succeeded { get; private set; }

        public string FriendlyError { get; private set; }

        /// <summary>
        /// null when the version before the upgrade is not known
        /// </summary>
        public Version ProductVersionBeforeUpgrade { get; private set; }

        /// <summary>
        /// the copy of MWData.sdf the database upgrade works on
        /// </summary>
        public string SdfFileUsedByUpgrade
        {
            get { return Path.Combine(_backupDir, SdfFileName); }
        }

        private string InstalledSdfFile
        {
            get { return Path.Combine(Path.Combine(_installationPath, "bin"), SdfFileName); }
        }

        private string KeptSdfFile
        {
            get { return Path.Combine(Path.Combine(_backupDir, "bin"), SdfFileName); }
        }

        public void Prepare()
        {
            try
            {
                string strError;
                if (SetupHelper.IsServiceStarted(ServiceNameMWExpertSystem) && !SetupHelper.StopService(ServiceNameMWExpertSystem, out strError))
                {
                    throw new InvalidOperationException(strError);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(KeptSdfFile));
                File.Copy(InstalledSdfFile, KeptSdfFile, true);
                File.Copy(InstalledSdfFile, SdfFileUsedByUpgrade, true);
                SetupLog.Info(string.Format("Kept {0} in {1}", InstalledSdfFile, _backupDir));
                Succeeded = true;
            }
            catch (Exception ex)
            {
                Succeeded = false;
                FriendlyError = "Failed to prepare the Device Manager upgrade: " + ex.Message;
            }
        }

        public bool CopyBackMWDataSdfDatabase(out string strCopiedSdfFile, out string strError)
        {
            strCopiedSdfFile = InstalledSdfFile;
            strError = "";
            try
            {
                File.Copy(SdfFileUsedByUpgrade, InstalledSdfFile, true);
                SetupLog.Info("Copied the upgraded database back to " + InstalledSdfFile);
                return true;
            }
            catch (Exception ex)
            {
                strError = "Failed to copy back " + SdfFileUsedByUpgrade + ": " + ex.Message;
                SetupLog.Fatal(strError);
                return false;
            }
        }

        /// <summary>
        /// puts the kept MWData.sdf back and starts MWExpertSystem again
        /// </summary>
        public bool RollBackOML(out string strError)
        {
            strError = "";
            try
            {
                File.Copy(KeptSdfFile, InstalledSdfFile, true);
                File.Delete(SdfFileUsedByUpgrade);
                SetupLog.Info("Rolled back " + InstalledSdfFile);
            }
            catch (Exception ex)
            {
                strError = "Failed to roll back " + InstalledSdfFile + ": " + ex.Message;
                SetupLog.Fatal(strError);
                return false;
            }
            return !SetupHelper.DoesWindowServiceExist(ServiceNameMWExpertSystem) || SetupHelper.StartService(ServiceNameMWExpertSystem, out strError);
        }

        /// <summary>
        /// lets Windows start the DM's tray program OMDesktop at logon again
        /// </summary>
        public void AddOMDesktopRunKey()
        {
            string strOMDesktopExe = Path.Combine(Path.Combine(_installationPath, "bin"), "OMDesktop.exe");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Utils.RegistryRedirectionFor64bitMode(RunKey)))
            {
                key.SetValue("OMDesktop", "\"" + strOMDesktopExe + "\" /l");
            }
            SetupLog.Info("Created a run key OMDesktop.");
        }
    }
}
