namespace MWInstallManager.OMInstallUI
{
    /// <summary>
    /// The outcome of registering the Onsite Manager with the Service Center.
    /// </summary>
    public class RegistrationResult
    {
        public bool Succeeded { get; set; }

        public string ErrorMessage { get; set; }
    }
}
