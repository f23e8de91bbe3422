/*
 * Turns context-menu selections from an IContextMenuView into playback, navigation, favourites,
 * offline-download, queue, sharing and playlist operations. The constructor subscribes two
 * handlers to the view's events, and Dispose removes them, so the presenter reacts only between
 * construction and disposal. Track actions carry a track, the source it sits in and its position.
 * Source actions carry a model and an index. Most cases end by sending a metrics event tagged with
 * a fixed originating-UI name, while the favourites and mobile commands receive that name
 * themselves, and web calls report back through callbacks that show toasts, invalidate models or
 * start playback.
 */
using System;
using System.Collections.Generic;
using Hyena;
using Syroza.Data;
using Syroza.Selbevio.Commands;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.UI.Presenters {
    public class SourceContextPresenter : Presenter<IContextMenuView> {
        const string TAG = "SourceContextPresenter";
        /// <summary>
        /// Used both for SendActionMetrics and as the origin argument of the favourites and mobile
        /// commands, so all events from this menu share one label.
        /// </summary>
        const string METRICS_ORIGINATING_UI = "MobileContextMenu";

        public SourceContextPresenter(IContextMenuView view) : base(view, null)
        {
            view.SourceContextActionActivated += view_SourceContextActionActivated;
            view.TrackContextActionActivated += view_TrackContextActionActivated;
        }

        public override void Dispose()
        {
            // Removes the same handlers the constructor added; otherwise the view's events would
            // keep referencing this presenter and invoking it after disposal.
            View.SourceContextActionActivated -= view_SourceContextActionActivated;
            View.TrackContextActionActivated -= view_TrackContextActionActivated;
            base.Dispose();
        }

        void view_TrackContextActionActivated (Track track, Data.ObjectModel source, int index, ContextMenuItemAction action)
        {
            // The `as` cast yields null when the model is not a Source, and that null is passed on
            // to playback and metrics unchanged.
            var source_obj = source as Source;
            switch (action) {
            case ContextMenuItemAction.PlayTrackInSource:
                NavigationManager.PlaySource (source_obj, index);
                SendActionMetrics(SegmentIOEventType.PlayNowClicked, source_obj);
                break;
            case ContextMenuItemAction.RemoveFromPlaylist:
                // Shared by the negative-index guard and the failed web call so both paths show
                // the same message.
                var showErrorToast = new Action(() => {
                    DialogManager.ShowToast (ToastType.Error, Vernacular.Catalog.GetString ("Error removing from playlist"), true);
                });
                // A negative index is rejected before any request is sent, with a warning logged
                // and the error toast shown.
                if(index < 0) {
                    Log.Warning(TAG, "RemoveFromPlaylist: ignoring negative index {0}", index);
                    showErrorToast ();
                    return;
                }

                // Asks the service to remove 1 entry starting at index, identified by the track's
                // keys, and to return the "duration,trackKeys" fields; the source is cast to
                // Playlist for the call.
                SelbevioServices.WebService.RemoveFromPlaylist(delegate(Net.SelbevioResult<Playlist> result) 
                {
                    if (!result.Success) {
                        Log.Error (TAG, result.Exception, "RemoveFromPlaylist error: ");
                        showErrorToast ();
                        return;
                    }

                    // Success only invalidates the cached model under the source's key, so views
                    // holding that model can reload it.
                    Session.MessageBus.Send(new InvalidateModelMessage(TAG) { Key = source.ObjectKey});
                }, source as Playlist, index, 1, track.ToKeysEnumerable(), "duration,trackKeys");
                // Sent as soon as the request starts, whether or not the removal later succeeds.
                SendActionMetrics(SegmentIOEventType.RemoveFromPlaylistClicked, source_obj);
                break;
            case ContextMenuItemAction.GoToAlbum:
                NavigateToAlbum (track.AlbumKey);
                SendActionMetrics(SegmentIOEventType.ViewAlbumClicked, source_obj);
                break;
            case ContextMenuItemAction.PlayStation:
                // Starts the track's radio station from its RadioKey rather than the track itself.
                NavigationManager.Play (track.RadioKey, isStation: true);
                SendActionMetrics(SegmentIOEventType.PlayStationClicked, source_obj);
                break;
            }
        }

        void view_SourceContextActionActivated (ObjectModel model, int index, ContextMenuItemAction action)
        {
            var source = model as Source;
            switch (action) {
            case ContextMenuItemAction.PlayShuffle:
                NavigationManager.PlaySource (source, shuffled: true);
                SendActionMetrics(SegmentIOEventType.PlayShuffledClicked, source);
                break;
            case ContextMenuItemAction.PlaySource:
                NavigationManager.PlaySource (source);
                SendActionMetrics(SegmentIOEventType.PlayNowClicked, source);
                break;
            // Plays the source itself like PlaySource but records a station metric, whereas
            // PlayStation below plays the source's RadioKey.
            case ContextMenuItemAction.PlayStationSource:
                NavigationManager.PlaySource (source);
                SendActionMetrics(SegmentIOEventType.PlayStationClicked, source);
                break;
            case ContextMenuItemAction.PlayStation:
                NavigationManager.Play (source.RadioKey, isStation: true);
                SendActionMetrics(SegmentIOEventType.PlayStationClicked, source);
                break;
            case ContextMenuItemAction.AddToFavorites:
                // The command gets the origin name itself, and no SendActionMetrics call follows
                // here.
                var add_cmd = new AddToFavoritesCommand (source, METRICS_ORIGINATING_UI);
                add_cmd.Execute ();
                break;
            case ContextMenuItemAction.RemoveFromFavorites:
                var remove_cmd = new RemoveFromFavoritesCommand(source, METRICS_ORIGINATING_UI);
                remove_cmd.Execute();
                break;
            case ContextMenuItemAction.PlayFavorites:
                // Only albums start a lookup; for any other source nothing plays, yet the metric
                // below is still sent.
                if (source is Album) {
                    var keys = new List<ObjectKey> () { source.ObjectKey };
                    SelbevioServices.WebService.GetCollectionAlbumKeys (response => {
                        // The callback can arrive after the presenter is disposed, and then no
                        // playback starts; null or failed responses are dropped silently.
                        if (Disposed || response == null || !response.Success) {
                            return;
                        }

                        var resultKeys = response.Result;
                        if (resultKeys != null && resultKeys.Count > 0) {
                            // Only the first returned key is played; with two keys, the second is
                            // ignored.
                            var collectKey = resultKeys [0];
                            NavigationManager.Play (collectKey);
                        }
                    }, keys);
                }
                SendActionMetrics(SegmentIOEventType.PlayFavoriteSongsClicked, source);
                break;
            case ContextMenuItemAction.SyncToMobile:
                var downloadCmd = new DownloadToMobileCommand(source, METRICS_ORIGINATING_UI);
                downloadCmd.Execute();
                break;
            case ContextMenuItemAction.RemoveFromMobile:
                var removeFromMobileCmd = new RemoveFromMobileCommand(source, METRICS_ORIGINATING_UI);
                removeFromMobileCmd.Execute();
                break;
            case ContextMenuItemAction.AddToPlaylist:
                NavigationManager.Navigate (typeof (IAddToPlaylistView), source);
                SendActionMetrics(SegmentIOEventType.AddToPlaylistClicked, source);
                break;
            case ContextMenuItemAction.AddToQueue:
                // The source goes into the list as an ObjectKey, one entry long.
                SelbevioPlayerFrontend.AddSourcesToQueue (new List<ObjectKey> () { source });
                SendActionMetrics(SegmentIOEventType.PlayLaterClicked, source);
                break;
            case ContextMenuItemAction.RemoveFromQueue:
                var keysToRemove = new List<ObjectKey> () { source };
                // Key and index are passed as parallel one-element lists, the key at position 0
                // matching the index at position 0.
                var indicesToRemove = new List<int> () { index };
                SelbevioPlayerFrontend.RemoveSourcesFromQueue (keysToRemove, indicesToRemove);
                SendActionMetrics(SegmentIOEventType.DontPlayLaterClicked, source);
                break;
            case ContextMenuItemAction.GoToAlbum:
                // Non-album sources do not navigate, but the view-album metric is still recorded.
                if (source is Album) {
                    NavigateToAlbum (source.ObjectKey);
                }
                SendActionMetrics(SegmentIOEventType.ViewAlbumClicked, source);
                break;
            case ContextMenuItemAction.Share:
                // Opens the sharing view with a fade transition.
                var extras = new Dictionary<string, string> { { NavigationManager.EXTRAS_TRANSITION_TYPE, NavigationManager.TRANSITION_TYPE_FADE } };
                NavigationManager.Navigate(typeof(ISharingView), source, extras);
                SendActionMetrics(SegmentIOEventType.ShareClicked, source);
                break;
            case ContextMenuItemAction.MoreBy:
                // Starts as a null-string key, which stays in place for other source types such as
                // playlists, so no navigation happens but the metric is still sent.
                ObjectKey artistKey = (ObjectKey)(string)null;
                if (source is Album) {
                    artistKey = ((Album)source).ArtistKey;
                } else if (source is Track) {
                    artistKey = ((Track)source).ArtistKey;
                } else if (source is Artist) {
                    artistKey = source.ObjectKey;
                }
                if (artistKey != (ObjectKey)(string)null) {
                    NavigateToArtist (artistKey);
                }

                SendActionMetrics (SegmentIOEventType.MoreByClicked, source);
                break;
            case ContextMenuItemAction.DeletePlaylist:
                // Shows a confirmation dialog first. Only the Delete button sends the delete
                // request; Cancel has no handler and simply closes the dialog.
                DialogManager.Show(string.Empty, 
                            Vernacular.Catalog.GetString("Are you sure you want to delete this playlist? Once deleted, it can't be recovered."),
                            new Dictionary<DialogButtonType, DialogButtonAttributes> {
                        { 
                            DialogButtonType.Negative, new DialogButtonAttributes {
                                Title = Vernacular.Catalog.GetString("Delete"), 
                                Activated = delegate { SelbevioServices.WebService.DeletePlaylist (result => {
                                        // Success needs a non-null result whose Result is true;
                                        // the playlist's key is then removed from the user's local
                                        // collection key database.
                                        if (result != null && result.Result) {
                                            DialogManager.ShowToast (ToastType.Success, Vernacular.Catalog.GetString("Playlist deleted"), true);
                                            Session.CurrentUser.Collection.RemoveFromCollectionKeyDatabase (source.ObjectKey);
                                        } else {
                                            Log.Warning (TAG, "Error deleting playlist");
                                            DialogManager.ShowToast (ToastType.Error, Vernacular.Catalog.GetString("There was a problem deleting this playlist."), true);
                                        }
                                }, source.ObjectKey); }
                            }
                        },
                        { DialogButtonType.Neutral, new DialogButtonAttributes { Title = Vernacular.Catalog.GetString("Cancel") }}
                    }, canCancel: true
                );
                // Recorded when the dialog opens, before the user confirms or cancels.
                SendActionMetrics(SegmentIOEventType.DeletePlaylistClicked, source);
                break;
            }
        }

        /// <summary>
        /// Passes the key only through extras, with the "a" type code, instead of passing a model
        /// object.
        /// </summary>
        void NavigateToAlbum(ObjectKey albumKey)
        {
            var extras = new Dictionary <string,string> {
                { NavigationManager.EXTRAS_KEY, albumKey },
                { NavigationManager.EXTRAS_TYPE, "a" }
            };
            NavigationManager.Navigate (typeof(ISourceListView), extras);
        }

        /// <summary>
        /// Same pattern as NavigateToAlbum, using the "r" type code and the artist view.
        /// </summary>
        void NavigateToArtist(ObjectKey artistKey)
        {
            var extras = new Dictionary <string,string> {
                { NavigationManager.EXTRAS_KEY, artistKey },
                { NavigationManager.EXTRAS_TYPE, "r" }
            };
            NavigationManager.Navigate (typeof (IArtistView), extras);
        }

        /// <summary>
        /// Fills in the fixed originating-UI name and forwards to the three-argument
        /// SendActionMetrics.
        /// </summary>
        void SendActionMetrics(SegmentIOEventType eventType, Source source)
        {
            SendActionMetrics(eventType, source, METRICS_ORIGINATING_UI);
        }
    }
}
