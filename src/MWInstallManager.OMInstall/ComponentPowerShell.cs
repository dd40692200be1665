/*
 * Makes Windows PowerShell available by enabling it as a Windows feature: DISM on OS versions
 * above 6.2, servermanagercmd on Windows Server 2008, and nothing on other systems. Download
 * fetches a standalone package only on systems not above 6.2, choosing the setting and file name
 * by architecture and OS generation through DownloadUrlKey and PackageFilePath. Install waits up
 * to 30 minutes and reports a reboot need through RequireReboot.
 */
using System;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;
using Midalin.MW.Install.Business;
using Midalin.MW.Install.Business.Component;

namespace MWInstallManager.OMInstall
{
	public class ComponentPowerShell : OMComponent
	{
		private string productName = "Windows PowerShell 1.0";
		private bool requireReboot = false;
		private string downloadUrlKey = null;
		private string _packagefilePath;

		public ComponentPowerShell(InstallPreferenceXmlProvider preferenceProvider, Midalin.MW.Install.Business.Component.InstallSupportXmlProvider installSupportProvider)
			: base(preferenceProvider, installSupportProvider)
		{}

		/// <summary>
		/// Unsupported systems are only logged; the method returns with LastError unchanged,
		/// leaving the outcome to IsInstallOK.
		/// </summary>
		public override void Install(Process installProcess)
		{
			SetupLog.Info("Installing Window PowerShell 2.0, which is required by SQL Server Management Studio 2014 Express.");
			string windowsLabel;
			string command = "";
			string arguments = "";
			if (RequiredComponentsCommon.IsOSVersionAbove62())
			{
				// Win Server 2012 Or above or Win 8 or above, 
				command = "DISM.exe";
				// /All also enables the parent features this feature depends on, and /Quiet with
				// /NoRestart keeps DISM silent so a reboot need comes back only as the exit code.
				arguments = "/Quiet /NoRestart /Online /Enable-Feature /FeatureName:MicrosoftWindowsPowerShellV2 /All";				
			}
			else if (RequiredComponentsCommon.IsWindows2008(out windowsLabel))
			{			
				//Win Server 2008 or R2
				command = "servermanagercmd.exe";
				arguments = "-install PowerShell";
			}
			else
			{
				SetupLog.Info(string.Format("Not supported operating system {0}.", Environment.OSVersion.ToString()));
				return;
			}
			installProcess.StartInfo.FileName = command;
			installProcess.StartInfo.Arguments = arguments;
			// Shell execution is off so that CreateNoWindow takes effect and the tool runs without
			// a console window.
			installProcess.StartInfo.UseShellExecute = false;
			installProcess.StartInfo.CreateNoWindow = true;
			installProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			installProcess.Start();

			// The wait is 30 × 60 × 1000 = 1,800,000 ms; on timeout only LastError is set.
			bool exited = installProcess.WaitForExit(30 * 60 * 1000);
			if (exited)
			{
				// Capture the exit code
				if (installProcess.ExitCode == WindowsSetupProgram.ExitCodeRebootRequired)
				{
					SetupLog.Info(string.Format("Require a reboot for {0} installation.", productName));
					this.requireReboot = true;
				}
				else
				{
					SetupLog.Info(string.Format("{0} installation ExitCode = {1} ", productName, installProcess.ExitCode.ToString()));
				}
			}
			else
			{
				LastError = String.Format(GetInstallResourceManager().GetString("IDS_OMAbortedDueToTimeout"), productName);
				SetupLog.Info(LastError);
			}

		}

		public override bool IsInstallOK()
		{
			// version 1 or 2 are OK
			return RequiredComponentsCommon.IsPowerShell_OK("1");
		}

		public override bool Configure()
		{
			return true;
		}

		public override bool Download()
		{
			bool ret = true;
			// Systems above 6.2 use DISM, which needs no package, so nothing is downloaded and the
			// result is true.
			if (!RequiredComponentsCommon.IsOSVersionAbove62())
			{
				ret = DownloadPackage(PackageFilePath, DownloadUrlKey);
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
			// Disk space is read from the .NET Framework 4.0 entries, like the required time
			// below.
			return SupportProvider.GetSettingValue(EInstallSupportGroupName.Framework, EInstallSupportProductName.Framework40, EInstallSupportSettingName.RequiredDiskSpaceInKB);
		}

		public override int GetRequiredTimeInSeconds()
		{
			return Convert.ToInt32(SupportProvider.GetSettingValue(EInstallSupportGroupName.Framework, //Keep the same as .net framework
																	EInstallSupportProductName.Framework40,
																	EInstallSupportSettingName.RequiredTimeInSeconds));
		}

		public override bool RequireReboot()
		{
			return requireReboot;
		}

		/// <summary>
		/// Picks one of four settings: 64-bit above 6 gives DownloadUrl_x64_Win6, other 64-bit
		/// gives DownloadUrl_x64_Win5, 32-bit above 6 gives DownloadUrl_x86_Win6, and anything else
		/// gives DownloadUrl_x86. The initial DownloadUrl value is always replaced, and the result
		/// is cached once non-empty.
		/// </summary>
		public string DownloadUrlKey
		{
			get
			{
				if (string.IsNullOrEmpty(downloadUrlKey))
				{
					EInstallSupportSettingName settingName = EInstallSupportSettingName.DownloadUrl;
					if (Environment.Is64BitOperatingSystem)
					{
						if (RequiredComponentsCommon.IsOSVersionAbove6())
							settingName = EInstallSupportSettingName.DownloadUrl_x64_Win6;
						else
							settingName = EInstallSupportSettingName.DownloadUrl_x64_Win5;
					}
					else
					{
						if (RequiredComponentsCommon.IsOSVersionAbove6())
							settingName = EInstallSupportSettingName.DownloadUrl_x86_Win6;
						else
							settingName = EInstallSupportSettingName.DownloadUrl_x86;
					}
					downloadUrlKey = SupportProvider.GetSettingValue(EInstallSupportGroupName.Framework,
															EInstallSupportProductName.PowerShell,
															settingName);
				}
				return downloadUrlKey;
			}
		}

		/// <summary>
		/// Makes the same four-way choice as DownloadUrlKey, giving for example PackageRoot\x64
		/// plus the .msu name on a 64-bit OS above 6. The path is cached, but CreatePath runs on
		/// every access.
		/// </summary>
		protected string PackageFilePath
		{
			get
			{
				if (string.IsNullOrEmpty(_packagefilePath))
				{
					_packagefilePath = PackageRoot;
					if (Environment.Is64BitOperatingSystem)
					{
						_packagefilePath = Path.Combine(_packagefilePath, "x64");
						if (RequiredComponentsCommon.IsOSVersionAbove6())
							_packagefilePath = Path.Combine(_packagefilePath, "Windows6.0-KB928439-x64.msu");
						else
							_packagefilePath = Path.Combine(_packagefilePath, "WindowsServer2003.WindowsXP-KB926139-v2-x64-ENU.exe");
					}
					else
					{
						_packagefilePath = Path.Combine(_packagefilePath, "x86");
						if (RequiredComponentsCommon.IsOSVersionAbove6())
							_packagefilePath = Path.Combine(_packagefilePath, "Windows6.0-KB928439-x86.msu");
						else
							_packagefilePath = Path.Combine(_packagefilePath, "WindowsServer2003-KB926139-v2-x86-ENU.exe");
					}
				}
				base.CreatePath(_packagefilePath);
				return _packagefilePath;
			}
		}
	}
}
