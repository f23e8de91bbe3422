// Stand-in of the Android platform: android.os.Process thread priorities (Linux nice values).
namespace Android.OS {

	public enum ThreadPriority {
		Background = 10
	}
}
