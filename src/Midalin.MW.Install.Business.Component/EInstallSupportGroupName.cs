/*
 * Each name, as ToString writes it, must equal a Group's Name attribute in the support XML.
 */
namespace Midalin.MW.Install.Business.Component
{
    public enum EInstallSupportGroupName
    {
        DOT_NET,
        Framework,
        MiscellaneousComponents,
        OperatingSystemComponent,
        Platform,
        SQLComponent,
        WindowsFeatureComponent
    }
}
