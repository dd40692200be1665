namespace MWInstallManager.OMInstallUI
{
    /// <summary>
    /// The outcome of an installation, as the wizard shows it on its last step.
    /// </summary>
    public class InstallationResult
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }

        public bool RebootPending { get; set; }

        public bool WSManRebootPending { get; set; }
    }
}
