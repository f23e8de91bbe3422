/*
 * Fills search-suggestion rows for mixed catalog models. The row's second line is chosen by the
 * model's runtime type, and each type has its own format. The primary text is always the model
 * name. The image is circular for everything except tracks.
 */
using Android.Content;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;

using Syroza.Selbevio.Localization;

namespace Selbevio.Android.UI.Adapters
{
    public class StationsSearchSuggestionsAdapter : ModelListAdapter<ObjectModel, StationListItemView> 
    {
        public StationsSearchSuggestionsAdapter (Context context, ListModel<ObjectModel> list) : base(context, list)
        {
        }
        
        protected override StationListItemView CreateView(int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
        {
            return new StationListItemView (Context, activated_listener, action_activated_listener);
        }
        
        protected override void PopulateView(ObjectModel model, StationListItemView view)
        {
            // All six casts are tried up front. The if/else chain below then picks the first
            // non-null one in this order: track, artist, album, playlist, label, user.
            var track = model as Track;
            var artist = model as Artist;
            var album = model as Album;
            var playlist = model as Playlist;
            var user = model as User;
            var label = model as Syroza.Selbevio.Data.Label;

            var primaryText = model.Name;
            // If no branch matches, secondaryText stays null and is passed to SetText as null.
            string secondaryText = null;

            if (track != null)
            {
                secondaryText = string.Format("{0} - {1}", track.ArtistName, track.AlbumName);
            }
            else if (artist != null && Session.IsSelbevioServiceAccessible)
            {
                // AlbumCount is cast to int before formatting, so a value beyond int range would
                // not survive the cast unchanged.
                secondaryText = SelbevioCatalog.GetAlbumCountString((int)artist.AlbumCount);
            }
            else if (album != null)
            {
                // The album line is the artist display name, a dash, and the release year.
                secondaryText = string.Format ("{0} - {1}", album.ArtistDisplayName, album.ReleaseDate.Year);
            }
            else if (playlist != null) 
            {
                // Example: a playlist reads as the creator string, then " - ", then the song-count
                // string formatted from (int)playlist.Length.
                secondaryText = string.Format("{0} - {1}", SelbevioCatalog.GetPlaylistCreatorString(playlist), SelbevioCatalog.GetSongCountString((int)playlist.Length));
            }
            else if (label != null)
            {
                secondaryText = label.GetSecondaryText();
            }
            else if (user != null)
            {
                secondaryText = user.Location;
            }
            
            // Every non-track suggestion gets a circular image, so tracks alone stay square.
            view.SetCircular(!(model is Track));
            view.SetImageUri(model.IconUri);
            view.SetText(primaryText, secondaryText);
            view.SetSource(model as Source);
        }       
    }
}
