/*
 * Drives a single playlist screen. It loads the playlist through a serial task queue and pushes it
 * into the view. Each edit the view reports becomes a web-service call, and that call's callback
 * either updates the local Playlist or shows an error. Loading starts when the view asks for its
 * initial load, and control goes SetSource(type, key) → GetSource → a queued task that picks a
 * remote or an offline path. When the current user's playlists are invalidated, a remote-only
 * reload follows, deferred while the view is in editing mode. Dispose detaches every handler the
 * constructor attaches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Views;
using Hyena.Net;
using Syroza.Selbevio.Net;
using Syroza.Data;
using Hyena;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Threading;

namespace Syroza.Selbevio.UI.Presenters
{
    public class PlaylistPresenter : SourceListPresenter<IPlaylistView>
    {
        private const string TAG = "PlaylistPresenter";
        /// <summary>
        /// Largest artwork size in bytes that view_ArtworkUpdated accepts; larger files are
        /// rejected before any upload is started.
        /// </summary>
        private const int IMAGE_UPLOAD_LIMIT = 5242800;
        /// <summary>
        /// True while the view reports editing mode; playlist invalidations arriving then are
        /// deferred instead of refreshing immediately.
        /// </summary>
        bool is_editing;
        /// <summary>
        /// Set when an invalidation arrived during editing, so view_EditingToggled can run the
        /// refresh once editing ends.
        /// </summary>
        bool should_refresh_playlist;
        /// <summary>
        /// Load tasks from GetSource are queued here; each finishing branch of a task calls
        /// SignalTaskEnd, and RefreshPlaylist reads Count to limit pending reloads.
        /// </summary>
        SerialTaskQueue refresh_serial_task_queue = new SerialTaskQueue ();
        
        /// <summary>
        /// Stores key and type for later reloads, starts out not editing, and subscribes to the
        /// view's edit events and to the current user's playlist invalidation.
        /// </summary>
        public PlaylistPresenter (IPlaylistView view, string type, string key,
                string selectedKey, bool syncedOnly) : base (type, key, selectedKey, syncedOnly, false,
                true,view, true, true)
        {
            Key = key;
            ModelType = type;
            is_editing = false;
            should_refresh_playlist = false;
            
            view.PrivacyChanged += new PrivacyChangedHandler (view_PrivacyChanged);
            view.TitleDescriptionChanged +=
                new TitleDescriptionChangedHandler (view_TitleAndDescriptionChanged);
            view.ImageChanged += new ImageChangedHandler (view_ArtworkUpdated);
            view.CollabChanged += new CollabChangedHandler (view_CollabChanged);
            view.PlaylistOrderChanged += new PlaylistOrderChangedHandler (view_PlaylistOrderChanged);
            view.TrackDeleted += new TrackDeletedHandler (view_TrackDeleted);
            view.TrackAdded += new TrackAddedHandler (view_TrackAdded);
            view.LoadActivated += new ListLoadHandler (view_LoadActivated);
            view.EditingToggled += new EditingToggledHandler (view_EditingToggled);
            
            Session.CurrentUser.Playlists.PlaylistInvalidated += OnPlaylistsInvalidated;
        }

        string Key { get; set; }
        string ModelType { get; set; }

        /// <summary>
        /// Handlers are removed from View before base.Dispose runs; the invalidation handler is
        /// removed only when the current user and its playlist collection are non-null.
        /// </summary>
        public override void Dispose ()
        {
            View.PrivacyChanged -= view_PrivacyChanged;
            View.TitleDescriptionChanged -= view_TitleAndDescriptionChanged;
            View.ImageChanged -= view_ArtworkUpdated;
            View.CollabChanged -= view_CollabChanged;
            View.PlaylistOrderChanged -= view_PlaylistOrderChanged;
            View.TrackDeleted -= view_TrackDeleted;
            View.TrackAdded -= view_TrackAdded;
            View.LoadActivated -= view_LoadActivated;
            View.EditingToggled -= view_EditingToggled;
            
            if (Session.CurrentUser != null && Session.CurrentUser.Playlists != null) {
                Session.CurrentUser.Playlists.PlaylistInvalidated -= OnPlaylistsInvalidated;
            }
            
            base.Dispose ();
        }


        /// <summary>
        /// Queues one load of the playlist. The remote or offline choice is fixed when the task is
        /// added, not when it runs: an invalid model, or remoteOnly = true as RefreshPlaylist
        /// passes, selects the remote path, which also needs the service to be reachable when the
        /// task runs; otherwise the offline-only lookup is used.
        /// </summary>
        void GetSource (TypedObjectKey typedObjectKey, bool syncedOnly, bool remoteOnly)
        {
            bool should_fetch_from_remote =
                    !Session.ObjectModels.IsModelValid (typedObjectKey.Key) || remoteOnly;
            
            Action task = () => {
                if (should_fetch_from_remote && Session.IsSelbevioServiceAccessible) {
                    Session.ObjectModels.GetRemoteWithExtras<Playlist> (
                            typedObjectKey,
                            GetExtrasToLoad (typedObjectKey.Type,"duration",  "trackKeys", "tracks"),
                            (sourceWithExtras) => {
                                // The presenter may be disposed before this callback arrives; the
                                // queue is still signalled before returning, like every other
                                // finishing branch.
                                if (Disposed) {
                                    refresh_serial_task_queue.SignalTaskEnd ();
                                    return;
                                }
                                if (sourceWithExtras == null) {
                                    Log.Error (TAG, "Failed to load source {0}",
                                               typedObjectKey);
                                    // A failed remote load clears the list.
                                    SetList (null, null);
                                     
                                } else {
                                    SetSource (sourceWithExtras, syncedOnly);
                                    // The playlist is editable when its owner is the current user
                                    // or it is collaborative.
                                    View.SetPlaylistEditable(sourceWithExtras.OwnerKey == Session.CurrentUser|| sourceWithExtras.IsCollaborating);
                                }
                                refresh_serial_task_queue.SignalTaskEnd ();
                            });
                } else {
                    Session.ObjectModels.Get<Playlist> (typedObjectKey.Key,
                        (offlineOnlySource) => {
                            // An offline copy exists, so its tracks load in two stages: the first
                            // callback shows a partial playlist and does not signal the queue, and
                            // the second finishes the task.
                            if (offlineOnlySource != null) {
                                LoadOfflineTracks (
                                        typedObjectKey,
                                        offlineOnlySource,
                                        (partialSource) => {
                                            if (Disposed) {
                                                return;
                                            }
                                            SetSource (partialSource, syncedOnly);
                                        },
                                        (loadedSource) => {
                                            if (Disposed) {
                                                refresh_serial_task_queue.SignalTaskEnd ();
                                                return;
                                            }
                                            // With tracks loaded, the source is set, Load is
                                            // called and editability is computed; otherwise
                                            // SetList gets null with the offline playlist, and
                                            // editing is disabled.
                                            if (loadedSource != null) {
                                                SetSource (loadedSource, syncedOnly);
                                                Load ();
                                                View.SetPlaylistEditable(loadedSource.OwnerKey == Session.CurrentUser || loadedSource.IsCollaborating);
                                            } else {
                                                SetList (null,
                                                    offlineOnlySource);
                                                View.SetPlaylistEditable(false);
                                            }
                                            refresh_serial_task_queue.SignalTaskEnd ();
                                        });
                            } else {
                                var extras_to_load = GetExtrasToLoad (typedObjectKey.Type,"duration", "trackKeys", "tracks");
                                // With no extras to request there is nothing to fetch, so the list
                                // is cleared and the queue is signalled.
                                if (extras_to_load == null) {
                                    SetList (null,null);
                                    refresh_serial_task_queue.SignalTaskEnd ();
                                } else {
                                    
                                    // No offline copy: the playlist is fetched with extras without
                                    // the offline-only behaviour, and a null result is logged and
                                    // ends the task without changing the list.
                                    Session.ObjectModels.GetWithExtras<Playlist> (
                                            typedObjectKey,
                                            extras_to_load,
                                            (sourceWithExtras) => {
                                                if (Disposed) {
                                                    refresh_serial_task_queue.SignalTaskEnd ();
                                                    return;
                                                }
                                                if (sourceWithExtras == null) {
                                                    Log.Error (TAG, "Failed to load source {0}",
                                                               typedObjectKey);
                                                    refresh_serial_task_queue.SignalTaskEnd ();
                                                    return;
                                                }
                                                SetSource (sourceWithExtras, syncedOnly);
                                                View.SetPlaylistEditable(sourceWithExtras.OwnerKey == Session.CurrentUser || sourceWithExtras.IsCollaborating);
                                                refresh_serial_task_queue.SignalTaskEnd ();
                                            });
                                }
                            }
                        }, ObjectModelLoadBehavior.OfflineOnly);
                }
            };
            refresh_serial_task_queue.AddTask (task);
        }

        /// <summary>
        /// Used for the initial load; a null type or key returns without loading, and remoteOnly is
        /// false so a still-valid model can take the offline path.
        /// </summary>
        protected override void SetSource (string type, string key, bool syncedOnly)
        {
            if (type == null || key == null) {
                return;
            }
            TypedObjectKey typedObjectKey = new TypedObjectKey {
                Type = type,
                Key = key
            };
            GetSource (typedObjectKey, syncedOnly, false);
        }

        /// <summary>
        /// After the base class takes the source, the header text is refreshed from the source's
        /// primary, secondary and tertiary text.
        /// </summary>
        protected override void SetSource (Source source, bool syncedOnly)
        {
            base.SetSource (source, syncedOnly);
            View.SetSourceText (source.GetPrimaryText(), source.GetSecondaryText(), source.GetTertiaryText(true));
        }

        /// <summary>
        /// Only the initial load request triggers a fetch; every other load type does nothing here.
        /// </summary>
        override protected  void view_LoadActivated (object sender, ListLoadType type, int index)
        {
            if (type == ListLoadType.Initial) {
                SetSource (ModelType, Key,false);
            }
        }
        
        /// <summary>
        /// Each edit handler sends the change to the web service first and touches the local
        /// Playlist only in the success callback; every callback returns early once Disposed is
        /// set.
        /// </summary>
        protected void view_PrivacyChanged (Playlist playlist, bool published) {
            SelbevioServices.WebService.SetPlaylistPublished (response => {
                if (Disposed) {
                    return;
                }
                
                if (response.Success) {
                    playlist.IsPublished = published;
                } else {
                    DisplayError("Failed to set privacy on playlist");
                }
                
            }, playlist.ObjectKey, published);
        }
        
        protected void view_TitleAndDescriptionChanged (Playlist playlist, string title, string description) {
            SelbevioServices.WebService.SetPlaylistFields (response => {
                if (Disposed) {
                    return;
                }
                
                if (response.Success) {
                    playlist.Name = title;
                    playlist.Description = description;
                } else {
                    DisplayError("Failed to set title and description on playlist");
                }
                
            }, playlist.ObjectKey, title, description);
        }
        
        protected void view_ArtworkUpdated (Playlist playlist, FileData fileData) {
            
           // For example, a 6 MB file (6291456 bytes) exceeds 5242800, so only the toast is shown
           // and nothing is uploaded.
           int size = fileData.GetFileSize();
            if (size > IMAGE_UPLOAD_LIMIT)
            {
                DialogManager.ShowToast(ToastType.Error, Vernacular.Catalog.GetString("Please select an image smaller than 5 MB"), true);
                return;
            }
            
            SelbevioServices.WebService.SetPlaylistArtwork (response => {
                if (Disposed) {
                    return;
                }
                
                if (response.Success) {
                    // On success the response body is parsed as JSON and its icon URI is shown in
                    // the view, then the current user's playlists are invalidated; if parsing
                    // yields null, nothing is updated.
                    var json = Hyena.Json.JsonObject.FromString(response.Result);
                    if(json!=null)
                    {
                        var result = json.GetUri("icon");
                    
                        View.UpdateIconUri(result);
                        User user = Session.CurrentUser;
                        if(user!=null)
                        {
                            user.Playlists.Invalidate();
                        }
                    }
                } else {
                    // On failure the view is told the upload failed before the error toast
                    // appears.
                    View.UpdateIconUriFailed ();
                    DisplayError ("Failed to update artwork on playlist");
                }
            }, playlist.ObjectKey, fileData);
        }

        protected void view_CollabChanged (Playlist playlist, PlaylistCollaboration collab)
        {
            SelbevioServices.WebService.SetPlaylistCollaborationMode (response => {
                if (Disposed) {
                    return;
                }
                
                // Success alone is not enough here: the result flag must also be true before the
                // local collaboration mode, stored as the enum's int value, is changed.
                if (response.Success && response.Result) {
                    playlist.CollaborationMode = (int)collab;
                } else {
                    DisplayError ("Failed to set collaboration mode on playlist {0}", playlist.ObjectKey);
                }
                
            }, playlist.ObjectKey, (int)collab);
        }

        /// <summary>
        /// Nothing local is updated on success; only a failure is reported.
        /// </summary>
        protected void view_PlaylistOrderChanged (Playlist playlist, IEnumerable<ObjectKey> tracks) {
            SelbevioServices.WebService.SetPlaylistOrder (response => {
               if (Disposed) {
                    return;
                } 
                 
                if(!response.Success) {
                    DisplayError ("Failed to reorder playlist {0}", playlist.ObjectKey);
                }
                
            }, playlist.ObjectKey, tracks); 
        }
        
        /// <summary>
        /// Removes a count of 1 item at index, passing the track key along with the position.
        /// </summary>
        protected void view_TrackDeleted (Playlist playlist, int index, ObjectKey track) {
            SelbevioServices.WebService.RemoveFromPlaylist (response => {
               if (Disposed) {
                    return;
                } 
                 
                if(!response.Success) {
                    DisplayError ("Failed to delete track {0} from playlist {1}", track, playlist.ObjectKey);
                }
                
            }, playlist.ObjectKey, index, 1 /*count*/, new List<ObjectKey>(){track});
        }
        
        /// <summary>
        /// Sends a one-track list; as with reordering, only a failure gives feedback.
        /// </summary>
        protected void view_TrackAdded (Playlist playlist, ObjectKey track) {
            SelbevioServices.WebService.AddToPlaylist (response => {
                if (Disposed) {
                    return;
                }
                
                if(!response.Success) {
                    DisplayError ("Failed to add track {0} to playlist {1}", track, playlist.ObjectKey);
                }
            }, playlist.ObjectKey, new List<ObjectKey> () {track});
        }
        
        /// <summary>
        /// Leaving editing mode runs a refresh that OnPlaylistsInvalidated deferred; entering it
        /// only records the state.
        /// </summary>
        protected void view_EditingToggled(bool isEditing)
        {
            is_editing = isEditing;
            if(!is_editing && should_refresh_playlist)
            {
                RefreshPlaylist();
            }
        }
        
        /// <summary>
        /// The format string and args go only to the log; the user always sees the same generic
        /// localized message.
        /// </summary>
        void DisplayError(string error, params object [] args) {
            Log.Error(TAG, error, args);
            DialogManager.ShowToast(ToastType.Error, Vernacular.Catalog.GetString("[product_name] encountered an error.  Please try again later."), true);
        }
        
        /// <summary>
        /// Remote-only reload of this playlist, queued only while the queue's Count is 0 or 1; at 2
        /// or more the request is dropped, so repeated invalidations do not keep adding reloads.
        /// </summary>
        void RefreshPlaylist()
        {
            if (refresh_serial_task_queue.Count < 2) {
                TypedObjectKey typedObjectKey = new TypedObjectKey {
                Type = ModelType,
                Key = Key
                };
                GetSource (typedObjectKey, false, /* remoteOnly */ true);
            }
        }

        /// <summary>
        /// Reacts only when the invalidated key matches the playlist currently shown; during
        /// editing it just flags a later refresh.
        /// </summary>
        void OnPlaylistsInvalidated(object sender, global::Util.EventArgs<ObjectKey> args) {
            ObjectKey key = args.Value;
            if(ListSource != null && ListSource.ObjectKey == key){
                if(is_editing)
                {
                    should_refresh_playlist = true;
                }else{
                    RefreshPlaylist();
                }
            }
        }
    }
}
