// Stand-in of the Android platform: the info codes of android.media.MediaPlayer (MEDIA_INFO_*).
namespace Android.Media {

	public enum MediaInfo {
		BufferingStart = 701,
		BufferingEnd = 702
	}
}
