/*
 * Fixed error record for a stream load that failed for an unspecified reason; it reports
 * LoadStreamError and does not ask for playback to stop.
 */
using Syroza.Selbevio.Player;

namespace Selbevio.Android.Player
{
    internal class UnknownLoadStreamError : IAudioError
    {
        public UnknownLoadStreamError()
        {
            Description = "UnknownLoadStreamError";
            StopPlayback = false;
            Info = TrackPlaybackInfoError.LoadStreamError;
        }

        public string Description { get; private set; }
        public bool StopPlayback { get; private set; }
        public TrackPlaybackInfoError Info { get; private set; }
    }
}
