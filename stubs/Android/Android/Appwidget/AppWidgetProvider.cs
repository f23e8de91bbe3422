// Stand-in of the Android platform: android.appwidget.AppWidgetProvider, a receiver that turns the
// widget update broadcast into OnUpdate.
using Android.Content;
using Android.Runtime;

namespace Android.Appwidget {

	[Register ("android/appwidget/AppWidgetProvider", DoNotGenerateAcw=true)]
	public class AppWidgetProvider : BroadcastReceiver {

		public override void OnReceive (Context context, Intent intent)
		{
			if (intent.Action != AppWidgetManager.ActionAppwidgetUpdate || intent.Extras == null)
				return;
			int[] ids = intent.Extras.GetIntArray (AppWidgetManager.ExtraAppwidgetIds);
			if (ids != null && ids.Length > 0)
				OnUpdate (context, AppWidgetManager.GetInstance (context), ids);
		}

		public virtual void OnUpdate (Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
		{
		}
	}
}
