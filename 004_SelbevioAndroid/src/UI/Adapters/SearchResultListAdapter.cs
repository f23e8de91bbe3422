/*
 * Binds a search-result list model to rows, picking primary, secondary and tertiary text by the
 * result's runtime type. Taps on a row's play button are reported as a PlayClicked event carrying
 * the row's list position. Artists and tracks are drawn without an image, and the other kinds keep
 * their IconUri.
 */
using System;

using Android.Content;
using Android.Views;

using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;

using Selbevio.Android.Localization;

using Util;

namespace Selbevio.Android.UI.Adapters
{
    public class SearchResultListAdapter : ModelListAdapter<ObjectModel, ListItemView>
    {
        public SearchResultListAdapter (Context context, ListModel<ObjectModel> results) : base (context, results)
        {
        }
        
        public event EventHandler<EventArgs<int>> PlayClicked;

        /// <summary>
        /// The album count for artists appears only while the service is accessible. Playlists show
        /// creator and song count, users show their location, and labels show their own secondary
        /// text; any other model shows only its name.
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
            
            string primary = null;
            string secondary = null;
            string tertiary = null;
            
            Uri image_uri = model.IconUri;
            
            if (artist != null) {
                image_uri = null;
                primary = artist.Name;
                if (Session.IsSelbevioServiceAccessible) {
                    secondary = SelbevioCatalog.GetAlbumCountString ((int) artist.AlbumCount);
                }
            } else if (album != null) {
                primary = album.Name;
                secondary = album.ArtistName;
                tertiary = Vernacular.Catalog.Format ("{0} - {1}",
                    DateLocalization.GetLocalizedDate (album.ReleaseDate),
                    SelbevioCatalog.GetSongCountString ((int)album.Length));
            } else if (track != null) {
                image_uri = null;
                primary = track.Name; 
                secondary = Vernacular.Catalog.Format ("{0} - {1}", track.ArtistName, track.AlbumName);
            } else if (playlist != null) {
                primary = playlist.Name;
                secondary = SelbevioCatalog.GetPlaylistCreatorString (playlist);
                tertiary = SelbevioCatalog.GetSongCountString ((int)playlist.Length);
            } else if (user != null) {
                primary = user.Name;
                secondary = user.Location;
            } else if (label != null) {
                primary = label.Name;
                secondary = label.GetSecondaryText ();                
            } else {
                primary = model.Name;
            }
            
            view.SetImageUri (image_uri);
            // SetSource receives null for models that are not a Source.
            view.SetSource (source);
            view.SetText (primary, secondary, tertiary);
            
            // User results never get a play button; for other results, the source decides whether
            // it can be played from search.
            var playable = user == null && source.IsPlayableFromSearch ();
            view.SetPlayable (playable);
        }

        /// <summary>
        /// Each created view is subscribed to its play button once; recycled views keep that single
        /// subscription.
        /// </summary>
        protected override ListItemView CreateView (int position, global::Android.Views.View.IOnClickListener activated_listener, global::Android.Views.View.IOnClickListener action_activated_listener)
        {
            var v = new ListItemView (Context, activated_listener, action_activated_listener);
            v.PlayButtonClick += OnPlayClicked;
            return v;
        }
        
        /// <summary>
        /// The event is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null handler. The position comes from the
        /// ListItemPositionInfo held in the view's Tag.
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
