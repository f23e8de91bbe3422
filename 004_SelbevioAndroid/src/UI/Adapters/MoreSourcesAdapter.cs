/*
 * Fills list rows from a list model of Source items, picking the texts and the image by each
 * item's runtime type: album, track, artist or any other source.
 */
using Android.Content;
using Android.Graphics.Drawables;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;

using Selbevio.Android.Localization;

namespace Selbevio.Android.UI.Adapters
{
    public class MoreSourcesAdapter : ModelListAdapter<Source, ListItemView>
    {
        public MoreSourcesAdapter (Context context, ListModel<Source> results)
            : base (context, results)
        {
        }

        /// <summary>
        /// Albums show name, artist display name and "release date - song count"; tracks show their
        /// album name and their own tertiary text; artists show an album count; other sources show
        /// only their name.
        /// </summary>
        protected override void PopulateView (Source model, ListItemView view)
        {
            Album album = model as Album;
            Track track = model as Track;
            Artist artist = model as Artist;

            string primary = null;
            string secondary = null;
            string tertiary = null;

            // IconUri is the default image; tracks replace it with GridIconUri and artists clear
            // it below.
            var image = model.IconUri;

            if (album != null) {
                primary = album.Name;
                secondary = album.ArtistDisplayName;
                tertiary = Vernacular.Catalog.Format ("{0} - {1}",
                    DateLocalization.GetLocalizedDate (album.ReleaseDate),
                    SelbevioCatalog.GetSongCountString ((int)album.Length));
            } else if (track != null) {
                primary = track.Name;
                secondary = track.AlbumName;
                tertiary = track.GetTertiaryText (true);
                image = model.GridIconUri;
            } else if (artist != null) {
                primary = artist.ArtistDisplayName;
                secondary = SelbevioCatalog.GetAlbumCountString ((int) artist.AlbumCount);
                image = null;
            } else {
                primary = model.Name;
            }

            view.SetImageUri (image);
            view.SetSource (model);
            view.SetText (primary, secondary, tertiary);
        }

        /// <summary>
        /// Every position gets the plain ListItemView with both click listeners.
        /// </summary>
        protected override ListItemView CreateView (int position, global::Android.Views.View.IOnClickListener activated_listener, global::Android.Views.View.IOnClickListener action_activated_listener)
        {
            return new ListItemView (Context, activated_listener, action_activated_listener);
        }
    }
}
