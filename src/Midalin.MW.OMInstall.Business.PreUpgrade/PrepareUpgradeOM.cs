/*
 * Readies an installed Onsite Manager for upgrade and puts it back if the upgrade fails. Prepare
 * checks the stored version string and the installation folder, stops each listed service that
 * exists, then prepares a backup folder filed under "OM" and the version and copies the
 * installation folder into it. It reports the result through Succeeded and FriendlyError rather
 * than by throwing. The recorded backup folder is state shared with RollBackOM, which refuses to
 * run until a Prepare call has finished its copy. RollBackOM then stops the services, copies the
 * backup over the installation folder and starts the services again.
 */
using System;
using System.IO;
using LANRITOR.Setup;
using Midalin.MW.Install.Business;
using Midalin.MW.Install.Business.PreUpgrade;
using MWInstallManager;

namespace Midalin.MW.OMInstall.Business.PreUpgrade
{
    /// <summary>
    /// readies an installed OM for its upgrade (its services stopped, its installation folder kept in the backup folder
    /// of its version) and puts it back when the upgrade fails
    /// </summary>
    public class PrepareUpgradeOM
    {
        /// <summary>
        /// Prepare and RollBackOM both walk this list in order. A service not present on the
        /// machine is skipped rather than treated as an error.
        /// </summary>
        private static readonly string[] OMServices = { ConfigurationHelper.ServiceNameMWExpertSystem, ConfigurationHelper.ServiceNameOMNetworkService };

        private readonly string productVersion;
        private readonly string installPath;
        /// <summary>
        /// Stays null until Prepare finishes its copy; RollBackOM treats null as "no backup
        /// exists".
        /// </summary>
        private string backupDir;

        /// <param name="product">the product being upgraded: the OM, whose backup folder is filed under "OM"</param>
        /// <param name="productVersionBeforeUpgrade">the installed version</param>
        /// <param name="installPath">the installation folder</param>
        /// <param name="backupDatabase">not used: both callers pass false</param>
        public PrepareUpgradeOM(ProductInitial product, string productVersionBeforeUpgrade, string installPath, bool backupDatabase)
        {
            productVersion = productVersionBeforeUpgrade;
            this.installPath = installPath;
            FriendlyError = "";
        }

        /// <summary>
        /// the installed version; null when it is not a version
        /// </summary>
        public Version ProductVersionBeforeUpgrade
        {
            get
            {
                Version version;
                // Null, empty or malformed text (e.g. "v11") gives null, which Prepare turns into
                // a failure.
                return Version.TryParse(productVersion, out version) ? version : null;
            }
        }

        public bool Succeeded { get; private set; }
        public string FriendlyError { get; private set; }

        public void Prepare()
        {
            // Resetting both outputs lets Prepare be called again without keeping a stale result
            // from an earlier call.
            Succeeded = false;
            FriendlyError = "";
            bool servicesStopped = false;
            try
            {
                Version version = ProductVersionBeforeUpgrade;
                if (version == null)
                {
                    Fail(string.Format("The version of the installed Onsite Manager is unknown ({0}).", productVersion));
                    return;
                }

                if (string.IsNullOrEmpty(installPath) || !Directory.Exists(installPath))
                {
                    Fail(string.Format("The Onsite Manager installation folder {0} was not found.", installPath));
                    return;
                }

                foreach (string service in OMServices)
                {
                    string error;
                    // The first service that exists but does not stop ends Prepare with that
                    // service's error message.
                    if (SetupHelper.DoesWindowServiceExist(service) && !SetupHelper.StopService(service, out error))
                    {
                        Fail(error);
                        return;
                    }
                }
                // Set only after every service has stopped, so the catch block restarts services
                // only when this call stopped them.
                servicesStopped = true;

                // The folder depends only on the version, so a repeated upgrade from the same
                // version reuses it. CreateDirectory does nothing when the folder exists, and
                // CleanFolder runs on it before the copy either way.
                string dir = SetupHelper.GetBackupDir("OM", version.ToString());
                Directory.CreateDirectory(dir);
                SetupHelper.CleanFolder(dir);
                PreInstall.CopyFolder(new DirectoryInfo(installPath), new DirectoryInfo(dir), false);
                // Recorded only after the copy returns, so a copy that throws leaves RollBackOM
                // with nothing to restore.
                backupDir = dir;
                SetupLog.Info(string.Format("PrepareUpgradeOM - {0} backed up to {1}", installPath, backupDir));

                Succeeded = true;
            }
            catch (Exception e)
            {
                SetupLog.Fatal("PrepareUpgradeOM.Prepare() Exception: " + e);
                // The exception message becomes FriendlyError; Succeeded stays false from the
                // reset at the top.
                FriendlyError = e.Message;

                // nothing was backed up for RollBackOM to put back: the services stopped above start again here
                if (servicesStopped)
                {
                    foreach (string service in OMServices)
                    {
                        string startError;
                        if (SetupHelper.DoesWindowServiceExist(service))
                        {
                            // Start results are ignored here; FriendlyError keeps the original
                            // exception's message.
                            SetupHelper.StartService(service, out startError);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// puts back the installation folder kept by Prepare and starts the OM's services again
        /// </summary>
        public bool RollBackOM(out string error)
        {
            error = "";
            // Without a completed Prepare there is no copy to put back, so the installation folder
            // is left untouched.
            if (backupDir == null)
            {
                error = "Nothing was backed up for the Onsite Manager upgrade.";
                SetupLog.Fatal("RollBackOM() - " + error);
                return false;
            }

            try
            {
                foreach (string service in OMServices)
                {
                    string stopError;
                    if (SetupHelper.DoesWindowServiceExist(service))
                    {
                        // Stop results are ignored, so the copy back is attempted even if a
                        // service could not be stopped.
                        SetupHelper.StopService(service, out stopError);
                    }
                }

                // The copy runs in the opposite direction from Prepare's copy and passes the same
                // final argument.
                PreInstall.CopyFolder(new DirectoryInfo(backupDir), new DirectoryInfo(installPath), false);

                foreach (string service in OMServices)
                {
                    string startError;
                    if (SetupHelper.DoesWindowServiceExist(service) && !SetupHelper.StartService(service, out startError))
                    {
                        // Start errors from the services are concatenated. The method returns
                        // false if any service fails to start, even though the files were
                        // restored.
                        error += startError;
                    }
                }

                SetupLog.Info("RollBackOM() - Onsite Manager " + productVersion + " put back from " + backupDir);
                return error.Length == 0;
            }
            catch (Exception e)
            {
                error = e.Message;
                SetupLog.Fatal("RollBackOM() Exception: " + e);
                return false;
            }
        }

        /// <summary>
        /// Handles a controlled failure: it sets the message and logs it, and Succeeded stays
        /// false.
        /// </summary>
        private void Fail(string error)
        {
            FriendlyError = error;
            SetupLog.Fatal("PrepareUpgradeOM - " + error);
        }
    }
}
