namespace Midalin.MW.Install.Business.Component
{
    /// <summary>
    /// Values follow declaration order; inserting a member renumbers every member after it.
    /// </summary>
    public enum EInstallSupportProductName
    {
        DOT_NET_46,
        Framework40,
        MBSA,
        OnsiteManager,
        PowerShell,
        SQLExpressServer,
        SQLManagementStudio,
        SupportTools,
        UltraVNC,
        WindowsInstaller,

        // .NET 3.5, WinRM and the Group Policy Management Console
        DOT_NET_35,
        Gpmc,
        WSMan
    }
}
