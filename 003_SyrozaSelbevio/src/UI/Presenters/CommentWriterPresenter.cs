/*
 * Drives a compose-comment screen for a source, which can be narrowed to one track when the source
 * is an album. The source is loaded with the cache preferred, and setting CommentedSource
 * refreshes the subtitle, the colour and the track picker; for an album, the picker is filled once
 * its tracks load. Posting sends the view's text to the chosen track's key, or to the source key
 * if no track is chosen, and shows a toast. On success it closes the view and, if requested, opens
 * the comments screen. The Post button is enabled only while the text is non-empty.
 */
using System;
using System.Linq;
using Vernacular;
using Syroza.Selbevio.UI.Views;
using Syroza;
using Syroza.Data;

namespace Syroza.Selbevio.UI.Presenters
{
    public class CommentWriterPresenter : Presenter<ICommentWriterView>
    {
        /// <summary>
        /// navigateAfterPost defaults to false, so by default a successful post only closes the
        /// view.
        /// </summary>
        public CommentWriterPresenter (ICommentWriterView view, ObjectKey key, bool navigateAfterPost = false) : base (view)
        {
            Key = key;
            NavigateAfterPost = navigateAfterPost;

            View.SetTitle (Catalog.GetString ("Comment"));

            view.PostActivated += view_PostActivated;
            view.CommentChanged += view_CommentChanged;
            view.CancelActivated += view_CancelActivated;
            view.CommentedTrackChanged += view_CommentedTrackChanged;

            Load ();
            UpdatePostEnabled ();
        }

        private ObjectKey Key { get; set; }
        private Data.Source commented_source;
        /// <summary>
        /// The setter updates the subtitle, then the album track subscription and enabled state,
        /// then the dominant colour, each from the new value.
        /// </summary>
        private Data.Source CommentedSource {
            get { return commented_source; }
            set {
                commented_source = value;
                UpdateSubtitle ();
                UpdateTrackCommenting ();

                UpdateDominantColor ();
            }
        }

        private Data.Track commented_track;
        /// <summary>
        /// Changing the track re-derives the subtitle, from the track, or from the source when set
        /// to null.
        /// </summary>
        private Data.Track CommentedTrack {
            get { return commented_track; }
            set { commented_track = value; UpdateSubtitle (); }
        }

        private int commented_track_index;
        /// <summary>
        /// Setting the index selects the matching entry of Tracks; -1 means the whole source.
        /// </summary>
        private int CommentedTrackIndex {
            get { return commented_track_index; }
            set {
                commented_track_index = value;
                UpdateCommentedTrack ();
            }
        }
        /// <summary>
        /// Album tracks in the order shown in the picker, so picker indices index into this array.
        /// It is null until the album's tracks load.
        /// </summary>
        private Data.Track[] Tracks { get; set; }
        private bool NavigateAfterPost { get; set; }

        /// <summary>
        /// A null source or one with errors is ignored, which leaves CommentedSource unset.
        /// </summary>
        private void Load ()
        {
            Session.ObjectModels.Get<Data.Source> (Key, source => {
                if (!Disposed && source != null && !source.HasErrors) {
                    CommentedSource = source;
                }
            }, Local.ObjectModelLoadBehavior.PreferCache);

            SetUserImageUri ();
        }

        public override void Dispose ()
        {
            View.PostActivated -= view_PostActivated;
            View.CommentChanged -= view_CommentChanged;
            View.CancelActivated -= view_CancelActivated;
            View.CommentedTrackChanged -= view_CommentedTrackChanged;

            // Removes the album-tracks subscription in case the tracks never finished loading.
            var album = CommentedSource as Data.Album;
            if (album != null) {
                album.Tracks.Loaded -= OnAlbumTracksLoaded;
            }

            base.Dispose ();
        }

        #region Event Handlers

        /// <summary>
        /// A chosen track's key takes priority over Key.
        /// </summary>
        private void view_PostActivated (object sender, System.EventArgs e)
        {
            var comment = View.Comment;
            var key = Key;

            //did we comment on a specific track?
            if (CommentedTrack != null) {
                key = CommentedTrack.ObjectKey;
            }

            // The spinner stays visible until the response arrives and is hidden on failure as
            // well. On failure the view stays open.
            View.SetSpinnerVisible (true);
            SelbevioServices.WebService.CreateComment (result => {
                if (Disposed) {
                    return;
                }

                View.SetSpinnerVisible (false);

                bool good = result != null && result.Success;
                var toastType = good ? ToastType.Good : ToastType.Bad;
                string message = good ?
                    Catalog.GetString ("Comment posted") : Catalog.GetString ("Error posting comment");

                DialogManager.ShowToast (toastType, message, true);

                // Only a successful post closes the view. NavigateToComments then uses the
                // original Key, not the track key.
                if (good) {
                    View.Close ();

                    if (NavigateAfterPost) {
                        NavigateToComments ();
                    }
                }
            }, key, comment);
        }

        private void view_CommentChanged (object sender, EventArgs e)
        {
            UpdatePostEnabled ();
        }

        private void view_CancelActivated (object sender, EventArgs e)
        {
            View.Close ();
        }

        public void view_CommentedTrackChanged (object sender, Data.TrackIndexEventArgs args)
        {
            CommentedTrackIndex = args.TrackIndex;
        }

        #endregion

        #region View and Models

        private void SetUserImageUri ()
        {
            var currentUser = Session.CurrentUser;
            var imageUrl = currentUser == null ? null : currentUser.BigIcon;

            View.SetUserImageUri (imageUrl);
        }

        /// <summary>
        /// Any text counts, including whitespace only, because only the length is tested.
        /// </summary>
        private void UpdatePostEnabled ()
        {
            bool enabled = View.Comment.Length > 0;
            View.SetPostEnabled (enabled);
        }

        /// <summary>
        /// Called from both setters. With no track chosen, the source text is used, which requires
        /// CommentedSource to be set.
        /// </summary>
        private void UpdateSubtitle ()
        {
            var text = CommentedTrack == null
                ? CommentedSource.GetReviewSubtitleText ()
                : CommentedTrack.GetReviewSubtitleText ();

            View.SetSubtitle (text);
        }

        /// <summary>
        /// For an album, subscribes to the track list's Loaded event. The enabled state is set now
        /// and set again when loading finishes.
        /// </summary>
        private void UpdateTrackCommenting ()
        {
            var album = CommentedSource as Data.Album;
            if (album != null) {
                album.Tracks.Loaded += OnAlbumTracksLoaded;
            }

            UpdateTrackCommentingEnabled ();
        }

        private void UpdateDominantColor ()
        {
            if (CommentedSource != null) {
                View.SetDominantColor (CommentedSource.DominantColor);
            }
        }

        /// <summary>
        /// Fires once: it unsubscribes itself, then fills the album info and the track picker
        /// before enabling track commenting.
        /// </summary>
        private void OnAlbumTracksLoaded (object sender, Data.Models.ModelLoadedEventArgs e)
        {
            var album = CommentedSource as Data.Album;
            if (album != null) {
                album.Tracks.Loaded -= OnAlbumTracksLoaded;
                UpdateAlbumInfo ();
                UpdateTracks ();
                UpdateTrackCommentingEnabled ();
            }
        }

        private void UpdateAlbumInfo ()
        {
            var album = CommentedSource as Data.Album;
            if (album != null) {
                // The track count selects the singular or plural form: 1 track gives "song", 12
                // give "songs".
                var text = Catalog.GetPluralString ("{0} - {1} song", "{0} - {1} songs", album.Tracks.Count,
                    "{0} is the album release year, {1} is the number of songs in the album");
                text = Catalog.Format (text, album.ReleaseDate.Year, album.Tracks.Count);

                View.SetAlbumInfo (album.Name, text);
            }
        }

        private void UpdateTracks ()
        {
            var album = CommentedSource as Data.Album;

            if (album != null) {
                Tracks = album.Tracks.ToArray ();
                // Each entry reads "number. name", e.g. "3. " followed by the track's name.
                var orderedNames = Tracks.Select (track => string.Format ("{0}. {1}", track.TrackNumber, track.Name));
                View.SetTrackNames (orderedNames);
            }
        }

        private void UpdateTrackCommentingEnabled ()
        {
            var album = CommentedSource as Data.Album;
            // Track commenting is enabled only for an album whose tracks have loaded.
            View.SetTrackCommentingEnabled (album != null && album.HasLoadedTracks);
        }

        private void UpdateCommentedTrack ()
        {
            // Any index change before the tracks load is ignored, and -1 clears the chosen track.
            if (Tracks != null) {
                var track = CommentedTrackIndex != -1 ? Tracks[CommentedTrackIndex] : null;
                CommentedTrack = track;
            }
        }

        /// <summary>
        /// Passes the source Key, not a track key, as the navigation extra.
        /// </summary>
        private void NavigateToComments ()
        {
            NavigationManager.Navigate (typeof(ICommentsView), new System.Collections.Generic.Dictionary<string, string> {
                { NavigationManager.EXTRAS_KEY, (string)Key }
            });
        }

        #endregion
    }
}
