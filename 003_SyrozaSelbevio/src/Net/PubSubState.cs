/*
 * Pub/sub connection states; Disconnected is 0, the value of an unset field.
 */
namespace Syroza.Selbevio.Net
{
    public enum PubSubState {
        Disconnected,
        Connecting,
        Connected,
        Reconnecting
    }
}
