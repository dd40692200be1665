namespace LANRITOR.Common.OMInstall
{
    /// <summary>
    /// file names inside the OM (Onsite Manager) and OML (Device Manager) packages
    /// </summary>
    public static class OMPackageNameString
    {
        public const string OM_Setup_MSI_Name = "Managed Workplace Onsite Manager.msi";
        public const string OM_Hotfix_EXE_Name = "OMHotfix.exe";
        public const string OM_HFSecondaryFileName_7z = "OMHotfix.7z";
        public const string OML_Setup_MSI_Name = "Managed Workplace Device Manager.msi";
        public const string OML_Hotfix_EXE_Name = "OMLHotfix.exe";
        public const string OML_HFSecondaryFileName_7z = "OMLHotfix.7z";
    }
}
