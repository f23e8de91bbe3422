// Stand-in of the Android platform: the Notification.PRIORITY_* values (real values).
namespace Android.App {

	public enum NotificationPriority {
		High = 1
	}
}
