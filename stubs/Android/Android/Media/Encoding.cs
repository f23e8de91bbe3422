// Stand-in of the Android platform: the sample encodings of android.media.AudioFormat (ENCODING_*).
namespace Android.Media {

	public enum Encoding {
		Pcm16bit = 2
	}
}
