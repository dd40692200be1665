namespace LANRITOR.Common.OMInstall
{
    public enum EComponentSettingName
    {
        DestinationFolder,
        // the SQL Express component reads its folder, saved as DestinationFolder, under this name
        InstallPath = DestinationFolder,
        AutoScanLocalSubnet,
        CustomerGuid,
        OMServiceAccount,
        OMServicePassword
    }
}
