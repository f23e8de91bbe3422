// Stand-in of the Android platform: the ProgressDialog styles (real values).
namespace Android.App {

	public enum ProgressDialogStyle {
		Spinner = 0
	}
}
