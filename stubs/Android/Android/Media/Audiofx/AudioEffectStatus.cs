// Stand-in of the Android platform: the status codes android.media.audiofx.AudioEffect returns.
namespace Android.Media.Audiofx {

	public enum AudioEffectStatus {
		Error = -1,
		Success = 0
	}
}
