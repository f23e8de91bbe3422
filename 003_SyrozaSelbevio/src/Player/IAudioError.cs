/*
 * Audio error contract: a description, error info and a stop-playback flag.
 */
namespace Syroza.Selbevio.Player
{
    public interface IAudioError
    {
        bool StopPlayback { get; }
        string Description { get; }
        TrackPlaybackInfoError Info { get; }
    }
}
