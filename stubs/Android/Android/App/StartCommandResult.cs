// Stand-in of the Android platform: the Service.START_* results (real values).
namespace Android.App {

	public enum StartCommandResult {
		StickyCompatibility = 0,
		Sticky = 1,
		NotSticky = 2
	}
}
