/*
 * Keeps a per-user cache of playlist groups: an online list fetched from the web service and an
 * offline list built from locally synced playlists. Both lists are kept current as playlists are
 * added, removed or reported changed over pub-sub. GetPlaylists fills whichever list is null under
 * the sync lock, and Invalidate nulls both so the next call rebuilds them. HandleAdded and
 * HandleRemoved patch the loaded lists in place while the service is reachable and fall back to
 * Invalidate when it is not, and every cache change ends with the Changed event. Beside the cache,
 * subscribed_topics maps pub-sub topic strings to playlist keys; UpdateSubscriptions adds and
 * removes its entries, and a "changed" message on a known topic invalidates that playlist's model
 * and raises PlaylistInvalidated. Offline-state, connection-status and pub-sub hooks are wired
 * only when the user key equals the session's current user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Util;
using Syroza.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net.Secret;

namespace Syroza.Selbevio.Data {
    public class Playlists {
        private const string TAG = "Playlists";

        /// <summary>
        /// Raised after each cache change (invalidate, add, remove), always after the sync lock has
        /// been released, on the thread that made the change.
        /// </summary>
        public event EventHandler Changed;
        /// <summary>
        /// Carries the key of the playlist whose pub-sub topic delivered a "changed" event, raised
        /// after that model was invalidated.
        /// </summary>
        public event EventHandler<EventArgs<ObjectKey>> PlaylistInvalidated;

        /// <summary>
        /// Guards online_playlists and offline_playlists only; subscribed_topics is guarded by
        /// locking on the dictionary itself.
        /// </summary>
        private readonly object sync = new object ();
        private readonly ObjectKey user_key;
        private readonly SessionImplementationBase session;
        private readonly SelbevioService web_service;

        /// <summary>
        /// Null means not loaded; GetPlaylists rebuilds a null list on its next call, and
        /// HandleAdded/HandleRemoved leave a null list alone.
        /// </summary>
        private List <PlaylistGroup> online_playlists;
        private List <PlaylistGroup> offline_playlists;

        /// <summary>
        /// Topic string from PubSubConnection.PlaylistTopic to playlist key, used to map incoming
        /// messages back to playlists; entries are kept while pub-sub is disconnected so they can
        /// be re-subscribed on reconnect.
        /// </summary>
        private Dictionary<string, ObjectKey> subscribed_topics;

        public Playlists (ObjectKey userKey, SessionImplementationBase session, SelbevioService webService)
        {
            // The key must be present because GetInvolvement and the current-user checks compare
            // playlists and the session against it.
            if (userKey == null) {
                throw new ArgumentNullException ("user_key argument was null");
            }

            user_key = userKey;
            this.session = session;
            web_service = webService;
            subscribed_topics = new Dictionary<string, ObjectKey> ();

            // Live updates are wired only for the signed-in user's own playlists; an instance for
            // another user refreshes only through explicit Invalidate or Handle calls.
            if (session.CurrentUser != null &&
                session.CurrentUser.ObjectKey != null &&
                user_key == session.CurrentUser.ObjectKey) {
                session.ObjectModels.OfflineStateChanged += (a, b) => Invalidate ();
                session.ConnectionStatusChanged += (a, b) => Invalidate ();
                StartListeningToPubSub ();
            }
        }

        /// <summary>
        /// Nulls both lists inside the lock, so another thread in GetPlaylists sees either the old
        /// list or null, then notifies listeners outside it.
        /// </summary>
        public void Invalidate ()
        {
            lock (sync) {
                online_playlists = null;
                offline_playlists = null;
            }
            RaiseChanged ();
        }

        /// <summary>
        /// Subscribes to the new playlist's topic first, then loads its model (cache preferred) and
        /// hands it to the private HandleAdded(Playlist) overload, which inserts it into the online
        /// groups; when the service is unreachable a full invalidate replaces the patch.
        /// </summary>
        public void HandleAdded (ObjectKey key)
        {
            if (!session.IsSelbevioServiceAccessible) {
                Invalidate ();
                return;
            }

            UpdateSubscriptions (subscribeTo: new ObjectKey[] { key } );

            session.ObjectModels.Get<Playlist> (key, HandleAdded, ObjectModelLoadBehavior.PreferCache);
        }

        /// <summary>
        /// Removes the key from every group of whichever lists are loaded, drops its topic
        /// subscription and raises Changed even when no group held the key.
        /// </summary>
        public void HandleRemoved (ObjectKey key)
        {
            if (!session.IsSelbevioServiceAccessible) {
                Invalidate ();
                return;
            }

            lock (sync) {
                if (online_playlists != null) {
                    online_playlists.ForEach (delegate (PlaylistGroup group) {
                        group.Playlists.Remove (key);
                    });
                }

                if (offline_playlists != null) {
                    offline_playlists.ForEach (delegate (PlaylistGroup group) {
                        group.Playlists.Remove (key);
                    });
                }
            }
            UpdateSubscriptions (unsubscribeFrom: new ObjectKey[] { key } );

            RaiseChanged ();
        }

        /// <summary>
        /// With no current user this only logs a warning and still sends the request, while a
        /// different signed-in user throws before anything is sent. The caller's callback runs
        /// first; on success the new key goes through HandleAdded so the cache and subscription
        /// update without a full refetch.
        /// </summary>
        public void Create (
            SelbevioResultCallback<Playlist> callback, string name,
            string description, IEnumerable<ObjectKey> tracks, System.String extras = null)
        {
            if (session.CurrentUser == null) {
                Hyena.Log.Warning (TAG, "CurrentUser is null");
            } else if (user_key != session.CurrentUser.ObjectKey) {
                throw new InvalidOperationException ("Create() called on invalid user");
            }

            web_service.CreatePlaylist (playlist => {
                callback (playlist);
                if (playlist.Success) {
                    HandleAdded (playlist.Result);
                }
            }, name, description, tracks, extras: extras);
        }

        /// <summary>
        /// Offline storage is consulted only for the current user's own playlists.
        /// </summary>
        private bool IsOfflineAvailable {
            get { return session.CurrentUser != null &&
                    session.CurrentUser.ObjectKey == user_key &&
                    session.ObjectModels.OfflineAvailable; }
        }

        /// <summary>
        /// Online data is used only when offline is false and the service is reachable; in every
        /// other case the offline groups are returned. The two caches are independent, so asking
        /// for offline data leaves a loaded online list untouched, and the returned list is the
        /// cached instance itself.
        /// </summary>
        public List<PlaylistGroup> GetPlaylists (bool offline = false)
        {
            lock (sync) {
                if (!offline && session.IsSelbevioServiceAccessible) {
                    if (online_playlists == null) {
                        // Called with a no-op callback and the returned list is cached as is;
                        // extras asks for the published and collaboration-mode fields.
                        online_playlists = web_service.GetPlaylists (
                            result => {},
                            user: user_key,
                            extras: "isPublished,collaborationMode"
                        );
                    }

                    return online_playlists;
                }

                if (offline_playlists == null) {
                    offline_playlists = GetOfflinePlaylists ();
                }

                return offline_playlists;
            }
        }

        /// <summary>
        /// A null model is ignored without raising Changed. Only the online cache is patched: the
        /// playlist goes to the front of a group with the same involvement that does not already
        /// hold its key, so a repeated add does not duplicate it. Changed is still raised when
        /// nothing was inserted.
        /// </summary>
        private void HandleAdded (Playlist playlist)
        {
            if (playlist == null) {
                return;
            }

            lock (sync) {
                if (online_playlists != null) {
                    PlaylistInvolvement involvement = GetInvolvement (playlist);
                    foreach (PlaylistGroup group in online_playlists) {
                        if (group.Involvement == involvement && group.Playlists != null &&
                            group.Playlists.All(x => x.ObjectKey != playlist.ObjectKey)) {
                            group.Playlists.Insert(0, playlist);
                            break;
                        }
                    }
                }
            }

            RaiseChanged ();
        }

        /// <summary>
        /// Always returns four groups in the fixed order Collaborated, Subscribed, Owned, Unknown,
        /// empty when offline data is unavailable; synced playlists are bucketed by GetInvolvement,
        /// keeping the query's order within each group.
        /// </summary>
        private List <PlaylistGroup> GetOfflinePlaylists ()
        {
            PlaylistInvolvement [] involvements = new PlaylistInvolvement []
            {
                PlaylistInvolvement.Collaborated,
                PlaylistInvolvement.Subscribed,
                PlaylistInvolvement.Owned,
                PlaylistInvolvement.Unknown
            };

            Dictionary<PlaylistInvolvement, PlaylistGroup> groups = new Dictionary<PlaylistInvolvement, PlaylistGroup> ();
            foreach (PlaylistInvolvement inv in involvements) {
                groups [inv] = new PlaylistGroup (inv, new ListModel<Playlist> ());
            }

            if (IsOfflineAvailable) {
                ListModel<Playlist> playlists = session.ObjectModels.Offline.Queries.GetSyncedPlaylists ();

                foreach (Playlist playlist in playlists) {
                    PlaylistInvolvement inv = GetInvolvement (playlist);
                    groups [inv].Playlists.Add (playlist);
                }
            }

            List <PlaylistGroup> sorted_playlists = new List <PlaylistGroup>();
            foreach (PlaylistInvolvement inv in involvements) {
                PlaylistGroup group = groups [inv];
                // Every group is marked done loading before it is returned, empty ones included.
                group.Playlists.DoneLoading(true);
                sorted_playlists.Add(group);
            }

            return sorted_playlists;
        }

        /// <summary>
        /// Ownership wins over collaboration, which wins over subscription; for example, the user's
        /// own playlist with IsCollaborating true is Owned.
        /// </summary>
        private PlaylistInvolvement GetInvolvement (Playlist playlist)
        {
            if (playlist.OwnerKey == user_key) {
                return PlaylistInvolvement.Owned;
            } else if (playlist.IsCollaborating) {
                return PlaylistInvolvement.Collaborated;
            } else if (playlist.IsSubscribed) {
                return PlaylistInvolvement.Subscribed;
            }

            return PlaylistInvolvement.Unknown;
        }

        /// <summary>
        /// The delegate is copied to a local so an unsubscribe on another thread between the null
        /// check and the call cannot leave it null.
        /// </summary>
        private void RaiseChanged ()
        {
            var handler = Changed;
            if (handler != null) {
                handler (this, EventArgs.Empty);
            }
        }

#region PubSub

        /// <summary>
        /// Refetches the user's playlists and diffs their topics against subscribed_topics: with
        /// {A, B} subscribed and {B, C} returned, C is subscribed and A unsubscribed. Nothing
        /// happens on a null result, and the fetched list is not stored in the cache.
        /// </summary>
        public void SubscribeToPlaylistChanges ()
        {
            web_service.GetPlaylists (result => {
                if (result.Result != null) {
                    var newPlaylists = CreateTopicsDictionary (result.Result);

                    // Both queries read subscribed_topics under its lock. The remove list is copied
                    // first, because UpdateSubscriptions removes from that dictionary.
                    lock (subscribed_topics) {
                    // Left lazy because it only enumerates newPlaylists and calls ContainsKey on
                    // subscribed_topics, so the writes UpdateSubscriptions makes while consuming
                    // it do not disturb it; the lock is re-entered there on the same thread.
                    var subscribeTo = newPlaylists.Where (kvp=> !subscribed_topics.ContainsKey(kvp.Key)).Select(kvp=> kvp.Value);
                    var removeItems = subscribed_topics.Where (kvp => !newPlaylists.ContainsKey(kvp.Key)).Select(kvp=> kvp.Value).ToList ();

                    UpdateSubscriptions (subscribeTo, removeItems);
                    }
                }
            }, user: user_key, extras: "isPublished,collaborationMode");
        }

        /// <summary>
        /// Event handlers are attached only when registration under TAG succeeds; otherwise this
        /// instance gets no pub-sub events at all.
        /// </summary>
        private void StartListeningToPubSub ()
        {
            if (PubSubConnection.Instance.RegisterListener (TAG, this)) {
                PubSubConnection.Instance.PubSubStateChanged += OnPubSubStateChanged;
                PubSubConnection.Instance.MessageReceived += OnPubSubMessageReceived;

                // The values are copied to a new list because UpdateSubscriptions writes into
                // subscribed_topics while it walks its input.
                UpdateSubscriptions (subscribeTo: new List<ObjectKey>(subscribed_topics.Values) );
            }
        }

        private void OnPubSubStateChanged (PubSubState oldState, PubSubState newState)
        {
            // when PubSub reconnects, re-subscribe to playlist events
            if (newState == PubSubState.Connected) {
                // UpdateSubscriptions records topics even while disconnected, so this replay is
                // what actually subscribes them once the connection is up.
                UpdateSubscriptions (subscribeTo: new List<ObjectKey>(subscribed_topics.Values) );
            }
        }

        /// <summary>
        /// Messages on unknown topics and events other than "changed", including a missing event
        /// field, are ignored. The model is invalidated before PlaylistInvalidated is raised, so
        /// handlers that reload get fresh data.
        /// </summary>
        private void OnPubSubMessageReceived (string topic, Hyena.Json.JsonObject message)
        {
            ObjectKey key;
            if (subscribed_topics.TryGetValue (topic, out key)) {
                switch (message.GetValueOrDefault<string> ("event")) {
                    case "changed":
                        Session.ObjectModels.InvalidateModel (key);
                        var handler = PlaylistInvalidated;
                        if (handler != null) {
                            handler (this, new EventArgs<ObjectKey> (key));
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        // Subscribes to and unsubscribes from playlist-specific topics.
        private void UpdateSubscriptions (
            IEnumerable<ObjectKey> subscribeTo = null, IEnumerable<ObjectKey> unsubscribeFrom = null)
        {
            lock (subscribed_topics) {
                // Topics are recorded whether or not pub-sub is connected, so a reconnect can
                // subscribe them later; a repeated key just overwrites its own entry.
                if (subscribeTo != null) {
                    foreach (ObjectKey playlist_key in subscribeTo) {
                        string topic = PubSubConnection.Instance.PlaylistTopic(playlist_key);
                        if (PubSubConnection.Instance.CurrentState == PubSubState.Connected) {
                            PubSubConnection.Instance.SubscribeToTopic(topic);
                        }
                        subscribed_topics[topic] = playlist_key;
                    }
                }

                // Runs after the subscribe loop, so a key passed in both lists ends up unmapped; a
                // key with no entry is tolerated.
                if (unsubscribeFrom != null) {
                    foreach (ObjectKey key in unsubscribeFrom) {
                        string topic = PubSubConnection.Instance.PlaylistTopic(key);
                        if (PubSubConnection.Instance.CurrentState == PubSubState.Connected) {
                            PubSubConnection.Instance.UnsubscribeFromTopic(topic);
                        }
                        if (subscribed_topics.ContainsKey(topic)) {
                            subscribed_topics.Remove (topic);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flattens all groups into a topic map; a playlist listed in several groups collapses to
        /// one entry because the indexer overwrites.
        /// </summary>
        private Dictionary<string, ObjectKey> CreateTopicsDictionary(List<PlaylistGroup> playlistGroups)
        {
            Dictionary<string, ObjectKey> playlists = new Dictionary<string, ObjectKey>();

            foreach (PlaylistGroup group in playlistGroups)
            {
                foreach (Playlist pl in group.Playlists)
                {
                    playlists[PubSubConnection.Instance.PlaylistTopic(pl.ObjectKey)] = pl.ObjectKey;
                }
            }

            return playlists;
        }
#endregion
    }
}
