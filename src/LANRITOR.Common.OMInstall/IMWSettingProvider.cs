/*
 * Contract for reading and saving string setting values by string key.
 */
namespace LANRITOR.Common.OMInstall
{
    public interface IMWSettingProvider
    {
        string GetValue(string strKey);
        void SaveValue(string strKey, string strValue);
    }
}
