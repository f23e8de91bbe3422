/*
 * Binds search suggestion models to track list rows. Tracks get a square icon with artist and
 * album text; other models get a circular icon and only their name.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;

using Selbevio.Android.UI;

namespace Selbevio.Android.UI.Adapters
{
    public class TrackSearchSuggestionsAdapter : ModelListAdapter<ObjectModel, TrackListItemView>
    {
        public TrackSearchSuggestionsAdapter (Context context, ListModel<ObjectModel> list)
            : base (context, list)
        {
        }

        protected override TrackListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
        {
            return new TrackListItemView (this.Context, activated_listener, action_activated_listener);
        }

        protected override void PopulateView (ObjectModel model, TrackListItemView view)
        {
            var track = model as Track;
            var primaryText = model.Name;
            string secondaryText = null;
            if (track != null) {
                // For example, artist A and album B give A - B; non-track models have no second
                // line.
                secondaryText = string.Format ("{0} - {1}", track.ArtistName, track.AlbumName);
            }

            view.SetCircular (!(model is Track));
            view.UpdateIconForModel (model);
            view.SetText (primaryText, secondaryText, null);
            // Models that are not a Source pass null.
            view.SetSource (model as Source);
        }
    }
}
