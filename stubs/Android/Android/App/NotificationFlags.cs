// Stand-in of the Android platform: the Notification.FLAG_* flags (real values).
using System;

namespace Android.App {

	[Flags]
	public enum NotificationFlags {
		OngoingEvent = 2,
		OnlyAlertOnce = 8,
		AutoCancel = 16,
		NoClear = 32,
		ForegroundService = 64
	}
}
