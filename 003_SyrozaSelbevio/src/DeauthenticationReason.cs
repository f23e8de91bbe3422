namespace Syroza.Selbevio
{
    /// <summary>
    /// Why a session ended; None is the default value.
    /// </summary>
    public enum DeauthenticationReason
    {
        None,
        InvalidCredentials,
        PlayingElsewhere,
        UserDeauthenticated,
        ExpiredCredentials,
        UnauthorizedRequest,
        ForbiddenRequest,
        NewUserLogin,
        // Reasons the Android app gives or maps to a message
        UserMadePending,
        UserDeauthorized,
        RenewalFailure,
        CouldntRenew,
        MissingUser,
        SessionExpired,
        PlaybackDenied,
        TestDeauth
    }
}
