using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using LANRITOR.Setup;
using LANRITOR.Common;
using LANRITOR.Common.OM;
using LANRITOR.Common.OMInstall;
using Midalin.MW.Install.Business;
using Midalin.MW.OM.DataAccess;

namespace MWInstallManager
{
    /// <summary>
    /// Helpers run before or during an upgrade. They restore files from the backup of the previous
    /// version, remove Windows services and wait for other installers to finish.
    /// </summary>
    public class PreInstall
    {
        private string installDir = "";
        private string backupDir = "";
        private PreInstall()
        {

        }

        /// <summary>
        /// The backup folder is picked by the version that was installed before the upgrade.
        /// Restores read from that version's backup, not from the current one.
        /// </summary>
        public PreInstall(string productVersionBeforeUpgrade)
        {
            installDir = SetupHelper.GetInstallationPath(ConfigurationHelper.OM);
            backupDir = SetupHelper.GetBackupDir(ConfigurationHelper.OM, productVersionBeforeUpgrade);
        }

        /// <summary>
        /// Copies bin\MWUltraVnc from the backup over the same folder under the install path,
        /// overwriting existing files. Returns false only when the copy itself fails.
        /// </summary>
        public bool CopyBackMWUltraVncFolder()
        {
            bool status = true;
            string strError = "";
            string strVncFolderInBackupDir = Path.Combine(backupDir,@"bin\MWUltraVnc");
            string strVncFolder = Path.Combine(installDir, @"bin\MWUltraVnc");
            try
            {
                // A file that cannot be copied is logged and skipped, so true can still mean some
                // files were not restored. A missing backup folder throws from GetFiles and gives
                // false.
                bool bIgnoreError = true;

                status = this.CopyFolder(strVncFolderInBackupDir, strVncFolder, bIgnoreError, out strError);

                if (status)
                {
                    SetupLog.Info("Copied back " + strVncFolder);
                }
                else
                {
                    SetupLog.Fatal("CopyBackMWUltraVncFolder() error: " + strError);
                }
            }
            catch (Exception exp)
            {
                status = false;
                SetupLog.Fatal("CopyBackMWUltraVncFolder() exception: " + exp.ToString());
            }

            return status;
        }

        /// <summary>
        /// Turns any exception from the recursive copy into false plus the exception text in
        /// strError.
        /// </summary>
        private bool CopyFolder(string strFrom, string strTo, bool bIgnoreError, out string strError)
        {
            bool status = true;
            strError = "";

            try
            {
                DirectoryInfo source = new DirectoryInfo(strFrom);
                DirectoryInfo target = new DirectoryInfo(strTo);
                CopyFolder(source, target, bIgnoreError);
            }
            catch (Exception exp)
            {
                status = false;
                strError = "CopyFolder() Exception: " + exp.ToString();
            }

            SetupLog.Info("Backed up folder from " + strFrom + Environment.NewLine + "to " + strTo);
            return status;
        }

        public static void DeleteDisabledWindowsService(string strServiceName)
        {
            try
            {
                // "." is the local machine. The scope is the standard root\cimv2 namespace.
                System.Management.ManagementScope scope = new System.Management.ManagementScope(string.Format(@"\\{0}\{1}", ".", "root\\cimv2"));
                scope.Options.Timeout = new TimeSpan(0, 2, 0);
                // Backslash and single quote are escaped for the quoted WQL literal below, so a
                // name holding them cannot end the string early. Null is treated as an empty name.
                string strEscapedServiceName = (strServiceName ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
                // Matches on Name only, whatever the service's start mode or state.
                System.Management.ObjectQuery query = new System.Management.ObjectQuery(string.Format("select * from Win32_Service where Name='{0}'", strEscapedServiceName));

                using (System.Management.ManagementObjectSearcher searcher =
                    new System.Management.ManagementObjectSearcher(scope, query))
                {
                    System.Management.ManagementObjectCollection services = searcher.Get();
                    foreach (System.Management.ManagementObject service in services)
                    {
                        System.Management.ManagementBaseObject deleteResult = service.InvokeMethod("Delete",
                            null, null);
                        // Any return value other than 16 is neither logged nor acted on.
                        int deleteReturnVal = Convert.ToInt32(deleteResult.Properties["ReturnValue"].Value);

                        // For Win32_Service.Delete, 16 means the service is already marked for
                        // deletion. Every running mmc.exe is then killed, so no Services console
                        // keeps the service open. If Kill throws, the catch below ends processing
                        // of any remaining services.
                        if (deleteReturnVal == 0x10)
                        {
                            Process[] mmcProcesses = Process.GetProcessesByName("mmc");
                            if (mmcProcesses.Length >= 1)
                            {
                                foreach (Process mmcProcess in mmcProcesses)
                                {
                                    mmcProcess.Kill();
                                    SetupLog.Info("Killed mmc.exe. ");
                                }
                            }


                        }
                    }

                }
            }
            catch (Exception exp)
            {
                // Failures are only logged as warnings, never rethrown, so setup continues whether
                // or not the service was removed.
                SetupLog.Warn("DeleteDisabledWindowsService() Exception: " + exp.ToString());
            }
        }

        /// <summary>
        /// Returns at once when no msiexec is running. One msiexec process is tolerated; the wait
        /// continues only while two or more run.
        /// </summary>
        public static void WaitForMsiexecFinish(out bool bIsTimeOut)
        {
            bIsTimeOut = false;
            Process[] processes = Process.GetProcessesByName("msiexec");

            if (processes == null || processes.Length < 1)
            {
                return;
            }

            int nCounter = 0;

            // Polls every 10 s for at most 60 rounds, i.e. about 10 minutes (60 × 10 s = 600 s).
            while (processes != null && processes.Length > 1 && nCounter++ < 60)
            {
                Thread.Sleep(10000);
                processes = Process.GetProcessesByName("msiexec");
            }

            // A fresh sample after the loop decides the timeout flag, so a count that drops during
            // the last sleep still counts as finished.
            processes = Process.GetProcessesByName("msiexec");
            if (processes != null && processes.Length > 1)
            {
                bIsTimeOut = true;
            }

        }

        public static bool PrepareSqlCeDlls()
        {
            bool bStatus = true;

            try
            {
                // The SqlCEx86 files are copied over the setup folder only on 32-bit Windows. On
                // 64-bit Windows nothing is copied and true is returned.
                if (!Environment.Is64BitOperatingSystem)
                {
                    string strCurrentDir = SetupHelper.GetCurrentDir();

                    string strSqlX86Dir = Path.Combine(strCurrentDir, @"SqlCEx86");
                    DirectoryInfo dirSource = new DirectoryInfo(strSqlX86Dir);
                    DirectoryInfo dirTarget = new DirectoryInfo(strCurrentDir);

                    // Copy errors are not ignored here, so the first failed file aborts the copy
                    // and the method returns false.
                    bool bIgnoreError = false;
                    CopyFolder(dirSource, dirTarget, bIgnoreError);
                }

            }
            catch (Exception exp)
            {
                SetupLog.Fatal("PrepareSqlCeDlls() Exception:" + Environment.NewLine + exp.ToString());
                bStatus = false;
            }

            return bStatus;
        }

        /// <summary>
        /// Recursive copy with overwrite. The target and its subfolders are created when missing.
        /// </summary>
        public static void CopyFolder(DirectoryInfo source, DirectoryInfo target, bool bIgnoreError)
        {
            if (!Directory.Exists(target.FullName))
            {
                Directory.CreateDirectory(target.FullName);
            }

            // Attributes are reset on the source files, not the target. File copies keep the
            // source attributes, so read-only or hidden files would otherwise make their copies
            // refuse a later overwrite. This step throws whatever bIgnoreError says.
            FileInfo[] fis = source.GetFiles();

            for (int i = 0; i < fis.Length; i++)
            {
                string strFile = Path.Combine(source.ToString(), fis[i].Name);
                File.SetAttributes(strFile, FileAttributes.Normal);
            }

            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                try
                {
                    fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
                }
                catch (Exception exp)
                {
                    // With bIgnoreError the failed file is logged and the loop goes on; otherwise
                    // the first failure ends the whole copy.
                    if (!bIgnoreError)
                    {
                        throw exp;
                    }
                    else
                    {
                        SetupLog.Warn("Failed to copy " + fi.Name + " to " + target.ToString());
                    }
                }

            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory returns the existing folder when it already exists, so
                // copying onto an earlier copy is allowed.
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                DirectoryInfo nextSourceSubDir = new DirectoryInfo(Path.Combine(source.ToString(), diSourceSubDir.ToString()));
                CopyFolder(nextSourceSubDir, nextTargetSubDir, bIgnoreError);
            }
        }


        //Upgrade
        public static bool  WriteSilentUpgradeOMKey()
        {
            bool bStatus = false;
            string strRegKey = "";
            try
            {
                strRegKey = MWProductKey.RegRootKeyInstall;
                // Opens the install root key for writing. The key is not created; when it is
                // missing, nothing is written and false is returned.
                Microsoft.Win32.RegistryKey winRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Utils.RegistryRedirectionFor64bitMode(strRegKey), true);
                if (winRegKey != null)
                {
                    bStatus = true;

                    winRegKey.SetValue("SilentUpgradeOM", "SilentUpgradeOM");
                    winRegKey.Close();
                }
                else
                {
                    bStatus = false;
                    SetupLog.Fatal("Failed to find key " + strRegKey);
                }
            }
            catch (Exception exp)
            {
                bStatus = false;
                SetupLog.Fatal("WriteSilentUpgradeOMKey() exception: " + exp.ToString());
            }

            return bStatus;
        }
    }
}
