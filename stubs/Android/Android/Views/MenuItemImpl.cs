// Stand-in of the Android platform: an item of a host-built menu (com.android.internal.view.menu.MenuItemImpl).
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views {

	[Register ("com/android/internal/view/menu/MenuItemImpl", DoNotGenerateAcw=true)]
	sealed class MenuItemImpl : Java.Lang.Object, IMenuItem {

		readonly MenuBuilder menu;

		internal MenuItemImpl (MenuBuilder menu, int groupId, int itemId, int order, Java.Lang.ICharSequence title)
		{
			this.menu = menu;
			GroupId = groupId;
			ItemId = itemId;
			Order = order;
			Title = title;
			IsEnabled = true;
		}

		public int GroupId { get; private set; }
		public int ItemId { get; private set; }
		public int Order { get; private set; }
		public Java.Lang.ICharSequence Title { get; private set; }
		public bool IsEnabled { get; private set; }
		public bool IsChecked { get; private set; }
		internal bool Exclusive { get; set; }

		public IMenuItem SetChecked (bool @checked)
		{
			IsChecked = @checked;
			if (@checked && Exclusive)
				menu.Checked (this);
			return this;
		}

		public IMenuItem SetEnabled (bool enabled)
		{
			IsEnabled = enabled;
			return this;
		}

		// The icon is drawn only.
		public IMenuItem SetIcon (Drawable icon)
		{
			return this;
		}

		/// <summary>
		/// Like the drawable form, this stub drops the resource id; Android loads the icon and
		/// keeps it on the item.
		/// </summary>
		public IMenuItem SetIcon (int iconRes)
		{
			return this;
		}

		public IMenuItem SetTitle (Java.Lang.ICharSequence title)
		{
			Title = title;
			return this;
		}
	}
}
