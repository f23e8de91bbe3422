// Stand-in of the Android platform: the old channel configurations of android.media.AudioFormat (CHANNEL_CONFIGURATION_*).
namespace Android.Media {

	public enum ChannelConfiguration {
		Stereo = 3
	}
}
