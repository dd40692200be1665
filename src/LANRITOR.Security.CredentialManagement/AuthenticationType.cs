namespace LANRITOR.Security.CredentialManagement
{
    /// <summary>
    /// what a stored credential is for
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>the Onsite Manager's Windows service account</summary>
        OM
    }
}
