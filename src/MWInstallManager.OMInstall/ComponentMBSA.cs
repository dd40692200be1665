/*
 * Checks for MBSA and helps the user obtain it, rather than installing it silently. Download shows
 * a prompt and opens a download page in a browser. Install then polls every two seconds for up to
 * thirty minutes, until the MBSA check passes, an msiexec window titled MBSA is seen and then
 * closes, or time runs out. The static IsMBSAOK overloads treat a failing check as success, and
 * the installation-path helpers turn a failing lookup into an empty string. Configure records the
 * path in the registry only once the check passes, and LastError carries the message for the
 * caller.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Windows;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;
using System.Threading;
using System.Windows.Automation;
using System.Windows.Forms;

namespace MWInstallManager.OMInstall
{
	/// <summary>
	/// Summary description for ComponentMBSA.
	/// </summary>
	public class ComponentMBSA : OMComponent
	{
		private string productName = "Microsoft Baseline Security Analyzer 2.3";
		/// <summary>
		/// Stays false because nothing in this class assigns it, so RequireReboot always reports
		/// false for MBSA.
		/// </summary>
		private bool requireReboot = false;
		private string downloadUrlKey = null;
        /// <summary>
        /// Set once an msiexec window whose title begins with MBSA has been seen, and never reset.
        /// IsMbsaSetupClosed relies on it to treat a later drop in msiexec processes as that setup
        /// closing.
        /// </summary>
        private bool mbsaSetupLaunched = false;

		public ComponentMBSA(InstallPreferenceXmlProvider preferenceProvider, Midalin.MW.Install.Business.Component.InstallSupportXmlProvider installSupportProvider)
			: base(preferenceProvider, installSupportProvider)
		{}

		public static string DefaultDestinationFolder
		{
			get { return string.Empty; }
		}

        /// <summary>
        /// Return if MBSA is installed in server node.
        /// If OM is installed in WS, return true.
        /// </summary>
        /// <returns></returns>
		public static bool IsMBSAOK()
		{
			string strKey = "";
			return IsMBSAOK(out strKey);
		}

        /// <summary>
        /// Returns MBSAUtil's result and key; strKey stays empty when the check throws.
        /// </summary>
        public static bool IsMBSAOK(out string strKey)
        {
            bool bIsOK = false;
			strKey = "";
            try
            {
                return Midalin.MW.OM.Business.Common.MBSAUtil.IsMBSAOK(out strKey);
            }
            catch (Exception ex)
            {
                // A throwing check counts as a pass, so an error in detection cannot block the
                // installation; only the log records that the check was skipped.
                SetupLog.Fatal("Bypassing MBSA check because an exception was caught during the check.\n" + ex.Message);
                bIsOK = true;
            }
            return bIsOK;
        }

        public static void SaveMBSAInstallationPath()
        {
            // Writes whatever GetMBSAInstallationPath returns, which is an empty string when the
            // lookup throws.
            Midalin.MW.Install.Business.SetupHelper.WriteRegistryValue("SOFTWARE\\Level Platforms\\Managed Workplace\\Onsite Manager\\Install", "MBSAInstallationPath", GetMBSAInstallationPath());
        }

        public static string GetMBSAInstallationPath()
        {
            string strInstallationPath = "";
            try
            {
                strInstallationPath = Midalin.MW.OM.Business.Common.MBSAUtil.GetMBSAInstallationPath();
            }
            catch
            {
                // A failed lookup is only a warning, because the path can be set later in the
                // config file; setup goes on with an empty value.
                strInstallationPath = "";
				SetupLog.Warn("MBSA is not installed on this machine. If you install MBSA later, you have to make sure the setting of MBSAInstallationPath is correct in MWExpertSystem config file.");
            }
            return strInstallationPath;
        }

		/// <summary>
		/// Does not launch MBSA setup itself. The user runs it from the page opened by Download,
		/// and this method only waits by polling.
		/// </summary>
		public override void Install(Process installProcess)
		{
			int nWaitCounter = 0;
			int nWaitPeriodInMs = 2000;
			int nWaitTimeoutInSeconds = 30 * 60; //30mins

			// Number of polls: (1800 s × 1000) / 2000 ms = 900 iterations, each followed by a 2 s
			// sleep, which gives the 30-minute limit.
			int nWaitMax = (nWaitTimeoutInSeconds * 1000) / nWaitPeriodInMs;
			bool bContinueToWait = true;

			while (bContinueToWait && nWaitCounter < nWaitMax)
			{
				nWaitCounter++;

                // Checked before the cancel test, so an install that finished just as its window
                // closed counts as success, not as a cancellation.
                if (IsMBSAOK())
                {
                    bContinueToWait = false;
                    break;
                }

                if (bContinueToWait)
                {
                    // The launch must be seen first. Without it, a machine with one or no msiexec
                    // process would look closed on the first poll, before the user ever started
                    // MBSA setup.
                    if (IsMbsaSetupLaunched() && IsMbsaSetupClosed())
                    {
                        // Marks the run as cancelled and stops waiting; the loop still sleeps once
                        // more before it exits.
                        IsInstallCanceled = true;
                        LastError = string.Format(GetInstallResourceManager().GetString("IDS_OMAbortedDueToCancellation"), productName);
                        SetupLog.Warn(LastError);
                        bContinueToWait = false;
                    }
                }
                
				Thread.Sleep(nWaitPeriodInMs);

				// Timeout
				if (nWaitCounter >= nWaitMax && bContinueToWait)
				{
					// Reached only on the last iteration when neither success nor cancellation
					// stopped the wait; the loop then ends because the counter equals nWaitMax.
					LastError = String.Format(GetInstallResourceManager().GetString("IDS_OMAbortedDueToTimeout"), productName);
                    SetupLog.Warn(LastError);
				}
			}
		}

		public override bool IsInstallOK()
		{
			return IsMBSAOK();
		}

		/// <summary>
		/// Always returns true. The path is saved only when MBSA is detected, so a missing MBSA
		/// leaves the registry value untouched.
		/// </summary>
		public override bool Configure()
		{
            if (IsMBSAOK())
                SaveMBSAInstallationPath();

            return true;
		}

		/// <summary>
		/// Returns false only when no browser could be launched. True means a page was opened, not
		/// that anything was downloaded.
		/// </summary>
		public override bool Download()
		{
			//Open browser and let user next self to get MBSA install
			//Show message box asking customer to pick up latest version
			bool ret = true;
			string strCaption = GetInstallResourceManager().GetString("IDS_Download") + " MBSA";
			System.Windows.Forms.MessageBox.Show(GetInstallResourceManager().GetString("IDS_PleaseClickDownloadMBSA"), strCaption);

			string url = "";
			try
			{
                try
                {
                    // GetPrimaryUrl resolves the DownloadUrlKey setting to an address. If it
                    // throws, a fixed download page is used instead so the user still gets a link.
                    url = GetPrimaryUrl(DownloadUrlKey);
                }
                catch(Exception ex)
                {
                    SetupLog.Fatal("MBSA - GetPrimaryUrl() Exception:" + ex.Message);
                    url = "http://www.microsoft.com/en-us/download/details.aspx?id=7558";
                }

                // With UseShellExecute the URL itself is the file name, so the system opens it
                // with the default browser.
                Process process = new Process();
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.FileName = url;
                process.Start();
			}
			catch (Exception e)
			{
				// Guarantees an address for the retry and for the message shown to the user, for
				// example when GetPrimaryUrl returned an empty string and starting it failed.
				if (string.IsNullOrEmpty(url))
				{
					url = "http://www.microsoft.com/en-us/download/details.aspx?id=7558";
				}
				if (Midalin.MW.Install.Business.RequiredComponentsCommon.IsWindows10OrAbove())
				{
					// On Windows 10, launching browser has no privilege to access Admin protected folder. In this case, try to lauch "IExplorer.exe" with target website.
					try
					{
						Process process = new Process();
						process.StartInfo.UseShellExecute = true;
						process.StartInfo.FileName = Environment.ExpandEnvironmentVariables("%ProgramFiles%\\Internet Explorer\\iexplore.exe");
						process.StartInfo.Arguments = url;
						process.Start();
					}
					catch (Exception ex)
					{
						// Both launch attempts failed, so the address is shown in the message box
						// for the user to open by hand.
						ret = false;
						SetupLog.Fatal("On Windows 10+ " + ex.Message);
						LastError = GetInstallResourceManager().GetString("IDS_FailedToLaunchBrowserForMBSA") + Environment.NewLine + url;
						System.Windows.Forms.MessageBox.Show(LastError, strCaption);
					}
				}
				else
				{
					ret = false;
					SetupLog.Fatal(e.Message);
					LastError = GetInstallResourceManager().GetString("IDS_FailedToLaunchBrowserForMBSA") + Environment.NewLine + url;
					System.Windows.Forms.MessageBox.Show(LastError, strCaption);
				}
			}
			return ret;
		}

		public override String GetLastError()
		{
			return LastError;
		}

		private string LastError
		{
			get;
			set;
		}

		public override String GetProductName()
		{
			return productName;
		}

		public override String GetDestinationFolder()
		{
			return null;
		}
		
		public override String GetRequiredDiskSpace()
		{
			return SupportProvider.GetSettingValue(Midalin.MW.Install.Business.Component.EInstallSupportGroupName.WindowsFeatureComponent,
													Midalin.MW.Install.Business.Component.EInstallSupportProductName.MBSA,
													Midalin.MW.Install.Business.Component.EInstallSupportSettingName.RequiredDiskSpaceInKB);
		}

		public override int GetRequiredTimeInSeconds()
		{
			return Convert.ToInt32(SupportProvider.GetSettingValue(Midalin.MW.Install.Business.Component.EInstallSupportGroupName.WindowsFeatureComponent,
																	Midalin.MW.Install.Business.Component.EInstallSupportProductName.MBSA,
																	Midalin.MW.Install.Business.Component.EInstallSupportSettingName.RequiredTimeInSeconds));
		}

		public override bool RequireReboot()
		{
			return requireReboot;
		}

		/// <summary>
		/// Read lazily from the install-support settings and cached; an empty or missing setting is
		/// read again on every access.
		/// </summary>
		public string DownloadUrlKey
		{
			get
			{
				if (string.IsNullOrEmpty(downloadUrlKey))
				{
					downloadUrlKey = SupportProvider.GetSettingValue(Midalin.MW.Install.Business.Component.EInstallSupportGroupName.WindowsFeatureComponent,
															Midalin.MW.Install.Business.Component.EInstallSupportProductName.MBSA,
															Midalin.MW.Install.Business.Component.EInstallSupportSettingName.DownloadUrl);
				}
				return downloadUrlKey;
			}
		}

		protected string PackageFilePath
		{
			get { return string.Empty; }
		}

        /// <summary>
        /// Scans msiexec processes for a main window whose UI Automation name starts with MBSA.
        /// Once one is found, later calls return true at once without scanning.
        /// </summary>
        private bool IsMbsaSetupLaunched()
        {
            if (mbsaSetupLaunched)
                return mbsaSetupLaunched;
            
            Process[] myProcesses = Process.GetProcessesByName("msiexec");
            // Searches only when at least two msiexec processes exist; with one or none, MBSA
            // setup is taken as not yet running.
            if (myProcesses != null && myProcesses.Length > 1)
            {
                foreach (Process p in myProcesses)
                {
                    // A process can exit or refuse access while it is inspected; the empty catch
                    // skips that process and moves on to the next.
                    try
                    {
                        IntPtr mwHandle = p.MainWindowHandle;
                        if (mwHandle != IntPtr.Zero)
                        {
                            AutomationElement element = AutomationElement.FromHandle(mwHandle);
                            if (element != null)
                            {
                                if (element.Current.Name.StartsWith("MBSA", StringComparison.OrdinalIgnoreCase))
                                {
                                    SetupLog.Info("MBSA setup launched. Found - " + element.Current.Name);
                                    this.mbsaSetupLaunched = true;
                                    break;
                                }
                            }
                        }
                    }
                    catch 
                    {
                    }
                }
            }
            // Releases every returned process, including those left uninspected after the break.
            Array.ForEach(myProcesses, p => p.Dispose());
            return this.mbsaSetupLaunched;
        }

        /// <summary>
        /// Reports closed only after the setup has been seen launched and the msiexec count has
        /// fallen back to one or fewer, the same threshold IsMbsaSetupLaunched uses.
        /// </summary>
        private bool IsMbsaSetupClosed()
        {
            bool isClosed = false;
            Process[] myProcesses = Process.GetProcessesByName("msiexec");
            if (myProcesses == null || (myProcesses != null && myProcesses.Length <= 1))
            {
                if (this.mbsaSetupLaunched)
                {
                    if (myProcesses != null)
                        SetupLog.Info("MBSA setup launched but now it was closed as MBSA msiexec process count is " + myProcesses.Length);
                    else
                        SetupLog.Info("MBSA setup launched but now it was closed as MBSA msiexec does not exist any more.");
                    isClosed = true;
                }
            }
            Array.ForEach(myProcesses, p => p.Dispose());
            return isClosed;
        }
	}
}
