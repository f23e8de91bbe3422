/*
 * Fills a list row from a SpotlightContentItem, setting the image only when the item has a
 * ContentUri different from the one already shown, so rebinding the same item doesn't reload it.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Selbevio.Android.Util;

namespace Selbevio.Android.UI
{
    public class SpotlightContentListItemView : ListItemView
    {
        public SpotlightContentListItemView(Context context, View.IOnClickListener activatedListener = null, View.IOnClickListener actionActivatedListener = null)
        	: base(context, activatedListener, actionActivatedListener)
        {
        }

		public void SetItem(SpotlightContentItem item) {
			if (item.ContentUri != null && item.ContentUri != ImageView.Uri) {
				SetImageUri (item.ContentUri);
			}

			SetText (item.Primary, null, null);
			SetBadgeIcon (item.BadgeState);

			// A followed item shows the Like badge in place of the item's own badge state.
			if (item.IsFollowing) {
				SetBadgeIcon (Syroza.Selbevio.UI.SourceBadgeState.Like);
			} else {
				SetBadgeIcon (item.BadgeState);
			}
		}
    }
}
