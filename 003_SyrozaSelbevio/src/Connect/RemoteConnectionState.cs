/*
 * Stages of a remote casting connection, including a failed attempt.
 */
namespace Syroza.Selbevio.Connect
{
    public enum RemoteConnectionState
    {
        Disconnected,
        Connecting,
        Connected,
        ConnectionFailed
    }

}
