namespace Midalin.MW.OM.Business.Common
{
    /// <summary>
    /// the dwLogonType of advapi32's LogonUser
    /// </summary>
    public enum LogonType
    {
        LOGON32_LOGON_SERVICE = 5
    }
}
