// Stand-in of the Android platform: the Activity.RESULT_* codes (real values).
namespace Android.App {

	public enum Result {
		Canceled = 0,
		Ok = -1
	}
}
