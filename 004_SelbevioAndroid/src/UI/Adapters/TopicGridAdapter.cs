/*
 * Renders editorial collection items as grid cells. CreateView builds a GridListItemView with two
 * end-truncated secondary lines. PopulateView fills a cell only when the item's content is a
 * Source, and it picks the text, icon and badge by whether that source is a station, a live radio
 * stream or another source.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Selbevio.Android.Util;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI.Adapters
{
    public class TopicGridAdapter : ModelListAdapter<EditorialCollectionItem, GridListItemView>
    {
        public TopicGridAdapter (Context context, Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.EditorialCollectionItem> list) : base (context, list)
        {
        }

        protected override GridListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
        {
            var view = new GridListItemView (Context, activated_listener, action_activated_listener);
            view.SetSecondaryTextLines (2);
            view.SetSecondaryTextTruncation (TextUtils.TruncateAt.End);

            return view;
        }

        protected override void PopulateView (EditorialCollectionItem model, GridListItemView view)
        {
            // Items whose Content is not a Source leave the view untouched.
            var source = model.Content as Source;
            if (source != null)
            {
                view.SetSource (source, null, false);
                view.SetImageUri (source.IconUri);
                
                string secondaryText = source.GetSecondary();
                string secondaryText2 = string.Empty;
                               
                var station = source as Station;
                var lrs = source as LiveRadioStream;
                int primaryIconResourceId = 0;
                BadgeType badge = BadgeType.None;
                // The line count is reset to two on each populate, so a view that was populated
                // earlier as a live stream does not keep the single line set below.
                view.SetSecondaryTextLines(2);
                
                if (station != null)
                {
                    // Stations replace the source's secondary text with their descriptive text;
                    // other non-live sources keep GetSecondary, icon id 0 and no badge.
                    secondaryText = station.GetDescriptiveText();
                    primaryIconResourceId = Resource.Drawable.ic_album_disc_outline;
                }
                else if (lrs != null)
                {
                    // For live streams, we force the secondary text to display as the distribution
                    // (which is which state/city region the radio station covers) and the second secondary
                    // description is defaulted to the Format string the station provides
                    secondaryText = lrs.Market;
                    secondaryText2 = lrs.Format;
                    primaryIconResourceId = Resource.Drawable.ic_album_disc_outline;
                    badge = BadgeType.Live;
                    view.SetSecondaryTextLines(1);
                }
                
                // A null secondary text is shown as empty; secondaryText2 stays empty unless the
                // source is a live stream.
                view.SetText (source.Name, secondaryText ?? string.Empty, secondaryText2);
                
                view.SetPrimaryTextIcon(primaryIconResourceId, 0, 0, 0);
                view.SetBadgeType(badge);
            }
        }
    }
}
