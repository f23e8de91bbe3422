// Stand-in of the Android platform: the AlarmManager clocks (real values).
namespace Android.App {

	public enum AlarmType {
		Rtc = 1
	}
}
