// Stand-in of the Android platform: the error codes of android.media.MediaPlayer (MEDIA_ERROR_*).
namespace Android.Media {

	public enum MediaError {
		Unknown = 1,
		ServerDied = 100
	}
}
