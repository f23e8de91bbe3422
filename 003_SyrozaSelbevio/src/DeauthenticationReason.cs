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
        // Reasons the Android app gives or maps to a message; the first four are the core's own
        UserMadePending = PlayingElsewhere,
        UserDeauthorized = UserDeauthenticated,
        RenewalFailure = UnauthorizedRequest,
        SessionExpired = ExpiredCredentials,
        CouldntRenew = NewUserLogin + 1,
        MissingUser,
        PlaybackDenied,
        TestDeauth
    }
}
