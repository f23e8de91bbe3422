// Stand-in of an Android device: its menus and scrolling. The options menu is made afresh each time it is
// opened (the activity's and its fragments' OnCreateOptionsMenu and OnPrepareOptionsMenu on a new menu);
// a context menu is the one the app last opened (a long tap or OpenContextMenu) until an item is picked,
// back is pressed or the activity changes.
using System;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Device {

	static partial class Controls {

		// Rows a screen shows at once (480 pixels of rows about 60 high).
		const int Screenful = 8, RowHeight = 60;

		static void AddMenus ()
		{
			Add ("menu", a => OnMain (() => a.Length == 0 ? ListMenu () : PickMenuItem (Unquote (a))));
			Add ("scroll", a => OnMain (() => Scroll (Find (a))));
		}

		static MenuBuilder OptionsMenu (Activity activity)
		{
			var menu = new MenuBuilder ();
			if (!activity.OnCreatePanelMenu (0, menu) || !activity.OnPreparePanel (0, null, menu))
				return null;
			return menu;
		}

		static MenuBuilder ContextMenu ()
		{
			return View.Shown as MenuBuilder;
		}

		static string ListMenu ()
		{
			var context = ContextMenu ();
			if (context != null)
				return MenuText ("context menu", context);
			var activity = Foreground ();
			if (activity != null && activity.ShownActionMode != null)
				return MenuText ("action mode " + Quote (activity.ShownActionMode.Title ?? ""), activity.ShownActionMode.Menu);
			var menu = activity == null ? null : OptionsMenu (activity);
			if (menu == null || menu.Count == 0)
				throw new Failure ("no options menu on this screen");
			return MenuText ("options menu", menu);
		}

		static string MenuText (string name, MenuBuilder menu)
		{
			var text = new StringBuilder (name);
			if (menu.HeaderTitle != null)
				text.Append (' ').Append (Quote (menu.HeaderTitle.ToString ()));
			text.Append ('\n');
			for (int i = 0; i < menu.Count; i++)
				text.Append ("  ").Append (Describe ((MenuItemImpl) menu.GetItem (i))).Append ('\n');
			return text.ToString ();
		}

		static string Describe (MenuItemImpl item)
		{
			var line = new StringBuilder ("Item");
			string name = IdName (item.ItemId);
			if (name != null)
				line.Append (" #").Append (name);
			line.Append (' ').Append (Quote (item.Title == null ? "" : item.Title.ToString ()));
			if (item.IsChecked)
				line.Append (" checked");
			if (!item.IsEnabled)
				line.Append (" disabled");
			return line.ToString ();
		}

		static MenuItemImpl FindItem (MenuBuilder menu, string target)
		{
			for (int pass = 0; pass < 2 && menu != null; pass++) {
				for (int i = 0; i < menu.Count; i++) {
					var item = (MenuItemImpl) menu.GetItem (i);
					var comparison = pass == 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
					if (string.Equals (IdName (item.ItemId), target, comparison) || (item.Title != null && string.Equals (item.Title.ToString (), target, comparison)))
						return item;
				}
			}
			return null;
		}

		// The item goes to the activity as the options panel's or the context menu's choice, or to the action mode's callback.
		static string PickMenuItem (string target)
		{
			var activity = Foreground ();
			if (activity == null)
				throw new Failure ("no activity is shown");
			var context = ContextMenu ();
			var mode = context == null ? activity.ShownActionMode : null;
			var item = FindItem (context ?? (mode != null ? mode.Menu : OptionsMenu (activity)), target);
			if (item == null)
				throw new Failure ("no menu item \"" + target + "\"");
			if (!item.IsEnabled)
				throw new Failure (Describe (item) + " is disabled");
			if (mode != null) {
				mode.Callback.OnActionItemClicked (mode, item);
			} else if (context != null) {
				View.Shown = null;
				activity.OnContextItemSelected (item);
			} else {
				activity.OnMenuItemSelected (0, item);
			}
			return "picked " + Describe (item);
		}

		// A tap on an item of the context menu shown picks it; the menu keeps the screen below from touches.
		static string TapContextItem (string target)
		{
			var context = ContextMenu ();
			if (context == null)
				return null;
			if (FindItem (context, Unquote (target.Trim ())) == null)
				throw new Failure ("a context menu is open: no item \"" + Unquote (target.Trim ()) + "\" in it (back closes it)");
			return PickMenuItem (Unquote (target.Trim ()));
		}

		// A fling to the end of the list that holds the target (or is it).
		static string Scroll (Node node)
		{
			var list = (node.List ?? node.View) as AbsListView;
			if (list == null)
				throw new Failure (node.Line + " is no list");
			list.ScrollToEnd (Screenful);
			return "scrolled " + Describe (list);
		}
	}
}
