/*
 * Binds search results to list rows, picking text and image by the model's runtime type across
 * artists, albums, tracks, playlists, users, labels, stations and live radio streams. Play-button
 * taps raise PlayClicked with the tapped row's list position.
 */
using System;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Views;

using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;

using Selbevio.Android.Localization;

using Util;

namespace Selbevio.Android.UI.Adapters
{
    public class SearchResultsAdapter : ModelListAdapter<ObjectModel, ListItemView>
    {
        public SearchResultsAdapter (Context context, ListModel<ObjectModel> results) : base (context, results)
        {
        }

        public event EventHandler<EventArgs<int>> PlayClicked;

        /// <summary>
        /// Artists keep their IconUri and tracks switch to GridIconUri. Stations show their type
        /// string, and live streams show their secondary text plus a fixed "Live Station" third
        /// line; other models fall back to their name.
        /// </summary>
        protected override void PopulateView (ObjectModel model, ListItemView view)
        {
            Source source = model as Source;
            Artist artist = model as Artist;
            Album album = model as Album;
            Track track = model as Track;
            Playlist playlist = model as Playlist;
            User user = model as User;
            Label label = model as Label;
            Station station = model as Station;
            LiveRadioStream live = model as LiveRadioStream;

            string primary = null;
            string secondary = null;
            string tertiary = null;

            Uri image_uri = model.IconUri;

            if (artist != null) {
                primary = artist.Name;
                if (Session.IsSelbevioServiceAccessible) {
                    secondary = SelbevioCatalog.GetAlbumCountString ((int) artist.AlbumCount);
                }
            } else if (album != null) {
                primary = album.Name;
                secondary = album.ArtistName;
                tertiary = Vernacular.Catalog.Format ("{0} - {1}",
                    DateLocalization.GetLocalizedDate (album.ReleaseDate),
                    SelbevioCatalog.GetSongCountString ((int) album.Length));
            } else if (track != null) {
                image_uri = track.GridIconUri;
                primary = track.Name;
                secondary = Vernacular.Catalog.Format ("{0} - {1}", track.ArtistName, track.AlbumName);
            } else if (playlist != null) {
                primary = playlist.Name;
                secondary = SelbevioCatalog.GetPlaylistCreatorString (playlist);
                tertiary = SelbevioCatalog.GetSongCountString ((int) playlist.Length);
            } else if (user != null) {
                primary = user.Name;
                secondary = user.Location;
            } else if (label != null) {
                primary = label.Name;
                secondary = label.GetSecondaryText ();
            } else if (station != null) {
                primary = station.Name;
                secondary = station.GetStationTypeString ();
            } else if (live != null) {
                primary = live.Name;
                secondary = live.GetSecondary ();
                tertiary = Vernacular.Catalog.GetString ("Live Station");
            } else {
                primary = model.Name;
            }

            view.SetImageUri (image_uri);
            // SetSource receives null when the model is not a Source.
            view.SetSource (source);
            view.SetText (primary, secondary, tertiary);
            // Clears the image view's background on every bind, so nothing from an earlier binding
            // of a recycled view remains.
            view.ImageView.SetBackgroundDrawable (null);

            // Users never get a play button; any other result asks its source whether it is
            // playable from search.
            var playable = user == null && source.IsPlayableFromSearch ();
            view.SetPlayable (playable);
        }

        /// <summary>
        /// The play handler is attached once when the view is created, not on each bind.
        /// </summary>
        protected override ListItemView CreateView (int position, global::Android.Views.View.IOnClickListener activated_listener, global::Android.Views.View.IOnClickListener action_activated_listener)
        {
            var v = new ListItemView (Context, activated_listener, action_activated_listener);
            v.PlayButtonClick += OnPlayClicked;
            return v;
        }

        /// <summary>
        /// Copying the event to a local guards against a handler being removed between the null
        /// check and the call; the row's list position is read from the ListItemPositionInfo stored
        /// in the view's Tag.
        /// </summary>
        private void OnPlayClicked (object sender, EventArgs e)
        {
            var click_handler = PlayClicked;
            if (click_handler != null) {
                ListItemView lv = (ListItemView)sender;
                if (lv != null) {
                    var info = (ListItemPositionInfo)lv.Tag;
                    var index = info.PositionInList;
                    click_handler (this, new EventArgs<int> (index));
                }
            }
        }
    }
}
