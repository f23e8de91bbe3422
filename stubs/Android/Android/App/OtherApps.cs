// Stand-in of the Android platform: the device's other apps (a browser, the store, the share sheet, mail).
// An intent that none of the app's activities takes is handed to them: it is kept as opened, not run, for
// the device's opened command. One store for the device, whichever process hands the intent on.
using System.Collections.Generic;
using Android.Content;

namespace Android.App {

	static class OtherApps {

		static readonly List<Intent> opened = new List<Intent> ();

		internal static void Open (Intent intent)
		{
			Android.Util.Log.Info ("ActivityManager", "Opened in another app: " + intent);
			lock (opened)
				opened.Add (new Intent (intent));
		}

		// An intent opened for a result: the activity waits for the other app's answer (the device's pick).
		internal static void Open (Intent intent, Activity requester, int requestCode)
		{
			Open (intent);
			if (requester != null && requestCode >= 0)
				lock (opened)
					waiting = new KeyValuePair<Activity, int> (requester, requestCode);
		}

		static KeyValuePair<Activity, int> waiting;

		// The activity waiting for an answer and its request code, once.
		internal static Activity TakeRequester (out int requestCode)
		{
			lock (opened) {
				var requester = waiting.Key;
				requestCode = waiting.Value;
				waiting = default (KeyValuePair<Activity, int>);
				return requester;
			}
		}

		internal static List<Intent> Opened {
			get {
				lock (opened)
					return new List<Intent> (opened);
			}
		}
	}
}
