/*
 * Shows top-chart items as grid cells: CreateView returns GridListItemView cells, PopulateView
 * renders albums itself, and every other item goes to TopChartsListAdapter's binding.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;

namespace Selbevio.Android.UI.Adapters
{
    public class TopChartsGridAdapter : TopChartsListAdapter
    {
        public TopChartsGridAdapter (Context context, ListModel<ObjectModel> list) : base (context, list)
        {
        }
        
        /// <summary>
        /// Grid cells replace list rows, yet PopulateView still receives them typed as
        /// ListItemView.
        /// </summary>
        protected override ListItemView CreateView (int position, global::Android.Views.View.IOnClickListener activated_listener, global::Android.Views.View.IOnClickListener action_activated_listener)
        {
            var v = new GridListItemView (Context, activated_listener, action_activated_listener);
            return v;
        }
        
        protected override void PopulateView (ObjectModel model, ListItemView view)
        {
            // Non-album items are populated by the charts list adapter.
            var album = model as Album;
            if (album == null) {
                base.PopulateView (model, view);
                return;
            }
            
            // Albums get their IconUri and the text triple of name, artist display name and the
            // localized song count for the album's length.
            view.SetSource (album);
            view.SetImageUri (album.IconUri);

            var artist = album.ArtistDisplayName;
            view.SetText (album.Name, artist, SelbevioCatalog.GetSongCountString ((int)album.Length));
        }
    }
}
