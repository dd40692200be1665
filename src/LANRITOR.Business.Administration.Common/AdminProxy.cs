using LANRITOR.Business.Administration.Common.Install;

namespace LANRITOR.Business.Administration.Common
{
    /// <summary>
    /// the way to the Service Center's administration services; CurrentAdminProxy is the one in use
    /// </summary>
    public abstract class AdminProxy
    {
        public static AdminProxy CurrentAdminProxy { get; set; }

        public abstract IOMInstallerServiceV8 GetInstallerService();
    }
}
