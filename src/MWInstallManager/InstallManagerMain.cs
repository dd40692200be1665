/*
 * Builds a small dialog in code, and its Load handler then picks one of two paths. With a setting
 * provider, a BackgroundWorker runs Install.InstallNow off the UI thread while a one-second timer
 * copies the installer's current status into the label; the completion handler turns the outcome
 * into text. Without a provider, the timer instead polls the registry until an exit code appears.
 * In both paths ShowResult ends the wait: it stops the timer, fills the bar and enables OK.
 * Closing is refused while the worker is busy.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LANRITOR.Common.OMInstall;
using LANRITOR.Setup;
using Midalin.MW.Install.Business;

namespace MWInstallManager
{
    /// <summary>
    /// the window of the DM manual new install. With a setting provider it runs the install on a background worker,
    /// showing its current status and then its result; without one and with ShowDMNewInstallResult set (after a reboot,
    /// while the MWInstallLauncher service resumes the install) it shows the result that run saves in the registry.
    /// </summary>
    class InstallManagerMain : Form
    {
        private const string DMProductName = "Managed Workplace Device Manager";

        /// <summary>
        /// Null in the result-only mode; the Load and Tick handlers branch on it.
        /// </summary>
        private readonly IMWSettingProvider _settingProvider;
        private readonly MWInstallResourceManager _resourceManager = new MWInstallResourceManager();
        private readonly Label _statusLabel = new Label();
        private readonly ProgressBar _progressBar = new ProgressBar();
        private readonly Button _closeButton = new Button();
        /// <summary>
        /// A Windows Forms timer, so Tick runs on the UI thread and may update the controls
        /// directly.
        /// </summary>
        private readonly Timer _statusTimer = new Timer();
        private BackgroundWorker _installWorker;
        private Install _installer;

        public InstallManagerMain()
            : this(null)
        {
        }

        public InstallManagerMain(IMWSettingProvider settingProvider)
        {
            _settingProvider = settingProvider;

            Text = DMProductName;
            ClientSize = new Size(460, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            _statusLabel.SetBounds(15, 15, 430, 60);
            _progressBar.SetBounds(15, 80, 430, 20);
            // Marquee animates with no known progress value; ShowResult switches to Blocks to show
            // a full bar.
            _progressBar.Style = ProgressBarStyle.Marquee;
            _closeButton.SetBounds(365, 112, 80, 26);
            _closeButton.Text = "OK";
            // Stays disabled until ShowResult, so OK can't dismiss the dialog before there is a
            // result.
            _closeButton.Enabled = false;
            _closeButton.Click += (sender, e) => Close();
            Controls.Add(_statusLabel);
            Controls.Add(_progressBar);
            Controls.Add(_closeButton);

            _statusTimer.Interval = 1000;
            _statusTimer.Tick += StatusTimer_Tick;
            Load += InstallManagerMain_Load;
            FormClosing += InstallManagerMain_FormClosing;
        }

        public bool ShowDMNewInstallResult { get; set; }

        private void InstallManagerMain_Load(object sender, EventArgs e)
        {
            if (_settingProvider != null)
            {
                _installWorker = new BackgroundWorker();
                _installWorker.DoWork += InstallWorker_DoWork;
                _installWorker.RunWorkerCompleted += InstallWorker_RunWorkerCompleted;
                _installWorker.RunWorkerAsync();
                _statusTimer.Start();
            }
            else if (ShowDMNewInstallResult)
            {
                // Stays on screen until the timer finds the exit code. If neither a provider nor
                // ShowDMNewInstallResult is set, nothing starts and OK stays disabled.
                _statusLabel.Text = string.Format(_resourceManager.GetString("IDS_WaitingForInstalling"), DMProductName);
                _statusTimer.Start();
            }
        }

        private void InstallWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. _installer is assigned here, so the timer must check it
            // for null before reading the status.
            _installer = new Install(_settingProvider, false);
            _installer.ManualDMNewInstall = true;
            SetupLog.Info("Start manual " + _installer.MWProductName + " new install.");
            // The bool from InstallNow reaches RunWorkerCompleted through e.Result.
            e.Result = _installer.InstallNow();
        }

        private void InstallWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string result;
            // e.Error is checked first because reading e.Result after DoWork threw would itself
            // throw.
            if (e.Error != null)
            {
                SetupLog.Fatal("Manual DM new install exception: " + e.Error);
                result = _resourceManager.GetString("IDS_FailedToInstall") + " " + DMProductName + " - " + _resourceManager.GetString("IDS_UnexpectedErrorOccurred");
            }
            else if ((bool)e.Result)
            {
                result = _installer.MWProductName + " " + _resourceManager.GetString("IDS_InstallSuccessfully");
                SetupLog.Info(result);
            }
            else
            {
                // On a false result, the installer's FriendlyError is shown and logged as it is.
                result = _installer.FriendlyError;
                SetupLog.Fatal(result);
            }

            ShowResult(result);
        }

        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            if (_settingProvider != null)
            {
                // _installer may still be null before DoWork assigns it. Once the worker has
                // finished, the label belongs to the completion handler.
                if (_installer != null && _installWorker.IsBusy)
                {
                    _statusLabel.Text = _installer.CurrentInstallStatus;
                }
                return;
            }

            // the result of the install the MWInstallLauncher service resumed after the reboot
            string exitCode = SetupHelper.ReadRegistryValue(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmExitCode);
            // An empty value means the resumed install has not written its exit code yet, so the
            // timer keeps polling every second.
            if (exitCode.Length == 0)
            {
                return;
            }

            // Only "0" counts as success. Any other code, say "5", shows the error text saved next
            // to it.
            if (exitCode == "0")
            {
                ShowResult(DMProductName + " " + _resourceManager.GetString("IDS_InstallSuccessfully"));
            }
            else
            {
                ShowResult(SetupHelper.ReadRegistryValue(MWProductKey.RegRootKeyInstall, CommonConst.RegKeyDmExitError));
            }
        }

        private void ShowResult(string result)
        {
            // The timer is stopped first so that a later tick can't overwrite the result.
            _statusTimer.Stop();
            _statusLabel.Text = result;
            _progressBar.Style = ProgressBarStyle.Blocks;
            _progressBar.Value = _progressBar.Maximum;
            _closeButton.Enabled = true;
        }

        private void InstallManagerMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // the install must not be cut off by closing its window
            if (_installWorker != null && _installWorker.IsBusy)
            {
                // Keeps the window open while InstallNow still runs; once the worker is done,
                // closing goes ahead.
                e.Cancel = true;
            }
        }
    }
}
