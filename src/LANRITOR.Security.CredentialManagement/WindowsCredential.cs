namespace LANRITOR.Security.CredentialManagement
{
    /// <summary>
    /// a Windows account and its password
    /// </summary>
    public class WindowsCredential
    {
        public string UserName { get; set; }
        public string Domain { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// "DOMAIN\user"; the bare user name when there is no domain
        /// </summary>
        public string GetFullyQualifiedUserName()
        {
            return string.IsNullOrEmpty(Domain) ? UserName : Domain + "\\" + UserName;
        }
    }
}
