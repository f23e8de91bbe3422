/*
 * Player lifecycle states; Resetting, not Reset, is 0 and so the default.
 */
namespace Syroza.Selbevio.Player
{
    public enum AudioPlayerState
    {
        Resetting,
        Reset,
        Ready,
        Preparing,
        Prepared,
        Completed,
        Error,
        Uninitializing,
        Uninitialized
    }
}
