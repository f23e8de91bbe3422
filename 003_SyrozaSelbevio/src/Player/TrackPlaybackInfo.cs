/*
 * Bundles what playing one track needs: its key and data, the stream URI, the encrypted playback
 * key with its version, stream type and quality, flags, and any error.
 */
using Syroza.Data;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Player
{
	public class TrackPlaybackInfo
	{
		public ObjectKey TrackKey { get; set; }
		public Track Track { get; set; }
		public System.Uri TrackUri { get; set; }
		public byte[] EncryptedPlaybackKey { get; set; }
		public long PlaybackKeyVersion { get; set; }
		public bool IsManualPlay { get; set; }
		public string StreamType { get; set; }
		public StreamQuality StreamQuality { get; set; }
		public TrackPlaybackInfoError Error { get; set; }
		public bool IsOfflineStreamable { get; set; }
		public bool ShouldGetAd { get; set; }
	}
}
