// Stand-in of the Android platform: android.media.MediaCrypto; nothing is encrypted here.
using Android.Runtime;

namespace Android.Media {

	[Register ("android/media/MediaCrypto", DoNotGenerateAcw=true)]
	public sealed class MediaCrypto : Java.Lang.Object {

		MediaCrypto ()
		{
		}
	}
}
