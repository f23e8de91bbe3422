// Stand-in of the Android platform: the audio focus changes and requests of android.media.AudioManager (AUDIOFOCUS_*).
namespace Android.Media {

	public enum AudioFocus {
		Gain = 1,
		Loss = -1,
		LossTransient = -2,
		LossTransientCanDuck = -3
	}
}
