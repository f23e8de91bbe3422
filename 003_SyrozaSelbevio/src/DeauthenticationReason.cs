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
        NewUserLogin
    }
}
