/*
 * Playback modes; Normal is 0 and the default.
 */
namespace Syroza.Selbevio.Player
{
    public enum AudioPlaybackMode
    {
        Normal,
        Gapless,
        RemoteStreaming
    }
}
