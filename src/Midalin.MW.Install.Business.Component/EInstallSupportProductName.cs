namespace Midalin.MW.Install.Business.Component
{
    public enum EInstallSupportProductName
    {
        DOT_NET_46,
        Framework40,
        MBSA,
        OnsiteManager,
        SQLExpressServer,
        SQLManagementStudio,
        SupportTools,
        UltraVNC,
        WindowsInstaller
    }
}
