/*
 * Names the settings a component reads from the support XML; each name, as ToString writes it,
 * must equal a Setting's Name attribute, so renaming a member makes its lookup return null.
 */
namespace Midalin.MW.Install.Business.Component
{
    public enum EInstallSupportSettingName
    {
        AVERAGE_INSTALL_TIME,
        DISK_SPACE,
        DownloadUrl,
        DownloadUrl_x64_Win5,
        DownloadUrl_x64_Win6,
        DownloadUrl_x86,
        DownloadUrl_x86_Win6,
        RequiredDiskSpace,
        RequiredDiskSpaceInKB,
        RequiredTime,
        RequiredTimeInSeconds,
        URL_X64,
        URL_X86,
        x64DownloadUrlKey,
        x64DownloadUrlKeyForW2003,
        x64DownloadUrlKeyForW2008OrVista,
        x86DownloadUrlKey,
        x86DownloadUrlKeyForW2003,
        x86DownloadUrlKeyForW2008OrVista
    }
}
