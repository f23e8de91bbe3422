// Stand-in of an Android device's screen, keys and touch: the controls a person uses. Standard input takes
// one command a line; each runs on the app's main thread, as a touch or key would, and its answer goes to
// standard output, ended by a line holding only "."; a failed command's answer starts with "error: ".
// Whatever the app itself writes to standard output goes to standard error with the log. A TARGET is a
// view's id name (signin_button) or its shown text (Sign In); list rows are the adapters' views.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Device {

	static partial class Controls {

		const string TAG = "Device";
		const int MaxRows = 100;

		// A command the device can't carry out; its message is the answer.
		class Failure : Exception {
			public Failure (string message) : base (message)
			{
			}
		}

		// A shown view: its line on the screen, and the list row it belongs to.
		class Node {
			public View View;
			public int Depth;
			public string Line;
			public AdapterView List;
			public int Row = -1;
			public int Group = -1;
			public View RowView;
		}

		static Handler main;
		static TextWriter answers;
		static Dictionary<int, string> id_names;
		static readonly Dictionary<string, Func<string, string>> commands = new Dictionary<string, Func<string, string>> ();

		internal static void Start (Handler handler)
		{
			main = handler;
			answers = Console.Out;
			Console.SetOut (Console.Error);
			Add ("screen", a => OnMain (Screen));
			Add ("tap", a => OnMain (() => TapContextItem (a) ?? TapActionBar (a) ?? TapLink (a) ?? Tap (Attached (Find (a)))));
			Add ("drag", Drag);
			Add ("long-tap", a => OnMain (() => LongTap (Find (a))));
			Add ("type", Type);
			Add ("check", a => OnMain (() => Check (Find (a))));
			Add ("back", a => OnMain (Back));
			Add ("drawer", a => OnMain (Drawer));
			Add ("wait", Wait);
			Add ("quit", a => "");
			AddMenus ();
			AddHome ();
			AddIntents ();
			AddConditions ();
			AddCar ();
			AddCast ();
			AddKeys ();
			new Thread (Read) { IsBackground = true, Name = "controls" }.Start ();
		}

		static void Add (string name, Func<string, string> command)
		{
			commands [name] = command;
		}

		static void Read ()
		{
			string line;
			while ((line = Console.In.ReadLine ()) != null) {
				line = line.Trim ();
				if (line.Length == 0)
					continue;
				int space = line.IndexOf (' ');
				string name = space < 0 ? line : line.Substring (0, space);
				string args = space < 0 ? "" : line.Substring (space + 1).Trim ();
				string answer;
				Func<string, string> command;
				try {
					if (!commands.TryGetValue (name, out command))
						throw new Failure ("unknown command: " + name);
					answer = command (args);
					Settle ();
				} catch (Failure e) {
					answer = "error: " + e.Message;
				} catch (Exception e) {
					Log.Error (TAG, "The command failed: " + e);
					answer = "error: " + e.GetType ().Name + ": " + e.Message;
				}
				lock (answers) {
					if (!string.IsNullOrEmpty (answer))
						answers.WriteLine (answer.TrimEnd ('\n'));
					answers.WriteLine (".");
					answers.Flush ();
				}
				if (name == "quit") {
					main.Post (() => Looper.MyLooper ().Quit ());
					return;
				}
			}
		}

		// Runs the work on the main thread and gives its answer; what the app throws is uncaught on its main thread,
		// as on a phone: the app's handler hears it and the process ends.
		static string OnMain (Func<string> work)
		{
			string answer = null;
			Exception error = null;
			var done = new ManualResetEventSlim ();
			if (!main.Post (() => {
				try {
					answer = work ();
				} catch (Failure e) {
					error = e;
				}
				done.Set ();
			}))
				throw new Failure ("the device is stopping");
			if (!done.Wait (30000))
				throw new Failure ("the app is not responding");
			if (error != null)
				throw new Failure (error.Message);
			return answer;
		}

		// Lets what the command posted to the main thread (a started activity, a fragment transaction) run.
		static void Settle ()
		{
			for (int i = 0; i < 5; i++) {
				Thread.Sleep (20);
				OnMain (() => null);
			}
		}

		// The words of a command; "..." keeps spaces in one word.
		static List<string> Words (string args)
		{
			var words = new List<string> ();
			int i = 0;
			while (i < args.Length) {
				if (args [i] == ' ') {
					i++;
					continue;
				}
				if (args [i] == '"') {
					int end = args.IndexOf ('"', i + 1);
					if (end < 0)
						end = args.Length;
					words.Add (args.Substring (i + 1, end - i - 1));
					i = end + 1;
				} else {
					int end = args.IndexOf (' ', i);
					if (end < 0)
						end = args.Length;
					words.Add (args.Substring (i, end - i));
					i = end;
				}
			}
			return words;
		}

		static string Unquote (string text)
		{
			return text.Length > 1 && text [0] == '"' && text [text.Length - 1] == '"' ? text.Substring (1, text.Length - 2) : text;
		}

		// The screen

		// The top activity of the platform's task (the app's own idea of its foreground activity where the
		// platform keeps no task).
		static Activity Foreground ()
		{
			var field = typeof (Activity).Assembly.GetType ("Android.App.ActivityThread").GetField ("task", BindingFlags.NonPublic | BindingFlags.Static);
			var task = field == null ? null : field.GetValue (null) as List<Activity>;
			if (task == null) {
				var app = Application.Context;
				var foreground = app == null ? null : app.GetType ().GetProperty ("ForegroundActivity");
				return foreground == null ? null : foreground.GetValue (app) as Activity;
			}
			lock (task) {
				for (int i = task.Count - 1; i >= 0; i--)
					if (!task [i].IsFinishing)
						return task [i];
			}
			return null;
		}

		static SlideMenu.Lib.SlidingMenu SlidingMenu (Activity activity)
		{
			foreach (var property in activity.GetType ().GetProperties (BindingFlags.Public | BindingFlags.Instance))
				if (property.PropertyType == typeof (SlideMenu.Lib.SlidingMenu) && property.GetIndexParameters ().Length == 0)
					return (SlideMenu.Lib.SlidingMenu) property.GetValue (activity);
			return null;
		}

		// The windows shown, bottom first: the activity, its sliding menu when open, the dialogs.
		static List<KeyValuePair<string, View>> Windows ()
		{
			var windows = new List<KeyValuePair<string, View>> ();
			var activity = Foreground ();
			if (activity != null) {
				windows.Add (new KeyValuePair<string, View> ("activity " + activity.GetType ().Name, activity.Window.DecorView));
				var sliding = SlidingMenu (activity);
				if (sliding != null && sliding.IsMenuShowing && sliding.Menu != null)
					windows.Add (new KeyValuePair<string, View> ("drawer", sliding.Menu));
			}
			foreach (var search in SearchViews (windows))
				windows.Add (new KeyValuePair<string, View> ("suggestions", search.DropDown));
			foreach (var dialog in Dialog.Shown.ToArray ())
				if (dialog.Window.DecorView.Visibility == ViewStates.Visible)
					windows.Add (new KeyValuePair<string, View> ("dialog " + dialog.GetType ().Name, dialog.Window.DecorView));
			return windows;
		}

		// The search boxes shown in these windows whose suggestions drop down.
		static List<Android.Support.V7.Widget.SearchView> SearchViews (List<KeyValuePair<string, View>> windows)
		{
			var found = new List<Android.Support.V7.Widget.SearchView> ();
			var views = new Stack<View> (windows.Select (w => w.Value));
			while (views.Count > 0) {
				var v = views.Pop ();
				if (v == null || v.Visibility != ViewStates.Visible)
					continue;
				var search = v as Android.Support.V7.Widget.SearchView;
				if (search != null && search.IsShowingSuggestions)
					found.Add (search);
				var group = v as ViewGroup;
				for (int i = 0; group != null && i < group.ChildCount; i++)
					views.Push (group.GetChildAt (i));
			}
			return found;
		}

		static string Screen ()
		{
			var text = new StringBuilder ();
			var activity = Foreground ();
			foreach (var window in Windows ()) {
				text.Append (window.Key).Append ('\n');
				if (window.Key.StartsWith ("activity "))
					ActionBar (activity, text);
				foreach (var node in Nodes (window.Value))
					text.Append (' ', 2 * node.Depth).Append (node.Line).Append ('\n');
			}
			if (ContextMenu () != null)
				text.Append (MenuText ("context menu", ContextMenu ()));
			lock (Toast.Shown) {
				Toast.Shown.RemoveAll (t => t.Value < SystemClock.UptimeMillis ());
				foreach (var toast in Toast.Shown)
					text.Append ("toast ").Append (Quote (toast.Key)).Append ('\n');
			}
			return text.Length == 0 ? "home" : text.ToString ();
		}

		static Android.Support.V7.App.ActionBar Bar (Activity activity)
		{
			var bar_activity = activity as Android.Support.V7.App.ActionBarActivity;
			var bar = bar_activity == null ? null : bar_activity.SupportActionBar;
			return bar != null && bar.IsShowing ? bar : null;
		}

		// The action bar: its title, then its tabs or its navigation list's rows; or the action mode over it.
		static void ActionBar (Activity activity, StringBuilder text)
		{
			if (activity.ShownActionMode != null) {
				text.Append ("  ").Append (MenuText ("ActionMode " + Quote (activity.ShownActionMode.Title ?? ""), activity.ShownActionMode.Menu).Replace ("\n  ", "\n    "));
				return;
			}
			var bar = Bar (activity);
			if (bar == null || (bar.Title == null && bar.Subtitle == null && bar.Tabs.Count == 0 && bar.List == null))
				return;
			text.Append ("  ActionBar");
			if (bar.Title != null)
				text.Append (' ').Append (Quote (bar.Title));
			if (bar.Subtitle != null)
				text.Append (' ').Append (Quote (bar.Subtitle));
			text.Append ('\n');
			foreach (var tab in bar.Tabs)
				text.Append ("    Tab ").Append (Quote (tab.Text ?? tab.ContentDescription ?? "")).Append (bar.SelectedNavigationIndex == tab.Position ? " selected\n" : "\n");
			for (int i = 0; bar.List != null && i < Math.Min (bar.List.Count, MaxRows); i++) {
				text.Append ("    navigation ").Append (i).Append (bar.SelectedNavigationIndex == i ? " selected" : "");
				View item;
				try {
					item = bar.List.GetView (i, null, (ViewGroup) activity.Window.DecorView);
				} catch (Exception e) {
					Log.Error (TAG, "navigation " + i + " of " + bar.List.GetType ().Name + ": " + e);
					text.Append (" (the adapter failed: ").Append (e.Message).Append (")\n");
					continue;
				}
				text.Append ('\n');
				foreach (var node in Nodes (item))
					text.Append (' ', 2 * (node.Depth + 2)).Append (node.Line).Append ('\n');
			}
		}

		// A tap on one of the action bar's tabs (by its text) or on a row of its navigation list selects it.
		static string TapActionBar (string target)
		{
			target = Unquote (target.Trim ());
			var activity = Foreground ();
			var bar = activity == null || Dialog.Shown.Count > 0 || activity.ShownActionMode != null ? null : Bar (activity);
			// The open sliding menu lies over the action bar: what it shows is tapped there.
			var sliding = bar == null ? null : SlidingMenu (activity);
			if (sliding != null && sliding.IsMenuShowing && sliding.Menu != null && Nodes (sliding.Menu).Exists (n => n.View != null && Matches (n.View, target, 1)))
				return null;
			if (bar == null)
				return null;
			foreach (var tab in bar.Tabs) {
				if (string.Equals (tab.Text, target, StringComparison.OrdinalIgnoreCase) || string.Equals (tab.ContentDescription, target, StringComparison.OrdinalIgnoreCase)) {
					bar.SetSelectedNavigationItem (tab.Position);
					return "selected tab " + Quote (tab.Text ?? tab.ContentDescription);
				}
			}
			for (int i = 0; bar.List != null && i < bar.List.Count; i++) {
				View item;
				try {
					item = bar.List.GetView (i, null, (ViewGroup) activity.Window.DecorView);
				} catch (Exception) {
					continue;
				}
				foreach (var node in Nodes (item)) {
					if (node.View != null && Matches (node.View, target, 1)) {
						bar.SetSelectedNavigationItem (i);
						return "selected navigation " + i;
					}
				}
			}
			return null;
		}

		static List<Node> Nodes (View root)
		{
			var nodes = new List<Node> ();
			Collect (root, 1, null, -1, null, nodes);
			return nodes;
		}

		// The shown views under v; plain containers give no line of their own. A list's rows are what its
		// adapter's GetView gives for each position.
		static void Collect (View v, int depth, AdapterView list, int row, View row_view, List<Node> nodes)
		{
			if (v == null || v.Visibility != ViewStates.Visible)
				return;
			string line = Describe (v);
			if (line != null) {
				nodes.Add (new Node { View = v, Depth = depth, Line = line, List = list, Row = row, RowView = row_view });
				depth++;
			}
			var expandable = v as ExpandableListView;
			if (expandable != null && expandable.ExpandableListAdapter != null) {
				CollectGroups (expandable, depth, nodes);
				return;
			}
			var adapter_view = v as AdapterView;
			if (adapter_view != null) {
				var adapter = adapter_view.RawAdapter;
				int count = adapter == null ? 0 : Math.Min (adapter.Count, MaxRows);
				for (int i = 0; i < count; i++)
					CollectRow (adapter_view, i, -1, "row " + i, () => adapter.GetView (i, null, adapter_view), depth, nodes);
				return;
			}
			var group = v as ViewGroup;
			for (int i = 0; group != null && i < group.ChildCount; i++)
				Collect (group.GetChildAt (i), depth, list, row, row_view, nodes);
		}

		// An expandable list's groups, each open one followed by its children.
		static void CollectGroups (ExpandableListView list, int depth, List<Node> nodes)
		{
			var adapter = list.ExpandableListAdapter;
			for (int g = 0; g < Math.Min (adapter.GroupCount, MaxRows); g++) {
				CollectRow (list, -1, g, "group " + g, () => adapter.GetGroupView (g, list.IsGroupExpanded (g), null, list), depth, nodes);
				int children = list.IsGroupExpanded (g) ? Math.Min (adapter.GetChildrenCount (g), MaxRows) : 0;
				for (int c = 0; c < children; c++)
					CollectRow (list, c, g, "child " + g + "." + c, () => adapter.GetChildView (g, c, c == children - 1, null, list), depth + 1, nodes);
			}
			foreach (var footer in list.FooterViews)
				Collect (footer.View, depth, null, -1, null, nodes);
		}

		static void CollectRow (AdapterView list, int row, int group, string label, Func<View> get_view, int depth, List<Node> nodes)
		{
			View item;
			try {
				item = get_view ();
			} catch (Exception e) {
				Log.Error (TAG, label + " of " + list.GetType ().Name + ": " + e);
				nodes.Add (new Node { Depth = depth, Line = label + " (the adapter failed: " + e.Message + ")" });
				return;
			}
			var node = new Node { View = item, Depth = depth, Line = label, List = list, Row = row, Group = group, RowView = item };
			nodes.Add (node);
			int first = nodes.Count;
			Collect (item, depth + 1, list, row, item, nodes);
			for (int i = first; i < nodes.Count; i++)
				nodes [i].Group = group;
		}

		static string Describe (View v)
		{
			var line = new StringBuilder (v.GetType ().Name);
			string name = IdName (v.Id);
			bool worth = name != null || v is AdapterView || v is TextView;
			if (name != null)
				line.Append (" #").Append (name);
			var text = v as TextView;
			if (text != null) {
				if (!string.IsNullOrEmpty (text.Text))
					line.Append (' ').Append (Quote (text.Text));
				else if (!string.IsNullOrEmpty (text.Hint))
					line.Append (" hint=").Append (Quote (text.Hint));
				else if (!(v is EditText) && name == null && !v.Clickable)
					worth = false;
			}
			var web = v as WebView;
			if (web != null && web.Url != null)
				line.Append (" url=").Append (Quote (web.Url));
			if (web != null && web.Data != null)
				line.Append (' ').Append (Quote (WebText (web.Data)));
			var compound = v as CompoundButton;
			if (compound != null)
				line.Append (compound.Checked ? " checked" : " unchecked");
			var adapter_view = v as AdapterView;
			var expandable = v as ExpandableListView;
			if (expandable != null && expandable.ExpandableListAdapter != null)
				line.Append (" (").Append (expandable.ExpandableListAdapter.GroupCount).Append (" groups)");
			else if (adapter_view != null)
				line.Append (" (").Append (adapter_view.Count).Append (adapter_view.Count == 1 ? " row)" : " rows)");
			if (!v.Enabled)
				line.Append (" disabled");
			return worth || v.Clickable ? line.ToString () : null;
		}

		// A web view's page as text: what its body shows, tags left out.
		static string WebText (string html)
		{
			html = Regex.Replace (html, "<(head|style|script)\\b.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			return Regex.Replace (WebUtility.HtmlDecode (Regex.Replace (html, "<[^>]*>", " ")), "\\s+", " ").Trim ();
		}

		// A link shown in a web view, by its text: the page's client may take the address, else the view loads it.
		static string TapLink (string target)
		{
			target = Unquote (target.Trim ());
			var windows = Windows ();
			for (int i = windows.Count - 1; i >= 0; i--) {
				foreach (var node in Nodes (windows [i].Value)) {
					var web = node.View as WebView;
					if (web == null || web.Data == null)
						continue;
					foreach (Match link in Regex.Matches (web.Data, "<a\\s[^>]*href=[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase)) {
						if (!string.Equals (WebText (link.Groups [2].Value), target, StringComparison.OrdinalIgnoreCase))
							continue;
						string url = WebUtility.HtmlDecode (link.Groups [1].Value);
						if (web.Client == null || !web.Client.ShouldOverrideUrlLoading (web, url))
							web.LoadUrl (url);
						return "tapped link " + Quote (url);
					}
				}
				if (windows [i].Key.StartsWith ("dialog "))
					break;
			}
			return null;
		}

		static string Quote (string text)
		{
			return "\"" + text.Replace ("\\", "\\\\").Replace ("\"", "\\\"").Replace ("\n", "\\n") + "\"";
		}

		// The id's entry name, from the app's Resource.Id.
		static string IdName (int id)
		{
			if (id == -1 || id == 0)
				return null;
			if (id_names == null) {
				id_names = new Dictionary<int, string> ();
				foreach (var field in typeof (Selbevio.Android.Resource.Id).GetFields (BindingFlags.Public | BindingFlags.Static))
					if (field.FieldType == typeof (int))
						id_names [(int) field.GetValue (null)] = field.Name;
			}
			string name;
			return id_names.TryGetValue (id, out name) ? name : null;
		}

		// The view a person means by the target, topmost window first: its id name, its text or hint,
		// the same ignoring case, then a text holding it. A dialog keeps the windows below from touches.
		static Node Find (string target)
		{
			target = Unquote (target.Trim ());
			if (target.Length == 0)
				throw new Failure ("no target given");
			var windows = Windows ();
			var reachable = new List<List<Node>> ();
			for (int i = windows.Count - 1; i >= 0; i--) {
				reachable.Add (Nodes (windows [i].Value));
				if (windows [i].Key.StartsWith ("dialog "))
					break;
			}
			for (int pass = 0; pass < 3; pass++)
				foreach (var nodes in reachable)
					foreach (var node in nodes)
						if (node.View != null && Matches (node.View, target, pass))
							return node;
			throw new Failure ("no view \"" + target + "\" on the screen");
		}

		static bool Matches (View v, string target, int pass)
		{
			var text = v as TextView;
			var comparison = pass == 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			if (pass < 2)
				return string.Equals (IdName (v.Id), target, comparison)
					|| (text != null && (string.Equals (text.Text, target, comparison) || (string.IsNullOrEmpty (text.Text) && string.Equals (text.Hint, target, comparison))));
			return text != null && text.Text != null && text.Text.IndexOf (target, comparison) >= 0;
		}

		// Touch

		// The touch goes to the view and up through its parents to the first that takes a click; in a
		// list row nobody takes, the list's item click has it. A disabled view swallows the touch only
		// when it is clickable (a greyed-out row's texts pass it on to the row).
		static string Tap (Node node)
		{
			if (!node.View.Enabled && node.View.Clickable)
				throw new Failure (node.Line + " is disabled");
			// A spinner's rows are its drop-down: a tap picks one.
			var spinner = node.List as AbsSpinner;
			if (spinner != null) {
				spinner.SetSelection (node.Row);
				return "selected row " + node.Row;
			}
			for (View v = node.View; v != null; v = v.Parent as View) {
				if (!v.Enabled && v.Clickable)
					break;
				// A view that handles touches itself (the upsell shelf) has the finger's down and up, the
				// up clicking a clickable one.
				if (v.Enabled && v.GetType ().GetMethod ("OnTouchEvent", new [] { typeof (MotionEvent) }).DeclaringType != typeof (View) && Touch (node.View, v))
					return "tapped " + (Describe (v) ?? v.GetType ().Name);
				if (v.Enabled && (v is CompoundButton || v.PerformClick ()))
					return "tapped " + Describe (v);
				if (v == node.RowView)
					break;
			}
			var expandable = node.List as ExpandableListView;
			if (expandable != null && node.Row < 0 && expandable.PerformGroupClick (node.RowView, node.Group))
				return "tapped group " + node.Group;
			if (expandable != null && node.Row >= 0 && expandable.PerformChildClick (node.RowView, node.Group, node.Row))
				return "tapped child " + node.Group + "." + node.Row;
			if (expandable == null && node.List != null && node.List.PerformItemClick (node.RowView, node.Row, node.List.RawAdapter.GetItemId (node.Row)))
				return "tapped row " + node.Row;
			throw new Failure ("nothing takes a tap on " + node.Line);
		}

		// The finger lands on the middle of the tapped view as laid out; one not laid out yet (from the
		// taker down) is laid out a row high across the screen first.
		static bool Touch (View tapped, View taker)
		{
			var chain = new List<View> { tapped };
			while (chain [0] != taker)
				chain.Insert (0, (View) chain [0].Parent);
			foreach (var v in chain.Where (v => v.Width == 0 && v.Height == 0))
				v.Layout (0, 0, v.Resources.DisplayMetrics.WidthPixels, RowHeight);
			float x = tapped.Width / 2, y = tapped.Height / 2;
			foreach (var v in chain.Skip (1)) {
				x += v.Left;
				y += v.Top;
			}
			if (!taker.DispatchTouch (new MotionEvent (MotionEventActions.Down, x, y)))
				return false;
			taker.DispatchTouch (new MotionEvent (MotionEventActions.Up, x, y));
			return true;
		}

		// A touch on a list's row lands on the row as the list lays it out, one of its children, as on a device.
		static Node Attached (Node node)
		{
			var list = node.List as AbsListView;
			if (list == null || list is ExpandableListView || node.Row < list.FirstVisiblePosition || node.Row >= list.FirstVisiblePosition + Screenful)
				return node;
			var path = new List<int> ();
			for (View v = node.View; v != node.RowView; v = (View) v.Parent)
				path.Insert (0, ((ViewGroup) v.Parent).IndexOfChild (v));
			list.LayOutRows (Screenful, RowHeight);
			View row = list.GetChildAt (node.Row - list.FirstVisiblePosition), view = row;
			foreach (int i in path)
				view = view is ViewGroup ? ((ViewGroup) view).GetChildAt (i) : null;
			return view == null ? node : new Node { View = view, Depth = node.Depth, Line = node.Line, List = list, Row = node.Row, Group = node.Group, RowView = row };
		}

		// drag TARGET TO: a finger goes down on the target (a row's handle), moves over the row that shows TO
		// in the same list and is lifted there.
		static string Drag (string args)
		{
			var words = Words (args);
			if (words.Count != 2)
				throw new Failure ("usage: drag TARGET TO");
			return OnMain (() => {
				var node = Attached (Find (words [0]));
				var to = Find (words [1]);
				var list = node.List as AbsListView;
				if (list == null || to.List != list || list.GetChildAt (to.Row - list.FirstVisiblePosition) == null)
					throw new Failure ("a drag moves within the rows a list shows");
				var chain = new List<View> ();
				for (View v = node.View; v != null; v = v.Parent as View)
					chain.Add (v);
				// The down goes to the view and up through its parents to the first that takes it.
				var down = new MotionEvent (MotionEventActions.Down, 1, node.RowView.Top + 1);
				int taker = chain.FindIndex (v => v.DispatchTouch (down));
				if (taker < 0)
					throw new Failure ("nothing takes a touch on " + node.Line);
				var row = list.GetChildAt (to.Row - list.FirstVisiblePosition);
				foreach (var action in new [] { MotionEventActions.Move, MotionEventActions.Move, MotionEventActions.Up }) {
					var e = new MotionEvent (action, 1, (row.Top + row.Bottom) / 2);
					// A parent that intercepts the touch takes it over; the view it had gets a cancel.
					int parent = chain.FindLastIndex (v => chain.IndexOf (v) > taker && v is ViewGroup && ((ViewGroup) v).OnInterceptTouchEvent (e));
					if (parent < 0) {
						chain [taker].DispatchTouch (e);
					} else {
						chain [taker].DispatchTouch (new MotionEvent (MotionEventActions.Cancel, 1, e.GetY ()));
						taker = parent;
					}
				}
				return "dragged " + node.Line + " to row " + to.Row;
			});
		}

		static string LongTap (Node node)
		{
			for (View v = node.View; v != null; v = v.Parent as View) {
				View.Shown = null;
				if (v.PerformLongClick ())
					return ContextMenu () != null ? MenuText ("context menu", ContextMenu ()) : "long-tapped " + Describe (v);
				if (v == node.RowView)
					break;
			}
			throw new Failure ("nothing takes a long tap on " + node.Line);
		}

		static string Check (Node node)
		{
			var compound = node.View as CompoundButton;
			if (compound == null)
				throw new Failure (node.Line + " can't be checked");
			if (!compound.Enabled)
				throw new Failure (node.Line + " is disabled");
			compound.PerformClick ();
			return Describe (compound);
		}

		// type TARGET TEXT: the text replaces what the field holds (on a seek bar, NUMBER drags its thumb there); a TEXT that ends in \n then presses the
		// keyboard's action key (the field's imeOptions: Search in a search box).
		static string Type (string args)
		{
			var words = Words (args);
			if (words.Count < 1)
				throw new Failure ("usage: type TARGET TEXT");
			string target = words [0];
			string rest = args.TrimStart ();
			rest = rest.StartsWith ("\"") ? rest.Substring (rest.IndexOf ('"', 1) + 1) : rest.Substring (target.Length);
			string text = Unquote (rest.Trim ());
			return OnMain (() => {
				// On a seek bar, the text is the progress its thumb is dragged to.
				var seek_bar = Find (target).View as SeekBar;
				if (seek_bar != null) {
					int progress;
					if (!int.TryParse (text, out progress))
						throw new Failure ("usage: type SEEKBAR PROGRESS");
					seek_bar.Drag (progress);
					return Describe (seek_bar);
				}
				var field = Find (target).View as EditText;
				if (field == null)
					throw new Failure ("\"" + target + "\" is no text field");
				if (!field.Enabled)
					throw new Failure (Describe (field) + " is disabled");
				field.RequestFocus ();
				bool action_key = text.EndsWith ("\\n");
				field.Text = action_key ? text.Substring (0, text.Length - 2) : text;
				if (action_key)
					field.OnEditorAction (field.ImeOptions);
				return Describe (field);
			});
		}

		// Keys

		// Back goes to the topmost dialog, else ends the action mode, else to the activity as the key's press and release.
		static string Back ()
		{
			if (ContextMenu () != null) {
				View.Shown = null;
				return "";
			}
			var dialogs = Dialog.Shown;
			for (int i = dialogs.Count - 1; i >= 0; i--) {
				if (dialogs [i].Window.DecorView.Visibility == ViewStates.Visible) {
					dialogs [i].OnBackPressed ();
					return "";
				}
			}
			var activity = Foreground ();
			if (activity == null)
				throw new Failure ("no activity is shown");
			if (activity.ShownActionMode != null) {
				activity.ShownActionMode.Finish ();
				return "";
			}
			if (activity.OnKeyDown (Keycode.Back, new KeyEvent (KeyEventActions.Down, Keycode.Back)))
				activity.OnKeyUp (Keycode.Back, new KeyEvent (KeyEventActions.Up, Keycode.Back));
			return "";
		}

		// Opens the foreground activity's sliding menu, as a swipe from the edge does, and shows the screen.
		static string Drawer ()
		{
			var activity = Foreground ();
			var sliding = activity == null ? null : SlidingMenu (activity);
			if (sliding == null || sliding.Menu == null)
				throw new Failure ("no sliding menu on this screen");
			if (!sliding.SlidingEnabled)
				throw new Failure ("the sliding menu is disabled here");
			if (!sliding.IsMenuShowing)
				sliding.ShowMenu ();
			return Screen ();
		}

		// wait SECONDS, or wait TEXT [SECONDS] (10 s unless given): until the screen shows the text (quotes
		// and all: wait "Home" waits for a view whose text is Home).
		static string Wait (string args)
		{
			var words = Words (args);
			double seconds;
			if (words.Count == 1 && double.TryParse (words [0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) {
				Thread.Sleep (TimeSpan.FromSeconds (seconds));
				return "";
			}
			seconds = 10;
			string text = args;
			if (words.Count > 1 && double.TryParse (words [words.Count - 1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
				text = args.Substring (0, args.LastIndexOf (' '));
			else
				seconds = 10;
			text = text.Trim ();
			if (text.Length == 0)
				throw new Failure ("usage: wait TEXT [SECONDS] | wait SECONDS");
			var until = DateTime.UtcNow.AddSeconds (seconds);
			for (;;) {
				string screen = OnMain (Screen);
				if (screen.Contains (text)) {
					var lines = new StringBuilder ();
					foreach (string line in screen.Split ('\n'))
						if (line.Contains (text))
							lines.Append (line.Trim ()).Append ('\n');
					return lines.ToString ();
				}
				if (DateTime.UtcNow > until)
					throw new Failure ("\"" + text + "\" not shown after " + seconds + " s");
				Thread.Sleep (200);
			}
		}
	}
}
