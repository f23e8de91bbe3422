// Stand-in of the Android platform: android.app.Notification, what a notification shows and does.
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Android.App {

	[Register ("android/app/Notification", DoNotGenerateAcw=true)]
	public class Notification : Java.Lang.Object {

		public Notification ()
		{
			When = Java.Lang.JavaSystem.CurrentTimeMillis ();
		}

		public Notification (int icon, string tickerText)
			: this ()
		{
			Icon = icon;
			TickerText = tickerText;
		}

		public int Icon { get; set; }
		public long When { get; set; }
		public string TickerText { get; set; }
		public NotificationFlags Flags { get; set; }
		public int Priority { get; set; }
		public PendingIntent ContentIntent { get; set; }
		public RemoteViews ContentView { get; set; }
		public RemoteViews BigContentView { get; set; }
		public string ContentTitle { get; private set; }
		public string ContentText { get; private set; }

		public Java.Lang.ICharSequence TickerTextFormatted {
			get { return TickerText == null ? null : new Java.Lang.String (TickerText); }
			set { TickerText = value == null ? null : value.ToString (); }
		}

		/// <summary>
		/// This stub only keeps the title, text and intent, unlike Android, which also builds the
		/// standard layout into ContentView.
		/// </summary>
		public void SetLatestEventInfo (Context context, string contentTitle, string contentText, PendingIntent contentIntent)
		{
			ContentTitle = contentTitle;
			ContentText = contentText;
			ContentIntent = contentIntent;
		}
	}
}
