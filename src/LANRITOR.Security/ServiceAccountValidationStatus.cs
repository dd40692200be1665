namespace LANRITOR.Security
{
    /// <summary>
    /// what the configuration found out about the MW service account
    /// </summary>
    public enum ServiceAccountValidationStatus
    {
        /// <summary>not validated, or its logon failed</summary>
        NotValidated = 0,

        /// <summary>the account logs on with its password; set by ConfigureOM once the account has been reset for this site</summary>
        DifferentGUID
    }
}
