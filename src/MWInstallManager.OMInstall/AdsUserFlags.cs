/*
 * Bit values of the ADS_UF user-account control flags; each member is a single bit, so values can
 * be OR-ed together into one flag word.
 */
namespace MWInstallManager.OMInstall
{
    public enum AdsUserFlags
    {
        AccountDisabled = 0X00000002,       // ADS_UF_ACCOUNTDISABLE
        ProfileRequired = 0X00000008,       // ADS_UF_HOMEDIR_REQUIRED
        NormalAccount = 0X00000200,         // ADS_UF_NORMAL_ACCOUNT
        PasswordDoesNotExpire = 0X00010000, // ADS_UF_DONT_EXPIRE_PASSWD
        /// <summary>
        /// Shares 0x10000 with PasswordDoesNotExpire, so both names denote the same value.
        /// </summary>
        DontExpirePassword = 0X00010000,    // ADS_UF_DONT_EXPIRE_PASSWD
        TRUSTED_FOR_DELEGATION = 0X00080000 // ADS_UF_TRUSTED_FOR_DELEGATION
    }
}
