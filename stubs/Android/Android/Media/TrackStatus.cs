// Stand-in of the Android platform: the status codes of android.media.AudioTrack.
namespace Android.Media {

	public enum TrackStatus {
		Success = 0,
		Error = -1,
		ErrorBadValue = -2,
		ErrorInvalidOperation = -3
	}
}
