/*
 * Drives the installation step's progress bar. Once the control becomes visible, a background
 * worker raises a counter by one about every second and reports it. The UI-thread handler then
 * merges that counter with the progress value kept in the InstallationSummary reached through the
 * DataContext. The worker's loop never ends, so it is started only when it is not already running.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MWInstallManager.OMInstall;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// Interaction logic for InstallationControl.xaml
    /// </summary>
    public partial class InstallationControl : UserControl
    {
        public InstallationControl()
        {
            InitializeComponent();

            worker.DoWork += worker_DoWork;
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += worker_ProgressChanged;
            this.IsVisibleChanged += InstallationControl_IsVisibleChanged;
        }

        /// <summary>
        /// RunWorkerAsync throws if the worker is already running, so the IsBusy check lets the
        /// control be hidden and shown again without a second start.
        /// </summary>
        private void InstallationControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                if (!worker.IsBusy)
                {
                    worker.RunWorkerAsync();
                }
            }
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Loops for the life of the worker, raising the counter and reporting it about once
            // per second.
            while (true)
            {
                System.Threading.Interlocked.Increment(ref progress);
                worker.ReportProgress(progress);
                System.Threading.Thread.Sleep(1000);
            }
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread, and needs a DataContext that is an InstallationStep whose
            // Summary is an InstallationSummary. If the summary is ahead of the counter and below
            // its maximum, the counter jumps to it; otherwise the counter is written into the
            // summary. For example, summary 40 with maximum 100 and tick 12 sets progress to 40,
            // so the next tick reports 41.
            if ((((this.DataContext as InstallationStep).Summary as InstallationSummary).CurrentProgressBarValue > e.ProgressPercentage)
                && ((this.DataContext as InstallationStep).Summary as InstallationSummary).CurrentProgressBarValue < ((this.DataContext as InstallationStep).Summary as InstallationSummary).ProgressBarMaximumValue)
            {
                progress = ((this.DataContext as InstallationStep).Summary as InstallationSummary).CurrentProgressBarValue;
            }
            else
            {
                progress = e.ProgressPercentage;
                ((this.DataContext as InstallationStep).Summary as InstallationSummary).CurrentProgressBarValue = e.ProgressPercentage;
            }
        }

        private int progress = 0;
        private readonly BackgroundWorker worker = new BackgroundWorker();
    }
}
