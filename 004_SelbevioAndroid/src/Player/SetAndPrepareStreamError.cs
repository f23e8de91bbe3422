/*
 * Fixed audio error for a live stream that failed to be set up: it reports LiveStreamFailed with
 * StopPlayback false, and the private setters keep these values unchanged after construction.
 */
using Android.Util;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Data;

namespace Selbevio.Android.Player
{
    class SetAndPrepareStreamError : global::Syroza.Selbevio.Player.IAudioError
    {
        public SetAndPrepareStreamError()
        {
            Description = "SetAndPrepareStreamError";
            StopPlayback = false;
            Info = TrackPlaybackInfoError.LiveStreamFailed;
        }

        public string Description { get; private set; }
        public bool StopPlayback { get; private set; }
        public TrackPlaybackInfoError Info { get; private set; }
    }
}
