// Stand-in of the Android platform: android.appwidget.AppWidgetManager. The device's home screen places
// widgets (Place): each gets an id under its provider, and the views sent for an id are kept for the home
// screen to show. One store for the device, whichever process sends the views: another process of the app asks the main one.
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Appwidget {

	[Register ("android/appwidget/AppWidgetManager", DoNotGenerateAcw=true)]
	public class AppWidgetManager : Java.Lang.Object {

		public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
		public const string ExtraAppwidgetIds = "appWidgetIds";
		public const string OptionAppwidgetHostCategory = "appWidgetCategory";

		static AppWidgetManager instance;
		static readonly Dictionary<int, RemoteViews> views = new Dictionary<int, RemoteViews> ();
		static readonly SortedDictionary<int, Type> placed = new SortedDictionary<int, Type> ();

		AppWidgetManager ()
		{
		}

		public static AppWidgetManager GetInstance (Context context)
		{
			lock (typeof (AppWidgetManager))
				return instance ?? (instance = new AppWidgetManager ());
		}

		// A widget of the provider put on the home screen: its new id.
		internal static int Place (Type provider)
		{
			lock (placed) {
				int id = placed.Count + 1;
				placed [id] = provider;
				return id;
			}
		}

		// The widgets placed, by id, with their providers and the views last sent (null before any).
		internal static List<Tuple<int, Type, RemoteViews>> Placed {
			get {
				var list = new List<Tuple<int, Type, RemoteViews>> ();
				lock (placed)
					lock (views)
						foreach (var widget in placed) {
							RemoteViews sent;
							views.TryGetValue (widget.Key, out sent);
							list.Add (Tuple.Create (widget.Key, widget.Value, sent));
						}
				return list;
			}
		}

		public virtual int[] GetAppWidgetIds (ComponentName provider)
		{
			if (ProcessChannel.Main != null)
				return (int[]) ProcessChannel.Main.Widgets ("GetAppWidgetIds", provider);
			Type type = ActivityThread.FindClass (provider.ClassName);
			var ids = new List<int> ();
			lock (placed)
				foreach (var widget in placed)
					if (widget.Value == type)
						ids.Add (widget.Key);
			return ids.ToArray ();
		}

		// What the provider's widget resource (its android.appwidget.provider metadata) declares.
		public virtual AppWidgetProviderInfo GetAppWidgetInfo (int appWidgetId)
		{
			if (ProcessChannel.Main != null)
				return (AppWidgetProviderInfo) ProcessChannel.Main.Widgets ("GetAppWidgetInfo", appWidgetId);
			Type provider;
			lock (placed)
				if (!placed.TryGetValue (appWidgetId, out provider))
					return null;
			Context context = Application.Context;
			foreach (MetaDataAttribute data in provider.GetCustomAttributes (typeof (MetaDataAttribute), false)) {
				if (data.Name != "android.appwidget.provider" || data.Resource == null)
					continue;
				int xml = context.Resources.GetIdentifier (data.Resource.TrimStart ('@'), "xml", context.PackageName);
				using (XmlReader parser = context.Resources.GetXml (xml)) {
					var attrs = new LayoutInflater.AttributeSet (XElement.Load (parser), context);
					return new AppWidgetProviderInfo {
						InitialLayout = attrs.GetAttributeResourceValue (LayoutInflater.AttributeSet.AndroidNamespace, "initialLayout", 0),
						MinHeight = attrs.GetDimension ("minHeight", 0),
					};
				}
			}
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
			lock (AppWidgetManager.views)
				AppWidgetManager.views [appWidgetId] = views;
		}

		// The views sent change those last sent in full; before any, they are kept as they are.
		public virtual void PartiallyUpdateAppWidget (int appWidgetId, RemoteViews views)
		{
			if (ProcessChannel.Main != null) {
				ProcessChannel.Main.UpdateAppWidget (appWidgetId, views, true);
				return;
			}
			lock (AppWidgetManager.views) {
				RemoteViews sent;
				if (AppWidgetManager.views.TryGetValue (appWidgetId, out sent))
					sent.Merge (views);
				else
					AppWidgetManager.views [appWidgetId] = views;
			}
		}

		static readonly HashSet<int> changed = new HashSet<int> ();

		// Lists of widgets are filled by the launcher from their factories: these widgets' factories
		// make their data again before their lists are next shown.
		public virtual void NotifyAppWidgetViewDataChanged (int[] appWidgetIds, int viewId)
		{
			if (ProcessChannel.Main != null) {
				ProcessChannel.Main.Widgets ("NotifyAppWidgetViewDataChanged", appWidgetIds);
				return;
			}
			lock (changed)
				changed.UnionWith (appWidgetIds);
		}

		// For the launcher: whether the widget's data changed since it last asked.
		internal static bool TakeDataChanged (int appWidgetId)
		{
			lock (changed)
				return changed.Remove (appWidgetId);
		}
	}
}
