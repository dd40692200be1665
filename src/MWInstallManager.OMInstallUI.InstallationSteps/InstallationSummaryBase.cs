/*
 * Base for each wizard step's data. It holds the OmInstallManager given at construction, the
 * install type, and a busy flag with its message, and every setter raises a change notice through
 * MVVM Light's ViewModelBase. Subclasses decide whether their step is skipped and do the actual
 * checks. Callers use Validate, which only forwards to ValidateInternal, and ClearValidation
 * resets whatever a failed check set.
 */
using GalaSoft.MvvmLight;
using MWInstallManager.OMInstall;

namespace MWInstallManager.OMInstallUI.InstallationSteps
{
    /// <summary>
    /// What one step of the wizard collects, with its validation and whether the step is skipped.
    /// </summary>
    public abstract class InstallationSummaryBase : ViewModelBase
    {
        private OMInstallManagerType installType;
        private bool isBusy;
        private string busyMessage;

        protected InstallationSummaryBase(OmInstallManager omInstallManager)
        {
            this.OMInstallManager = omInstallManager;
        }

        public OmInstallManager OMInstallManager { get; private set; }

        public OMInstallManagerType InstallType
        {
            get { return installType; }
            set { installType = value; RaisePropertyChanged("InstallType"); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; RaisePropertyChanged("IsBusy"); }
        }

        public string BusyMessage
        {
            get { return busyMessage; }
            set { busyMessage = value; RaisePropertyChanged("BusyMessage"); }
        }

        public abstract bool SkipStep { get; }

        public bool Validate()
        {
            return ValidateInternal();
        }

        public abstract bool ValidateInternal();

        public abstract void ClearValidation();
    }
}
