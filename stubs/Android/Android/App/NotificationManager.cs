// Stand-in of the Android platform: android.app.NotificationManager, the "notification" service. It
// keeps the notifications the app shows, by id, until they are cancelled: one shade for the device, what
// the device's notifications command shows; the main process keeps those of each of the app's processes.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/NotificationManager", DoNotGenerateAcw=true)]
	public class NotificationManager : Java.Lang.Object {

		static readonly Dictionary<int, Notification> shown = new Dictionary<int, Notification> ();

		// The shade: each notification shown, with its id.
		internal static List<KeyValuePair<int, Notification>> Shown {
			get {
				lock (shown)
					return new List<KeyValuePair<int, Notification>> (shown);
			}
		}

		internal NotificationManager ()
		{
		}

		public virtual void Notify (int id, Notification notification)
		{
			if (Android.OS.ProcessChannel.Main != null) {
				Android.OS.ProcessChannel.Main.Notify (id, notification);
				return;
			}
			lock (shown)
				shown [id] = notification;
		}

		public virtual void Cancel (int id)
		{
			if (Android.OS.ProcessChannel.Main != null) {
				Android.OS.ProcessChannel.Main.Cancel (id);
				return;
			}
			lock (shown)
				shown.Remove (id);
		}
	}
}
