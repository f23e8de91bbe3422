// Stand-in of the Android support library v4: android.support.v4.app.NotificationCompat, whose Builder
// puts what it is given into a platform Notification.
using Android.App;
using Android.Content;
using Android.Runtime;
using Java.Lang;

namespace Android.Support.V4.App {

	[Register ("android/support/v4/app/NotificationCompat", DoNotGenerateAcw=true)]
	public class NotificationCompat : Object {

		[Register ("android/support/v4/app/NotificationCompat$Builder", DoNotGenerateAcw=true)]
		public class Builder : Object {

			readonly Notification notification = new Notification ();

			public Builder (Context context)
			{
				notification.When = JavaSystem.CurrentTimeMillis ();
			}

			public virtual Builder SetSmallIcon (int icon)
			{
				notification.Icon = icon;
				return this;
			}

			public virtual Builder SetTicker (ICharSequence tickerText)
			{
				notification.TickerTextFormatted = tickerText;
				return this;
			}

			public virtual Builder SetContentIntent (PendingIntent intent)
			{
				notification.ContentIntent = intent;
				return this;
			}

			public virtual Builder SetOngoing (bool ongoing)
			{
				SetFlag (NotificationFlags.OngoingEvent, ongoing);
				return this;
			}

			public virtual Builder SetOnlyAlertOnce (bool onlyAlertOnce)
			{
				SetFlag (NotificationFlags.OnlyAlertOnce, onlyAlertOnce);
				return this;
			}

			void SetFlag (NotificationFlags flag, bool on)
			{
				notification.Flags = on ? notification.Flags | flag : notification.Flags & ~flag;
			}

			public virtual Notification Build ()
			{
				// Each call gives back the same Notification, so later setters change one already
				// built; the support library makes a new one per call.
				return notification;
			}
		}
	}
}
