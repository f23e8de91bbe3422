// Stand-in of the Android platform: android.app.PendingIntent, an intent held to be sent later. As on a
// device, asking again for the same kind, request code and intent (extras aside) gives the same one;
// UpdateCurrent puts the new extras in it.
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/PendingIntent", DoNotGenerateAcw=true)]
	public sealed class PendingIntent : Java.Lang.Object {

		enum Kind { Activity, Broadcast, Service }

		static readonly List<PendingIntent> active = new List<PendingIntent> ();

		readonly Context context;
		readonly Kind kind;
		readonly int request_code;
		Intent intent;

		PendingIntent (Context context, Kind kind, int requestCode, Intent intent)
		{
			this.context = context;
			this.kind = kind;
			request_code = requestCode;
			this.intent = intent;
		}

		static PendingIntent Get (Context context, Kind kind, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			intent = intent == null ? null : new Intent (intent);
			lock (active) {
				foreach (var p in active) {
					if (p.kind == kind && p.request_code == requestCode && SameIntent (p.intent, intent)) {
						if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
							p.intent = intent;
						return p;
					}
				}
				var created = new PendingIntent (context.ApplicationContext, kind, requestCode, intent);
				active.Add (created);
				return created;
			}
		}

		static bool SameIntent (Intent a, Intent b)
		{
			if (a == null || b == null)
				return a == b;
			return a.Action == b.Action && Equals (a.Data, b.Data) && a.Type == b.Type && Equals (a.Component, b.Component);
		}

		// As another process gets it (see Android.OS.ProcessChannel): the same one when it is asked for again.
		internal static PendingIntent FromParcel (Context context, int kind, int requestCode, Intent intent)
		{
			return Get (context, (Kind) kind, requestCode, intent, PendingIntentFlags.UpdateCurrent);
		}

		internal int KindValue {
			get { return (int) kind; }
		}

		internal int RequestCode {
			get { return request_code; }
		}

		internal Intent TargetIntent {
			get { return intent; }
		}

		public static PendingIntent GetActivity (Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return Get (context, Kind.Activity, requestCode, intent, flags);
		}

		public static PendingIntent GetBroadcast (Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return Get (context, Kind.Broadcast, requestCode, intent, flags);
		}

		public static PendingIntent GetService (Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return Get (context, Kind.Service, requestCode, intent, flags);
		}

		public void Cancel ()
		{
			lock (active)
				active.Remove (this);
		}

		// Sends the intent the way it was asked for; a cancelled one is no longer sent.
		public void Send ()
		{
			Send (null);
		}

		// With a fill-in intent's extras added (a row of a collection widget filling in its list's template).
		internal void Send (Intent fillIn)
		{
			lock (active) {
				if (!active.Contains (this))
					throw new CanceledException ();
			}
			if (intent == null)
				return;
			var sent = new Intent (intent);
			if (fillIn != null && fillIn.Extras != null)
				sent.PutExtras (fillIn.Extras);
			switch (kind) {
			case Kind.Activity:
				context.StartActivity (sent.AddFlags (ActivityFlags.NewTask));
				break;
			case Kind.Broadcast:
				context.SendBroadcast (sent);
				break;
			case Kind.Service:
				context.StartService (sent);
				break;
			}
		}

		public class CanceledException : Android.Util.AndroidException {

			public CanceledException ()
				: base ("PendingIntent was canceled")
			{
			}
		}
	}
}
