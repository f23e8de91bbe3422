// Stand-in of the Android platform: the bitmap keys of android.media.MediaMetadataEditor (BITMAP_KEY_*).
namespace Android.Media {

	public enum BitmapKey {
		Artwork = 100
	}
}
