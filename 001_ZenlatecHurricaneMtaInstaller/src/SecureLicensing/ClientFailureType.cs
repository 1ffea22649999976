namespace Zenlatec.Hurricane.MtaInstaller.SecureLicensing
{
    /// <summary>
    /// Licensing outcome codes with explicit numbers. Only zero means success, and 6 is a warning
    /// rather than a failure.
    /// </summary>
    public enum ClientFailureType
    {
        //Success
        Success = 0,
        //License code invalid
        LicenseCodeNotExists = 1,
        LicenseCodeVoided = 2,
        LicenseCodeExpired = 3,
        LicenseCodeInvalidProduct = 4,

        //failure to authenticate
        AuthorizationFailureOverLimit = 5,

        //warning to authenticate
        AuthorizationWarningOverLimit = 6,

        //grace period expired
        AuthorizationErrorGracePeriodExpired = 7,

        //General error
        ClientErrorParsingReponse = 8, //problem parsing license
        AuthorizationErrorCouldNotConnect = 9, //licensing service error e.g. IIS authorization stuff happened
        ClientErrorClockTurnedBack = 10, //we think the clock turned back so we want to prevent a grace period bypass
        ClientErrorNotLicensed = 11,

        //User should never somehow see this...
        AuthorizationFailureOverLimitNoOverride = 12,

    }
}
