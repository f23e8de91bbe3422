// Stand-in of the Android platform: android.widget.AbsListView TRANSCRIPT_MODE_* constants.
namespace Android.Widget {

	public enum TranscriptMode {
		Disabled = 0,
		Normal = 1,
		AlwaysScroll = 2
	}
}
