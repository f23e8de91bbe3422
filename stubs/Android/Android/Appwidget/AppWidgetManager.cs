// Stand-in of the Android platform: android.appwidget.AppWidgetManager. The host has no home screen,
// so the user has placed no widget: there are no widget ids, and views sent for an id are kept. The main
// process keeps them; another process of the app asks it.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;

namespace Android.Appwidget {

	[Register ("android/appwidget/AppWidgetManager", DoNotGenerateAcw=true)]
	public class AppWidgetManager : Java.Lang.Object {

		public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
		public const string ExtraAppwidgetIds = "appWidgetIds";
		public const string OptionAppwidgetHostCategory = "appWidgetCategory";

		static AppWidgetManager instance;

		readonly Dictionary<int, RemoteViews> views = new Dictionary<int, RemoteViews> ();

		AppWidgetManager ()
		{
		}

		public static AppWidgetManager GetInstance (Context context)
		{
			lock (typeof (AppWidgetManager))
				return instance ?? (instance = new AppWidgetManager ());
		}

		public virtual int[] GetAppWidgetIds (ComponentName provider)
		{
			if (ProcessChannel.Main != null)
				return (int[]) ProcessChannel.Main.Widgets ("GetAppWidgetIds", provider);
			return new int [0];
		}

		public virtual AppWidgetProviderInfo GetAppWidgetInfo (int appWidgetId)
		{
			if (ProcessChannel.Main != null)
				return (AppWidgetProviderInfo) ProcessChannel.Main.Widgets ("GetAppWidgetInfo", appWidgetId);
			return null;
		}

		public virtual Bundle GetAppWidgetOptions (int appWidgetId)
		{
			if (ProcessChannel.Main != null)
				return (Bundle) ProcessChannel.Main.Widgets ("GetAppWidgetOptions", appWidgetId);
			return new Bundle ();
		}

		public virtual void UpdateAppWidget (int appWidgetId, RemoteViews views)
		{
			if (ProcessChannel.Main != null) {
				ProcessChannel.Main.UpdateAppWidget (appWidgetId, views);
				return;
			}
			lock (this.views)
				this.views [appWidgetId] = views;
		}

		// Lists of placed widgets are filled again from their factories; none is placed here.
		public virtual void NotifyAppWidgetViewDataChanged (int[] appWidgetIds, int viewId)
		{
		}
	}
}
