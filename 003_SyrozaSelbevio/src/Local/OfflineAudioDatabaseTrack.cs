using Syroza.Data;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Local
{
    /// <summary>
    /// One row of the offline audio index: the track, its encrypted playback key and its version,
    /// and the media type and quality it was downloaded in.
    /// </summary>
    public class OfflineAudioDatabaseTrack
    {
        public ObjectKey TrackKey { get; set; }
        public int PlaybackKeyVersion { get; set; }
        public byte [] PlaybackKey { get; set; }
        public string MediaType { get; set; }
        public StreamQuality MediaQuality { get; set; }
    }
}
