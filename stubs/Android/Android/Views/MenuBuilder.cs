// Stand-in of the Android platform: the menu a host builds for an activity's options or a view's context
// menu (com.android.internal.view.menu.MenuBuilder): its items in order, with their groups.
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views {

	[Register ("com/android/internal/view/menu/MenuBuilder", DoNotGenerateAcw=true)]
	sealed class MenuBuilder : Java.Lang.Object, IContextMenu {

		readonly List<MenuItemImpl> items = new List<MenuItemImpl> ();

		public Java.Lang.ICharSequence HeaderTitle { get; private set; }

		internal int Count {
			get { return items.Count; }
		}

		public IMenuItem Add (Java.Lang.ICharSequence title)
		{
			return Add (0, 0, 0, title);
		}

		// Items are kept in the order of their order numbers, the older first among equals.
		public IMenuItem Add (int groupId, int itemId, int order, Java.Lang.ICharSequence title)
		{
			var item = new MenuItemImpl (this, groupId, itemId, order, title);
			int i = items.Count;
			while (i > 0 && items [i - 1].Order > order)
				i--;
			items.Insert (i, item);
			return item;
		}

		public IMenuItem FindItem (int id)
		{
			return items.Find (item => item.ItemId == id);
		}

		public IMenuItem GetItem (int index)
		{
			return items [index];
		}

		public void SetGroupCheckable (int group, bool checkable, bool exclusive)
		{
			foreach (var item in items) {
				if (item.GroupId != group)
					continue;
				item.Exclusive = checkable && exclusive;
			}
		}

		// Checking an item of an exclusive group unchecks the others.
		internal void Checked (MenuItemImpl item)
		{
			foreach (var other in items)
				if (other != item && other.GroupId == item.GroupId && other.Exclusive)
					other.SetChecked (false);
		}

		public IContextMenu SetHeaderIcon (Drawable icon)
		{
			return this;
		}

		public IContextMenu SetHeaderTitle (Java.Lang.ICharSequence title)
		{
			HeaderTitle = title;
			return this;
		}
	}
}
