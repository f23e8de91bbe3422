/*
 * Grid story that fills each cell with a TopicGridListItemView built from a SpotlightContentItem's
 * image URI, headline overlay and primary text.
 */
using System;
using Syroza.Selbevio.UI.Presenters;
using Android.Content;
using Android.Views;

namespace Selbevio.Android.UI {
    public class SpotlightExploreMoreStationsStory : SpotlightEmbeddedGridViewStory {
        public SpotlightExploreMoreStationsStory(Context context, Action<object, int, int, SpotlightContentItem> itemActivated, Action<object, int, int, SpotlightContentItem, object> itemActionActivated, int position)
            : base(context, itemActivated, itemActionActivated, position) {
        }

        protected override View CreateView(int position, View.IOnClickListener activated, View.IOnClickListener action_activated)
        {
            return new TopicGridListItemView(this.Context, activated, action_activated);
        }

        protected override void PopulateView(SpotlightContentItem item, View view) 
        {
            // A view that is not a TopicGridListItemView is left unchanged.
            var tilv = view as TopicGridListItemView;

            if (tilv != null) 
            {
                tilv.SetImageUri(item.ContentUri);
                tilv.SetTextOverlay(item.Headline);
                // Only the primary text is set; the two other text slots are passed null.
                tilv.SetText(item.Primary, null, null);
                tilv.SetPrimaryTextColor(this.Resources.GetColor(Resource.Color.content_default_primary_text_color));
                // Primary text is capped at three lines, and the container gets no top padding.
                tilv.SetPrimaryTextLines(3);
                tilv.SetContainerPaddingTop(0);
            }
        }
    }
}
