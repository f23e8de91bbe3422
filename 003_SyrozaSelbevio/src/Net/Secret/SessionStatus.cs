namespace Syroza.Selbevio.Net.Secret
{
    /// <summary>
    /// Uninitialized is zero and so the starting status.
    /// </summary>
    public enum SessionStatus {
        Uninitialized,
        Connecting,
        Ready
    }
}
