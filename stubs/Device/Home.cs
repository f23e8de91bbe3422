// Stand-in of an Android device: its home screen and notification shade. The first time a person goes
// home, the app's declared widget providers (receivers of APPWIDGET_UPDATE with widget metadata) each get a
// widget placed and are sent APPWIDGET_UPDATE with its id; the home screen shows each widget's views as
// sent to AppWidgetManager, a collection widget's list with the rows its RemoteViewsService's factory makes.
// The shade shows what NotificationManager keeps. A tap runs the view's click,
// which for RemoteViews fires its PendingIntent; a tap on a notification elsewhere fires its content intent.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Device {

	static partial class Controls {

		static bool widgets_placed;

		static void AddHome ()
		{
			Add ("home", a => {
				OnMain (PlaceWidgets);
				Settle ();
				BindLists ();
				return OnMain (HomeScreen);
			});
			Add ("tap-widget", a => {
				BindLists ();
				return OnMain (() => TapWidget (Unquote (a.Trim ())));
			});
			Add ("notifications", a => OnMain (Shade));
			Add ("tap-notification", a => OnMain (() => TapNotification (Unquote (a.Trim ()))));
		}

		static Context App {
			get { return Android.App.Application.Context; }
		}

		static string PlaceWidgets ()
		{
			if (widgets_placed)
				return null;
			widgets_placed = true;
			foreach (Type type in App.GetType ().Assembly.GetTypes ()) {
				if (!typeof (AppWidgetProvider).IsAssignableFrom (type) || type.IsAbstract || !IsWidgetProvider (type))
					continue;
				int id = AppWidgetManager.Place (type);
				var update = new Intent (AppWidgetManager.ActionAppwidgetUpdate);
				update.SetComponent (new ComponentName (App, Java.Lang.Class.FromType (type)));
				update.PutExtra (AppWidgetManager.ExtraAppwidgetIds, new [] { id });
				Android.Util.Log.Info (TAG, type.Name + " placed as widget " + id);
				App.SendBroadcast (update);
			}
			return null;
		}

		static bool IsWidgetProvider (Type type)
		{
			if (!type.IsDefined (typeof (BroadcastReceiverAttribute), false))
				return false;
			bool updates = false, described = false;
			foreach (IntentFilterAttribute filter in type.GetCustomAttributes (typeof (IntentFilterAttribute), false))
				updates |= Array.IndexOf (filter.Actions, AppWidgetManager.ActionAppwidgetUpdate) >= 0;
			foreach (MetaDataAttribute data in type.GetCustomAttributes (typeof (MetaDataAttribute), false))
				described |= data.Name == "android.appwidget.provider";
			return updates && described;
		}

		// Each widget's views, made afresh from what was last sent for it.
		static List<KeyValuePair<string, View>> Widgets ()
		{
			var widgets = new List<KeyValuePair<string, View>> ();
			foreach (var widget in AppWidgetManager.Placed) {
				var view = widget.Item3 == null ? null : widget.Item3.Apply (App, null);
				if (view != null)
					FillLists (widget.Item3, view);
				widgets.Add (new KeyValuePair<string, View> ("widget " + widget.Item1 + " " + widget.Item2.Name, view));
			}
			return widgets;
		}

		// The launcher's part of a collection widget: its list is filled by the factory of the
		// RemoteViewsService its adapter intent names, bound once (the factory makes its data then, and
		// again after the app says it changed); a tap on a row's view sends the list's template with the
		// row's fill-in intent.
		static readonly Dictionary<int, RemoteViewsService.IRemoteViewsFactory> factories = new Dictionary<int, RemoteViewsService.IRemoteViewsFactory> ();

		static void BindLists ()
		{
			var wanted = new List<Tuple<int, Intent>> ();
			OnMain (() => {
				foreach (var widget in AppWidgetManager.Placed)
					foreach (var call in widget.Item3 == null ? new List<object []> () : widget.Item3.Calls)
						if ((string) call [0] == "SetRemoteAdapter" && !factories.ContainsKey ((int) call [1]))
							wanted.Add (Tuple.Create ((int) call [1], (Intent) call [3]));
				return null;
			});
			foreach (var list in wanted) {
				var connection = new Connection ();
				OnMain (() => {
					App.BindService (list.Item2, connection, Android.Content.Bind.AutoCreate);
					return null;
				});
				if (!connection.Connected.Wait (30000))
					throw new Failure ("the list of widget " + list.Item1 + " did not connect");
				var factory = ((RemoteViewsService.FactoryBinder) connection.Binder).Factory;
				factory.OnCreate ();
				factory.OnDataSetChanged ();
				factories [list.Item1] = factory;
			}
			foreach (var entry in factories)
				if (AppWidgetManager.TakeDataChanged (entry.Key))
					entry.Value.OnDataSetChanged ();
		}

		static void FillLists (RemoteViews views, View root)
		{
			PendingIntent template = null;
			foreach (var call in views.Calls)
				if ((string) call [0] == "SetPendingIntentTemplate")
					template = (PendingIntent) call [2];
			foreach (var call in views.Calls) {
				RemoteViewsService.IRemoteViewsFactory factory;
				if ((string) call [0] != "SetRemoteAdapter" || !factories.TryGetValue ((int) call [1], out factory))
					continue;
				var rows = new List<View> ();
				for (int i = 0; i < factory.Count; i++) {
					var row_views = factory.GetViewAt (i);
					if (row_views == null)
						continue;
					var row = row_views.Apply (App, null);
					foreach (var fill in row_views.Calls) {
						var fill_in = (string) fill [0] == "SetOnClickFillInIntent" ? (Intent) fill [2] : null;
						if (fill_in != null && template != null)
							row.FindViewById<View> ((int) fill [1]).Click += (o, e) => template.Send (fill_in);
					}
					rows.Add (row);
				}
				var list = root.FindViewById<ListView> ((int) call [2]);
				if (list != null)
					list.Adapter = new Rows (rows);
			}
		}

		class Rows : BaseAdapter {
			readonly List<View> rows;

			public Rows (List<View> rows)
			{
				this.rows = rows;
			}

			public override int Count {
				get { return rows.Count; }
			}

			public override Java.Lang.Object GetItem (int position)
			{
				return null;
			}

			public override long GetItemId (int position)
			{
				return position;
			}

			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				return rows [position];
			}
		}

		static string HomeScreen ()
		{
			var text = new StringBuilder ("home\n");
			foreach (var widget in Widgets ()) {
				text.Append ("  ").Append (widget.Key).Append (widget.Value == null ? " (empty)\n" : "\n");
				foreach (var node in Nodes (widget.Value))
					text.Append (' ', 2 * (node.Depth + 1)).Append (node.Line).Append ('\n');
			}
			return text.ToString ();
		}

		static string TapWidget (string target)
		{
			var trees = new List<View> ();
			foreach (var widget in Widgets ())
				trees.Add (widget.Value);
			var node = FindIn (trees, target);
			if (node == null)
				throw new Failure ("no view \"" + target + "\" on the home screen");
			return Tap (node);
		}

		// The nodes of the trees, the first one that matches: its id name or text, ignoring case, then a
		// text holding it.
		static Node FindIn (List<View> trees, string target)
		{
			for (int pass = 0; pass < 3; pass++)
				foreach (var tree in trees)
					foreach (var node in Nodes (tree))
						if (node.View != null && Matches (node.View, target, pass))
							return node;
			return null;
		}

		static string Shade ()
		{
			var text = new StringBuilder ("notifications\n");
			foreach (var entry in NotificationManager.Shown) {
				var n = entry.Value;
				text.Append ("  notification ").Append (entry.Key);
				foreach (string part in new [] { n.ContentTitle, n.ContentText, n.TickerText })
					if (!string.IsNullOrEmpty (part))
						text.Append (' ').Append (Quote (part));
				if ((n.Flags & NotificationFlags.OngoingEvent) != 0 || (n.Flags & NotificationFlags.ForegroundService) != 0)
					text.Append (" ongoing");
				text.Append ('\n');
				if (n.ContentView != null)
					foreach (var node in Nodes (n.ContentView.Apply (App, null)))
						text.Append (' ', 2 * (node.Depth + 1)).Append (node.Line).Append ('\n');
			}
			return text.ToString ();
		}

		// A view in a notification's own layout that takes the tap (its button), else the content intent
		// of the first notification whose texts hold the target.
		static string TapNotification (string target)
		{
			if (target.Length == 0)
				throw new Failure ("usage: tap-notification TEXT");
			foreach (var entry in NotificationManager.Shown) {
				var n = entry.Value;
				View content = n.ContentView == null ? null : n.ContentView.Apply (App, null);
				var node = content == null ? null : FindIn (new List<View> { content }, target);
				bool in_texts = false;
				foreach (string part in new [] { n.ContentTitle, n.ContentText, n.TickerText })
					in_texts |= part != null && part.IndexOf (target, StringComparison.OrdinalIgnoreCase) >= 0;
				if (node == null && !in_texts)
					continue;
				if (node != null && node.View != content) {
					try {
						return Tap (node);
					} catch (Failure) {
						// nothing in it takes the tap: the notification itself does
					}
				}
				if (n.ContentIntent == null)
					throw new Failure ("notification " + entry.Key + " does nothing when tapped");
				if ((n.Flags & NotificationFlags.AutoCancel) != 0)
					((NotificationManager) App.GetSystemService (Context.NotificationService)).Cancel (entry.Key);
				n.ContentIntent.Send ();
				return "tapped notification " + entry.Key;
			}
			throw new Failure ("no notification \"" + target + "\"");
		}
	}
}
