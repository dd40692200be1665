namespace LANRITOR.Setup
{
    public static class MWProductKey
    {
        /// <summary>
        /// the HKLM key of the Onsite Manager / Device Manager install settings
        /// </summary>
        public const string RegRootKeyInstall = @"SOFTWARE\QuaveNo\Managed Workplace\Onsite Manager\Install";
    }
}
