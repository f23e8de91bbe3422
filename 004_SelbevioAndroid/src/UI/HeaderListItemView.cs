/*
 * List item built as a header from a given layout, list_item by default. It adds an optional
 * bottom border that can be toggled and custom padding for the icon area.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Selbevio.Android.UI
{
	public class HeaderListItemView : ListItemView
	{
		const string TAG = "HeaderListItemView";
		View bottom_border;

		public HeaderListItemView(Context context, int resource = Resource.Layout.list_item, View.IOnClickListener activatedListener = null, View.IOnClickListener actionActivatedListener = null)
			: base(context, resource, activatedListener, actionActivatedListener, isHeader: true)
		{
			// The border view may be absent from the layout; SetBottomBorderVisible then does
			// nothing.
			this.bottom_border = this.FindViewById<View> (Resource.Id.bottom_border);
		}

		protected override void UpdatePadding ()
		{
			var icon_layout = this.FindViewById<View> (Resource.Id.list_item_icon_layout);
			if (icon_layout != null) {
				int padding = Resources.GetDimensionPixelSize (Resource.Dimension.new_content_identity_padding);
				int sidePadding = Resources.GetDimensionPixelSize (Resource.Dimension.sliding_menu_padding_left);
				// The left side uses the sliding-menu inset, and the top, right and bottom use the
				// identity padding.
				icon_layout.SetPadding (sidePadding, padding, padding, padding);
			}
		}

		public void SetBottomBorderVisible(bool visible)
		{
			if (bottom_border != null)
				bottom_border.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
		}
	}
}
