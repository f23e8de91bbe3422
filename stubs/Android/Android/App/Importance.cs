// Stand-in of the Android platform: the RunningAppProcessInfo.IMPORTANCE_* values (real values).
namespace Android.App {

	public enum Importance {
		Foreground = 100,
		Background = 400
	}
}
