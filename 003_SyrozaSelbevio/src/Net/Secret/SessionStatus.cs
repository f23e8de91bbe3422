namespace Syroza.Selbevio.Net.Secret
{
    /// <summary>
    /// Uninitialized is zero and so the starting status.
    /// </summary>
    public enum SessionStatus {
        Uninitialized,
        Connecting,
        Ready,
        Login,
        // The session's names for the same states: signing in, and signed out needing a login.
        Authenticating = Connecting,
        NotAuthenticated = Login
    }
}
