using Midalin.MW.IIS.Business;
using System.ServiceProcess;
using System.Management;
using LANRITOR.Common;
using System.DirectoryServices;
using Midalin.MW.OM.Business.Common;

namespace LANRITOR.Common.OMInstall
{
    public interface IMWSettingProvider
    {
        string GetValue(string strKey);
        void SaveValue(string strKey, string strValue);
    }
}
