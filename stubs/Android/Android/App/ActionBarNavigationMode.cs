// Stand-in of the Android platform: the ActionBar navigation modes (real values).
namespace Android.App {

	public enum ActionBarNavigationMode {
		Standard = 0,
		List = 1,
		Tabs = 2
	}
}
