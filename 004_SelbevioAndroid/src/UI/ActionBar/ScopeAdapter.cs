/*
 * Supplies the scope entries for the action bar's list navigation, each keyed by its ScopeAction
 * value. The collapsed view shows the proxy's title over the selected scope's menu title, and
 * drop-down rows show only the menu title. Both texts are looked up through the activity's
 * RootFragment.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.UI;
using Selbevio.Android.Activities;

namespace Selbevio.Android.UI.ActionBar
{
	public class ScopeAdapter : ArrayAdapter<ScopeAction>
	{
		private ActionBarProxy proxy;
		private BaseFragmentActivity activity;
		private LayoutInflater inflater;

		public ScopeAdapter(BaseFragmentActivity context, ActionBarProxy proxy)
			: base(context, Resource.Layout.color_accent_spinner_with_empty_strings)
		{
			this.proxy = proxy;
			this.activity = context;
			inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
		}

		public override long GetItemId(int position)
		{
			// Item ids are the enum's integer values, which NavListener casts back to ScopeAction.
			return (int)GetItem(position);
		}

		public override View GetDropDownView(int position, View convertView, ViewGroup parent)
		{
			var tv = convertView as TextView;
			if (tv == null)
			{
				convertView = inflater.Inflate(Resource.Layout.color_accent_spinner_with_empty_strings, parent, false);
				tv = convertView as TextView;
			}
			// The row height is applied on every call, so recycled views get it as well as newly
			// inflated ones.
			tv.SetHeight(Context.Resources.GetDimensionPixelSize(Resource.Dimension.scope_action_height));
			tv.Text = activity.RootFragment.MenuTitleForScopeAction(GetItem(position));
			return tv;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var tv = convertView as TwoLineListItem;
			if (tv == null)
			{
				convertView = inflater.Inflate(Resource.Layout.header_text, parent, false);
				tv = convertView as TwoLineListItem;
			}

			// Reads the proxy's Title on each call, so a title change appears the next time the
			// bar redraws this view.
			tv.Text1.Text = proxy.Title;
			tv.Text2.Text = activity.RootFragment.MenuTitleForScopeAction(GetItem(position));

			return tv;
		}

		public bool ContainsScopeAction(ScopeAction action)
		{
			// Linear scan; UpdateTitle uses it to decide whether list mode applies.
			for (int i = 0; i < Count; i++)
			{
				if (GetItem(i) == action)
				{
					return true;
				}
			}

			return false;
		}
	}
}
