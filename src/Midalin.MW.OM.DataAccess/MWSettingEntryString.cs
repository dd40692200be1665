/*
 * Gives each setting name as a constant whose value is spelled like its identifier, so code that
 * reads or writes MWSetting.xml or MWConfig uses one spelling. DataBaseUtil.UseGlobalSettings
 * takes its value from UseGlobal.
 */
namespace Midalin.MW.OM.DataAccess
{
    /// <summary>
    /// the setting names shared by MWSetting.xml and the MWConfig table
    /// </summary>
    public static class MWSettingEntryString
    {
        /// <summary>
        /// The string value is the key as stored. Renaming the constant is harmless, but changing
        /// its value means settings already written under the old name are no longer found.
        /// </summary>
        public const string CustomerGuid = "CustomerGuid";
        public const string VarDomainName = "VarDomainName";
        public const string InstallType = "InstallType";
        public const string PackageType = "PackageType";
        public const string NewInstallVersion = "NewInstallVersion";
        public const string HostedInstall = "HostedInstall";
        /// <summary>
        /// DataBaseUtil.UseGlobalSettings is defined as this constant, so changing this value
        /// changes the name looked up through both.
        /// </summary>
        public const string UseGlobal = "UseGlobal";
        public const string IsSecondaryPackageLocal = "IsSecondaryPackageLocal";
        public const string SCURL = "SCURL";
        public const string SCMessagingURL = "SCMessagingURL";
        public const string TemplateGuid_Setup = "TemplateGuid_Setup";
        public const string TemplateGuid_Hotfix = "TemplateGuid_Hotfix";
        public const string CustomerContact_Name = "CustomerContact_Name";
        public const string CustomerContact_Address = "CustomerContact_Address";
        public const string CustomerContact_Phone = "CustomerContact_Phone";
        public const string CustomerContact_Email = "CustomerContact_Email";
        public const string VarContact_Name = "VarContact_Name";
        public const string VarContact_Address = "VarContact_Address";
        public const string VarContact_Phone = "VarContact_Phone";
        public const string VarContact_Email = "VarContact_Email";
    }
}
