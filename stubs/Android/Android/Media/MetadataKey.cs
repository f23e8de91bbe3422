// Stand-in of the Android platform: the metadata keys of android.media.MediaMetadataRetriever (METADATA_KEY_*).
namespace Android.Media {

	public enum MetadataKey {
		Album = 1,
		Artist = 2,
		Title = 7,
		Duration = 9,
		AlbumArtist = 13
	}
}
