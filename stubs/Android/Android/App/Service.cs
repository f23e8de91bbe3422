// Stand-in of the Android platform: android.app.Service, a component without a screen. ActivityThread
// makes it, starts and binds it; as a foreground service its notification stays shown.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/Service", DoNotGenerateAcw=true)]
	public abstract class Service : ContextWrapper {

		int foreground_id;

		protected Service ()
			: base ((Context) null)
		{
		}

		protected Service (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		internal void Attach (Context application)
		{
			AttachBaseContext (application);
		}

		public Application Application {
			get { return ApplicationContext as Application; }
		}

		public virtual void OnCreate ()
		{
		}

		public virtual StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
		{
			return StartCommandResult.Sticky;
		}

		public abstract IBinder OnBind (Intent intent);

		public virtual void OnDestroy ()
		{
		}

		public void StartForeground (int id, Notification notification)
		{
			notification.Flags |= NotificationFlags.ForegroundService;
			((NotificationManager) GetSystemService (NotificationService)).Notify (id, notification);
			foreground_id = id;
		}

		public void StopForeground (bool removeNotification)
		{
			if (removeNotification && foreground_id != 0)
				((NotificationManager) GetSystemService (NotificationService)).Cancel (foreground_id);
			foreground_id = 0;
		}

		public void StopSelf ()
		{
			ActivityThread.StopSelf (GetType ());
		}
	}
}
