/*
 * Source is the abstract base for playable catalogue models. It keeps their shared metadata in
 * observable properties and fills them from JSON in CopyData, where each absent key leaves the
 * current value in place. The ordered key list TrackKeys is the main record of content. The Tracks
 * list is fetched lazily from the session's object-model store and is kept in step with the keys
 * by diffing when a new key list arrives. Offline playability is computed on demand and cached;
 * InvalidateOfflinePlayable clears that cache, and the Status flags are recomputed on every read.
 * GeneratePlaybackKeys turns the loaded tracks into positioned PlaybackKey entries, and the class
 * is its own ObjectKey comparer for the diff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Util;

using Hyena;
using Hyena.Json;

namespace Syroza.Selbevio.Data
{
    /// <summary>
    /// The IEqualityComparer&lt;ObjectKey&gt; implementation only forwards to ObjectKey's own
    /// Equals and GetHashCode; it lets CopyData pass this instance as the comparer to MeyersDiff.
    /// </summary>
    public abstract class Source : ObjectModel, IEqualityComparer<ObjectKey>
    {
        string sortable_name;
        /// <summary>
        /// Starts at -1 and keeps it until a setter or CopyData stores another value, because
        /// CopyData skips an incoming playlistCount of -1.
        /// </summary>
        long playlist_count = -1;
        long length;
        string short_uri_string, embed_uri_string;
        bool can_stream, can_sample, can_tether, is_explicit, is_clean;
        TimeSpan duration;
        string price;
        long play_count;
        /// <summary>
        /// The authoritative ordered key list; tracks may hold fewer entries than this while
        /// loading or after partial data, which GeneratePlaybackKeys and CopyData both allow for.
        /// </summary>
        ObjectKey[] track_keys;
        ObjectKey[] item_track_keys;
        ObjectKey radio_key;
        string grid_icon_uri_string;

        // private variables for -Uri properties
        Uri short_uri, embed_uri, grid_icon_uri;
        
        /// <summary>
        /// Shared by Source and every subclass that does not hide it; filled once, on the first
        /// read of ObjectModelProperties.
        /// </summary>
        static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;

        public Source (ObjectKey key) : base (key)
        {
        }

        public Source (JsonObject data) : base (data)
        {
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any direct call fails to compile, while
        /// creation through reflection can still reach it.
        /// </summary>
        [Obsolete ("Moq", true)]
        protected Source ()
        {
        }

        private const string TAG = "Source";
        
        ListModel<Track> tracks;
        ListModel<User> network_consumers;
        long comment_count;
        DominantColor dominant_color;
        
        /// <summary>
        /// Minus one lies outside the zero-based range of track positions that GeneratePlaybackKeys
        /// assigns.
        /// </summary>
        public const int TRACK_INDEX_NONE = -1;

        /// <summary>
        /// Each value/cached pair works together: offline_playable is only meaningful while
        /// offline_playable_cached is true, and the same holds for the fully_ pair.
        /// </summary>
        bool offline_playable;
        bool offline_playable_cached;
        bool fully_offline_playable;
        bool fully_offline_playable_cached;
        bool syncing;
        bool is_playing;
        /// <summary>
        /// Exposed through SyncProgress only while syncing is true.
        /// </summary>
        int sync_progress;

        //songs, artists
        [SelbevioField ("sortableName")]
        public virtual string SortableName {
            get { return sortable_name; }
            set {
                // Like every property setter in this class, it raises a change notification only
                // when the value actually differs, so repeated CopyData calls with the same JSON
                // stay silent.
                if (value != sortable_name) {
                    sortable_name = value;
                    NotifyPropertyChanged ("SortableName");
                }
            }
        }

        //songs, albums (total seconds)
        [SelbevioField ("length")]
        public virtual long Length {
            get { return length; }
            set {
                if (value != length) {
                    length = value;
                    NotifyPropertyChanged ("Length");
                }
            }
        }
        
        //all
        [SelbevioField ("shortUrl")]
        public virtual string ShortUriString {
            get { return short_uri_string; }
            set {
                // Clearing short_uri makes ShortUri parse the new string on its next read; the
                // notification is raised under the name ShortUri, not ShortUriString.
                if (value != short_uri_string) {
                    short_uri_string = value;
                    short_uri = null;
                    NotifyPropertyChanged ("ShortUri");
                }
            }
        }

        //albums, tracks, playlists, stations
        [SelbevioField ("embedUrl")]
        public virtual string EmbedUriString {
            get { return embed_uri_string; }
            set {
                // Same pattern as ShortUriString: dropping the parsed Uri forces EmbedUri to
                // re-parse, and the notification uses the EmbedUri name.
                if (value != embed_uri_string) {
                    embed_uri_string = value;
                    embed_uri = null;
                    NotifyPropertyChanged ("EmbedUri");
                }
            }
        }

        //all
        [SelbevioField ("canStream")]
        public virtual bool CanStream {
            get { return can_stream; }
            set {
                if (value != can_stream) {
                    can_stream = value;
                    NotifyPropertyChanged ("CanStream");
                }
            }
        }

        //all
        [SelbevioField ("canSample")]
        public virtual bool CanSample {
            get { return can_sample; }
            set {
                if (value != can_sample) {
                    can_sample = value;
                    NotifyPropertyChanged ("CanSample");
                }
            }
        }

        //all
        [SelbevioField ("canTether")]
        public virtual bool CanTether {
            get { return can_tether; }
            set {
                if (value != can_tether) {
                    can_tether = value;
                    NotifyPropertyChanged ("CanTether");
                }
            }
        }

        //all
        [SelbevioField ("isExplicit")]
        public virtual bool IsExplicit {
            get { return is_explicit; }
            set {
                if (value != is_explicit) {
                    is_explicit = value;
                    NotifyPropertyChanged ("IsExplicit");
                }
            }
        }

        //all
        [SelbevioField ("isClean")]
        public virtual bool IsClean {
            get { return is_clean; }
            set {
                if (value != is_clean) {
                    is_clean = value;
                    NotifyPropertyChanged ("IsClean");
                }
            }
        }
        
        //albums, tracks, playlists, stations
        [SelbevioField ("duration")]
        public virtual TimeSpan Duration {
            get { return duration; }
            set {
                if (value != duration) {
                    duration = value;
                    NotifyPropertyChanged ("Duration");
                }
            }
        }

        //albums, tracks
        [SelbevioField ("price")]
        public virtual string Price {
            get { return price; }
            set {
                if (value != price) {
                    price = value;
                    NotifyPropertyChanged ("Price");
                }
            }
        }
        
        //albums, tracks, playlists, stations
        [SelbevioField ("playCount")]
        public virtual long PlayCount {
            get { return play_count; }
            set {
                if (value != play_count) {
                    play_count = value;
                    NotifyPropertyChanged ("PlayCount");
                }
            }
        }

        //albums, tracks
        [SelbevioField ("playlistCount")]
        public virtual long PlaylistCount {
            get { return playlist_count; }
            set {
                if (value != playlist_count) {
                    playlist_count = value;
                    NotifyPropertyChanged ("PlaylistCount");
                }
            }
        }
        
        //albums, tracks, playlists, stations
        [SelbevioField ("trackKeys")]
        public virtual ObjectKey[] TrackKeys {
            get { return track_keys; }
            set {
                // This compares array references, not contents, so assigning a fresh array with
                // identical keys still raises TrackKeys.
                if (value != track_keys) {
                    track_keys = value;
                    NotifyPropertyChanged ("TrackKeys");
                }
            }
        }

        [SelbevioField ("itemTrackKeys")]
        public virtual ObjectKey[] ItemTrackKeys {
            get { return item_track_keys; }
            set {
                if (value != item_track_keys) {
                    item_track_keys = value;
                    NotifyPropertyChanged ("ItemTrackKeys");
                }
            }
        }

        //albums, stations
        [SelbevioField ("radioKey")]
        public virtual ObjectKey RadioKey {
            get { return radio_key; }
            set {
                if (value != radio_key) {
                    radio_key = value;
                    NotifyPropertyChanged ("RadioKey");
                }
            }
        }
        
        //albums, sets
        [SelbevioField ("gridIcon")]
        public virtual string GridIconUriString {
            get { return grid_icon_uri_string; }
            set {
                // Resets the parsed GridIconUri so it is rebuilt from this string; the second
                // argument passed to GetUri differs from the other two Uri properties.
                if (value != grid_icon_uri_string) {
                    grid_icon_uri_string = value;
                    grid_icon_uri = null;
                    NotifyPropertyChanged ("GridIconUri");
                }
            }
        }
        

        public Uri ShortUri {
            // Parses lazily through GetUri and caches the result; if GetUri yields null, the ??
            // lets the next read try again.
            get { return short_uri ?? (short_uri = GetUri (ShortUriString, false)); }
            set {
                // Writes both backing fields directly instead of going through ShortUriString, so
                // only ShortUri is notified; value.OriginalString is read, so value must not be
                // null.
                if (short_uri != value) {
                    short_uri_string = value.OriginalString;
                    short_uri = value;
                    NotifyPropertyChanged ("ShortUri");
                }
            }
        }
        
        public Uri EmbedUri {
            // Same lazy parse-and-cache as ShortUri, fed from EmbedUriString.
            get { return embed_uri ?? (embed_uri = GetUri (EmbedUriString, false)); }
            set {
                if (embed_uri != value) {
                    embed_uri_string = value.OriginalString;
                    embed_uri = value;
                    NotifyPropertyChanged ("EmbedUri");
                }
            }
        }
        
        public Uri GridIconUri {
            get {
                // Same lazy parse-and-cache as ShortUri, fed from GridIconUriString with true as
                // the second GetUri argument.
                return grid_icon_uri ?? (grid_icon_uri = GetUri (GridIconUriString, true));
            }
            set {
                if (grid_icon_uri != value) {
                    grid_icon_uri_string = value.OriginalString;
                    grid_icon_uri = value;
                    NotifyPropertyChanged ("GridIconUri");
                }
            }
        }
        
        /// <summary>
        /// Hides the base table with new. It is keyed by C# property name, and each setter lambda
        /// goes through the public property, so writes made through the table still raise
        /// notifications.
        /// </summary>
        public new static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties { 
            get {
                // Built once on first read by copying the base table and adding this class's
                // entries. The last argument of each entry is the JSON name and matches the
                // SelbevioField attribute.
                return object_model_properties ?? (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty> (ObjectModel.ObjectModelProperties) {
                    //songs, artists
                    {  "SortableName", new ObjectModelReflectionProperty ("SortableName", typeof (Source), typeof(string), (o, v) => {
                        ((Source)o).SortableName = (string)v;
                    }, o => {
                        return ((Source)o).SortableName;
                    }, "sortableName") },
                    //songs, albums (total seconds)
                    {  "Length", new ObjectModelReflectionProperty ("Length", typeof (Source), typeof(long), (o, v) => {
                        ((Source)o).Length = (long)v;
                    }, o => {
                        return ((Source)o).Length;
                    }, "length") },
                    //all
                    {  "ShortUriString", new ObjectModelReflectionProperty ("ShortUriString", typeof (Source), typeof(string), (o, v) => {
                        ((Source)o).ShortUriString = (string)v;
                    }, o => {
                        return ((Source)o).ShortUriString;
                    }, "shortUrl") },
                    //albums, tracks, playlists, stations
                    {  "EmbedUriString", new ObjectModelReflectionProperty ("EmbedUriString", typeof (Source), typeof(string), (o, v) => {
                        ((Source)o).EmbedUriString = (string)v;
                    }, o => {
                        return ((Source)o).EmbedUriString;
                    }, "embedUrl") },
                    //all
                    {  "CanStream", new ObjectModelReflectionProperty ("CanStream", typeof (Source), typeof(bool), (o, v) => {
                        ((Source)o).CanStream = (bool)v;
                    }, o => {
                        return ((Source)o).CanStream;
                    }, "canStream") },
                    //all
                    {  "CanSample", new ObjectModelReflectionProperty ("CanSample", typeof (Source), typeof(bool), (o, v) => {
                        ((Source)o).CanSample = (bool)v;
                    }, o => {
                        return ((Source)o).CanSample;
                    }, "canSample") },
                    //all
                    {  "CanTether", new ObjectModelReflectionProperty ("CanTether", typeof (Source), typeof(bool), (o, v) => {
                        ((Source)o).CanTether = (bool)v;
                    }, o => {
                        return ((Source)o).CanTether;
                    }, "canTether") },
                    //all
                    {  "IsExplicit", new ObjectModelReflectionProperty ("IsExplicit", typeof (Source), typeof(bool), (o, v) => {
                        ((Source)o).IsExplicit = (bool)v;
                    }, o => {
                        return ((Source)o).IsExplicit;
                    }, "isExplicit") },
                    //all
                    {  "IsClean", new ObjectModelReflectionProperty ("IsClean", typeof (Source), typeof(bool), (o, v) => {
                        ((Source)o).IsClean = (bool)v;
                    }, o => {
                        return ((Source)o).IsClean;
                    }, "isClean") },
                    {  "Duration", new ObjectModelReflectionProperty ("Duration", typeof (Source), typeof(TimeSpan), (o, v) => {
                        ((Source)o).Duration = (TimeSpan)v;
                    }, o => {
                        return ((Source)o).Duration;
                    }, "duration") },
                    //albums, tracks
                    {  "Price", new ObjectModelReflectionProperty ("Price", typeof (Source), typeof(string), (o, v) => {
                        ((Source)o).Price = (string)v;
                    }, o => {
                        return ((Source)o).Price;
                    }, "price") },
                    //albums, tracks, playlists, stations
                    {  "PlayCount", new ObjectModelReflectionProperty ("PlayCount", typeof (Source), typeof(long), (o, v) => {
                        ((Source)o).PlayCount = (long)v;
                    }, o => {
                        return ((Source)o).PlayCount;
                    }, "playCount") },
                    {  "PlaylistCount", new ObjectModelReflectionProperty ("PlaylistCount", typeof (Source), typeof(long), (o, v) => {
                        ((Source)o).PlaylistCount = (long)v;
                    }, o => {
                        return ((Source)o).PlaylistCount;
                    }, "playlistCount") },
                    //albums, tracks, playlists, stations
                    {  "TrackKeys", new ObjectModelReflectionProperty ("TrackKeys", typeof (Source), typeof(ObjectKey[]), (o, v) => {
                        ((Source)o).TrackKeys = (ObjectKey[])v;
                    }, o => {
                        return ((Source)o).TrackKeys;
                    }, "trackKeys") },
                    {  "ItemTrackKeys", new ObjectModelReflectionProperty ("ItemTrackKeys", typeof (Source), typeof(ObjectKey[]), (o, v) => {
                        ((Source)o).ItemTrackKeys = (ObjectKey[])v;
                    }, o => {
                        return ((Source)o).ItemTrackKeys;
                    }, "itemTrackKeys") },
                    {  "RadioKey", new ObjectModelReflectionProperty ("RadioKey", typeof (Source), typeof(ObjectKey), (o, v) => {
                        ((Source)o).RadioKey = (ObjectKey)v;
                    }, o => {
                        return ((Source)o).RadioKey;
                    }, "radioKey") },
                    {  "GridIconUriString", new ObjectModelReflectionProperty ("GridIconUriString", typeof (Source), typeof(string), (o, v) => {
                        ((Source)o).GridIconUriString = (string)v;
                    }, o => {
                        return ((Source)o).GridIconUriString;
                    }, "gridIcon") },
                });
            }
        }
        
        public ListModel<User> NetworkConsumers {
            // Only CopyData sets this, from the networkConsumers JSON object.
            get { return network_consumers; }
            private set {
                if (network_consumers != value) {
                    network_consumers = value;
                    NotifyPropertyChanged ("NetworkConsumers");
                }
            }
        }

        public long CommentCount {
            // Only CopyData sets this, from comments.total; it keeps its last value when that
            // field is missing.
            get { return comment_count; }
            private set {
                if (comment_count != value) {
                    comment_count = value;
                    NotifyPropertyChanged ("CommentCount");
                }
            }
        }

        public DominantColor DominantColor {
            get { return dominant_color; }
            set {
                if (dominant_color != value) {
                    dominant_color = value;
                    NotifyPropertyChanged ("DominantColor");
                }
            }
        }
        
        public virtual ListModel<Track> Tracks {
            get {
                // Fetches only when nothing is held yet and there is at least one key; with no
                // keys the getter returns whatever tracks holds, possibly null.
                if (tracks == null && track_keys != null && track_keys.Length > 0) {
                    // Instances of ArtistFromCollection never trigger the fetch here and return
                    // the current field, which is null on this path.
                    if (this is ArtistFromCollection) {
                        return tracks;
                    }
                    // PreferCache may return a list that is still loading, so the offline flags
                    // are invalidated again once it reports Loaded.
                    tracks = Session.ObjectModels.Get<Track> (TrackKeys, null, ObjectModelLoadBehavior.PreferCache);
                    InvalidateWhenTracksLoaded (tracks);
                }
                return tracks;
            }
            set {
                if (tracks != value) {
                    tracks = value;
                    InvalidateWhenTracksLoaded (tracks);
                    NotifyPropertyChanged ("Tracks");
                    // Duration is notified as well because the track list is tied to the total
                    // playing time.
                    NotifyPropertyChanged ("Duration");
                }
            }
        }
        
        // For offline mode, don't load any track data over the network
        public virtual void LoadTracksFromOfflineOnly(Action<bool> callback)
        {
            // With no keys nothing is requested, and the callback reports whether a list is
            // already held.
            if (track_keys == null || track_keys.Length == 0) {
                callback (HasTracks);
                return;
            }
            // The list returned by Get is stored immediately. Once the callback runs, it is
            // replaced by the result only when the result has no errors and is fully inflated.
            // Neither assignment goes through the Tracks setter, so no Tracks notification fires
            // and no Loaded hook is attached.
            tracks = Session.ObjectModels.Get<Track> (TrackKeys, result => {
                bool loaded = (result != null && !result.HasErrors && result.IsFullyInflated);
                tracks = loaded ? result : tracks;
                callback(loaded);
            }, ObjectModelLoadBehavior.OfflineOnly);
        }
        
        public virtual bool HasTracks {
            get {
                return tracks != null;
            }
        }

        public virtual bool HasLoadedTracks {
            get {
                // A list object can exist before its contents arrive, so HasTracks alone does not
                // mean the entries can be read.
                return HasTracks && tracks.IsLoaded;
            }
        }

        /// <summary>
        /// Recomputes the offline flags when the given list is ready: at once if it is already
        /// loaded, otherwise on its first Loaded event.
        /// </summary>
        void InvalidateWhenTracksLoaded (ListModel<Track> tracks)
        {
            if (tracks == null) {
                return;
            }

            if (tracks.IsLoaded) {
                InvalidateOfflinePlayable ();
            } else {
                // The handler variable is declared as null first so the lambda can refer to itself
                // and unsubscribe after one call.
                EventHandler<ModelLoadedEventArgs> tracks_loaded = null;
                tracks_loaded = (o, e) => {
                    tracks.Loaded -= tracks_loaded;
                    InvalidateOfflinePlayable ();
                };
                tracks.Loaded += tracks_loaded;
            }
        }

        public List<PlaybackKey> PlaybackKeys {
            get { return GeneratePlaybackKeys (false); }
        }

        public List<PlaybackKey> OfflinePlaybackKeys {
            get { return GeneratePlaybackKeys (true); }
        }

        /// <summary>
        /// Builds one PlaybackKey per position, numbered from zero by playback_keys.Count. A track
        /// is playable when it is available offline, or, unless offlineOnly is set, when it can
        /// stream.
        /// </summary>
        List<PlaybackKey> GeneratePlaybackKeys (bool offlineOnly)
        {
            // Callers must wait for HasLoadedTracks; otherwise this logs and throws
            // InvalidOperationException.
            if (!HasLoadedTracks) {
                Log.Error (TAG, "Our tracks are not loaded!");
                throw new InvalidOperationException ("Our tracks are not loaded!");
            }

            var loaded_tracks = Tracks;
            var keys = TrackKeys;
            var playback_keys = new List<PlaybackKey> ();

            // Fast path: when there are no keys, or the loaded list is fully inflated and matches
            // the key count, the loaded tracks are used in their own order.
            if (keys == null || (keys.Length == loaded_tracks.Count && loaded_tracks.IsFullyInflated)) {
                foreach (var track in loaded_tracks) {
                    bool playable = (!offlineOnly && track.CanStream) || track.IsOfflinePlayable;
                    playback_keys.Add (new PlaybackKey (track.ObjectKey, ObjectKey, playback_keys.Count, playable));
                }
            } else {
                // Walks the keys with a cursor into the loaded list, and a key is matched only
                // against the next unmatched loaded entry. With keys [A,B,C] and loaded [A,C], A
                // matches entry 0, B does not equal C and is added as not playable, then C matches
                // entry 1, giving positions 0, 1 and 2.
                int track_index = 0;
                foreach (var key in keys) {
                    bool playable = false;
                    if (track_index < loaded_tracks.Count) {
                        var pair = loaded_tracks.KeyValuePairAt (track_index);
                        if (key == pair.Key) {
                            var track = pair.Value;
                            playable = track != null && (track.IsOfflinePlayable || (!offlineOnly && track.CanStream));
                            track_index++;
                        }
                    }
                    // Keys with no loaded track are still added, with playable false, so positions
                    // keep following TrackKeys.
                    playback_keys.Add (new PlaybackKey (key, ObjectKey, playback_keys.Count, playable));
                }
            }

            return playback_keys;
        }

        protected override void CopyData (JsonObject data)
        {
            // The base copy runs first, then each field below falls back to its current value when
            // its key is absent.
            base.CopyData (data);

            Name = data.GetValueOrFallback<string> (Name, "name");
            // Accepts either key spelling. When neither is present and no SortableName is set yet,
            // SortableNameFallback (the Name by default) is used.
            SortableName = data.GetValueOrFallback<string> (SortableName ?? SortableNameFallback, "sortableName", "sortable_name");
            Length = data.GetValueOrFallback<long> (Length, "length");
            ShortUriString = data.GetValueOrFallback<string> (ShortUriString, "shortUrl");
            EmbedUriString = data.GetValueOrFallback<string> (EmbedUriString, "embedUrl");
            CanStream = data.GetValueOrFallback<bool> (CanStream, "canStream");
            CanSample = data.GetValueOrFallback<bool> (CanSample, "canSample");
            CanTether = data.GetValueOrFallback<bool> (CanTether, "canTether");
            IsExplicit = data.GetValueOrFallback<bool> (IsExplicit, "isExplicit");
            IsClean = data.GetValueOrFallback<bool> (IsClean, "isClean");
            Price = data.GetValueOrFallback<string> (Price, "price");
            PlayCount = data.GetValueOrFallback<long> (PlayCount, "playCount");
            // HasCounts is true only when both count fields arrive in the same payload, and a
            // payload lacking either one resets it to false.
            HasCounts = data.ContainsKey ("playCount") && data.ContainsKey ("playlistCount");
            RadioKey = SelbevioJsonExtensions.GetKey (data, RadioKey, "radioKey");
            GridIconUriString = data.GetValueOrFallback<string> (GridIconUriString, "gridIcon");

            long seconds;
            if (data.TryGetValue<long> ("duration", out seconds)) {
                // The JSON duration is in whole seconds; for example 245 becomes 4 minutes 5
                // seconds, shown by DurationString as 4:05.
                Duration = TimeSpan.FromSeconds (seconds);
            }

            long count;
            if (data.TryGetValue<long> ("playlistCount", out count) && count != -1) {
                PlaylistCount = count;
            }

            // There are three cases. A tracks array replaces the list and derives the keys from
            // it. A trackKeys array reconciles any held list with the new keys. Without either,
            // the keys are refreshed from the held list.
            if (data.ContainsKey ("tracks")) {
                var new_tracks = new ListModel<Track> ();
                new_tracks.IntegrateData (data["tracks"] as IJsonCollection, null);
                Tracks = new_tracks;
                TrackKeys = Tracks.Keys.ToArray ();
            } else if (data.ContainsKey ("trackKeys")) {
                var new_keys = ((JsonArray)data["trackKeys"]).Select (key => (ObjectKey)(string)key).ToArray ();
                if (tracks != null && track_keys != null && new_keys != null) {
                    // The diff runs only when a list is already held and both key arrays exist.
                    // Any insertion refetches the whole list, because new entries cannot be
                    // created from keys alone.
                    var edits = new MeyersDiff<ObjectKey> ().Diff (track_keys, new_keys, this);
                    if (edits.Any (edit => edit.op == DiffOp.Insert)) {
                        Tracks = Session.ObjectModels.Get<Track> (new_keys, null, ObjectModelLoadBehavior.PreferCache);
                    } else {
                        // Deleted offsets are applied from highest to lowest so each removal
                        // leaves the lower offsets valid. For old [A,B,C,D] and new [A,C], index 3
                        // is removed, then index 1.
                        var offsets = edits.Where (edit => edit.op == DiffOp.Delete)
                            .Select (edit => edit.off)
                            .OrderByDescending (offset => offset);
                        foreach (var offset in offsets) {
                            // The held list can be shorter than the old key array, so offsets
                            // beyond its end are skipped.
                            if (offset >= tracks.Count) {
                                continue;
                            }
                            // Removal happens in place on the existing list, so the Tracks
                            // property itself raises no notification on this path.
                            tracks.RemoveAt (offset);
                        }
                    }
                }
                // Keys are stored after the list is reconciled, and the offline caches are cleared
                // because both flags are derived from the keys.
                TrackKeys = new_keys;
                InvalidateOfflinePlayable ();
            } else if (tracks != null && tracks.Keys != null) {
                // Keeps TrackKeys consistent with a list that was set or fetched without a key
                // payload.
                TrackKeys = tracks.Keys.ToArray ();
                InvalidateOfflinePlayable ();
            }

            if (data.ContainsKey ("itemTrackKeys")) {
                // Each JSON entry is read as a string and converted to ObjectKey.
                ItemTrackKeys = ((JsonArray)data["itemTrackKeys"]).Select (key => (ObjectKey)(string)key).ToArray ();
            }

            if (data.ContainsKey ("networkConsumers")) {
                var consumers = new ListModel<User> ();
                // The consumers payload is read as a JSON object, and a new list always replaces
                // the old one.
                consumers.IntegrateData (data["networkConsumers"] as JsonObject, null);
                NetworkConsumers = consumers;
            }

            if (data.ContainsKey ("comments")) {
                var comments = data["comments"] as JsonObject;
                if (comments != null) {
                    long total = 0;
                    // CommentCount changes only when the comments object holds a numeric total.
                    if (comments.TryGetValue<long> ("total", out total)) {
                        CommentCount = total;
                    }
                }
            }

            if (data.ContainsKey ("dominantColor")) {
                var color = data["dominantColor"] as JsonObject;
                // A DominantColor is built whenever the key exists, even when its value is not a
                // JSON object and the cast gives null.
                DominantColor = new DominantColor (color);
            }

            // Status depends on several fields set above, so it is announced once at the end.
            InvalidateStatus ();
        }

        public virtual bool HasRadio {
            // A radio exists whenever RadioKey differs from ObjectKey.Empty.
            get { return RadioKey != ObjectKey.Empty; }
        }

        public virtual bool IsOfflinePlayable {
            get {
                // Computed at most once between invalidations; InvalidateOfflinePlayable clears
                // the cache.
                if (offline_playable_cached) {
                    return offline_playable;
                }
                offline_playable = CalculateOfflinePlayable ();
                offline_playable_cached = true;
                return offline_playable;
            }
        }

        protected virtual bool CalculateOfflinePlayable ()
        {
            if (TrackKeys != null && TrackKeys.Length > 0) {
                // True as soon as any one key can be played offline; Any stops at the first match.
                return TrackKeys.Any (Session.OfflineAudio.CanStreamTrack);
            }
            // Without keys, this logs a warning and reports not playable.
            Log.Warning (TAG, "CalculateOfflinePlayable() called with a model {0} but no track keys found", ObjectKey);
            return false;
        }

        internal virtual void InvalidateOfflinePlayable ()
        {
            // Clearing both caches makes the next read of either property recompute; the
            // notifications let bound views re-read it.
            offline_playable_cached = false;
            fully_offline_playable_cached = false;
            NotifyPropertyChanged ("IsOfflinePlayable");
            NotifyPropertyChanged ("IsFullyOfflinePlayable");
            InvalidateStatus ();
        }

        public virtual bool IsFullyOfflinePlayable {
            get {
                // Cached in the same way as IsOfflinePlayable and cleared by the same
                // invalidation.
                if (fully_offline_playable_cached) {
                    return fully_offline_playable;
                }
                fully_offline_playable = CalculateFullyOfflinePlayable ();
                fully_offline_playable_cached = true;
                return fully_offline_playable;
            }
        }

        protected virtual bool CalculateFullyOfflinePlayable ()
        {
            // With a loaded list, only tracks that can stream are checked. The result is true only
            // if every such track is available offline and at least one exists; for example, one
            // streamable track held offline plus one non-streamable track gives true, while only
            // non-streamable tracks gives false.
            if (HasLoadedTracks) {
                bool any_streamable = false;
                foreach (var track in Tracks) {
                    if (track.CanStream) {
                        any_streamable = true;
                        if (!Session.OfflineAudio.CanStreamTrack (track.ObjectKey)) {
                            return false;
                        }
                    }
                }
                return any_streamable;
            }
            if (TrackKeys != null && TrackKeys.Length > 0) {
                // Without loaded tracks, every key must be playable offline, whether or not it
                // could stream.
                return TrackKeys.All (Session.OfflineAudio.CanStreamTrack);
            }
            return false;
        }

        public virtual bool IsSyncing {
            get { return syncing; }
            set {
                if (syncing != value) {
                    syncing = value;
                    NotifyPropertyChanged ("IsSyncing");
                    // Syncing adds a Status bit, so Status is announced too.
                    InvalidateStatus ();
                }
            }
        }

        public bool IsPlaying {
            get { return is_playing; }
            set {
                if (is_playing != value) {
                    is_playing = value;
                    NotifyPropertyChanged ("IsPlaying");
                    // Playing adds a Status bit, so Status is announced too.
                    InvalidateStatus ();
                }
            }
        }

        public int SyncProgress {
            // Reads 0 whenever not syncing, whatever value was last stored.
            get { return IsSyncing ? sync_progress : 0; }
            internal set {
                // Stores and notifies on every call, even when the value is unchanged.
                sync_progress = value;
                NotifyPropertyChanged ("SyncProgress");
            }
        }

        public virtual bool IsInFavorites {
            // The base class always reports false; subclasses that track favorites override it.
            get { return false; }
        }

        public virtual bool IsFullyInFavorites {
            get { return false; }
        }

        public virtual bool IsSetAvailableOffline {
            // Counts as offline when it is already playable offline or when the sync engine plans
            // to sync this object's key.
            get { return IsOfflinePlayable || Session.OfflineSync.SyncEngine.WillSyncKey (ObjectKey); }
        }

        public virtual bool IsFullySetAvailableOffline {
            // The same as IsSetAvailableOffline, but based on the stricter all-tracks check.
            get { return IsFullyOfflinePlayable || Session.OfflineSync.SyncEngine.WillSyncKey (ObjectKey); }
        }

        internal void InvalidateCollectionFlags ()
        {
            // Raises the names that change with collection membership; IsInCollection is announced
            // even though this class defines no such property.
            NotifyPropertyChanged ("IsInCollection");
            NotifyPropertyChanged ("IsSetAvailableOffline");
            InvalidateStatus ();
        }

        public string DurationString {
            get {
                // The hours field is shown only when the Hours component is non-zero; for example
                // 3725 seconds gives 1:02:05, while 245 seconds gives 4:05.
                string format = Duration.Hours == 0 ? "m\\:ss" : "h\\:mm\\:ss";
                return Duration.ToString (format);
            }
        }

        public virtual string SortableNameFallback {
            // Used by CopyData only when no sortable name is already set and none arrives.
            get { return Name; }
        }

        /// <summary>
        /// Set by CopyData as described there; subclasses may also set it.
        /// </summary>
        public bool HasCounts { get; protected set; }

        public virtual SourceStatus Status {
            get {
                // Rebuilt from the current properties on every read, so nothing here needs
                // resetting. IsInFavorites maps to the IsInCollection bit, and the fully-offline
                // state has no bit.
                var status = SourceStatus.None;
                if (CanStream) {
                    status |= SourceStatus.CanStream;
                }
                if (CanSample) {
                    status |= SourceStatus.CanSample;
                }
                if (CanTether) {
                    status |= SourceStatus.CanTether;
                }
                if (IsExplicit) {
                    status |= SourceStatus.IsExplicit;
                }
                if (IsClean) {
                    status |= SourceStatus.IsClean;
                }
                if (IsSyncing) {
                    status |= SourceStatus.IsSyncing;
                }
                if (IsPlaying) {
                    status |= SourceStatus.IsPlaying;
                }
                if (IsInFavorites) {
                    status |= SourceStatus.IsInCollection;
                }
                if (IsSetAvailableOffline) {
                    status |= SourceStatus.IsSetAvailableOffline;
                }
                // Reading IsOfflinePlayable here may trigger its cached calculation.
                if (IsOfflinePlayable) {
                    status |= SourceStatus.IsOfflinePlayable;
                }
                return status;
            }
        }

        protected void InvalidateStatus ()
        {
            // Only raises the notification; listeners read Status again to get the new flags.
            NotifyPropertyChanged ("Status");
        }

        bool IEqualityComparer<ObjectKey>.Equals (ObjectKey x, ObjectKey y)
        {
            // Equality is delegated to ObjectKey, which decides how MeyersDiff matches old and new
            // keys.
            return x.Equals (y);
        }

        int IEqualityComparer<ObjectKey>.GetHashCode (ObjectKey obj)
        {
            // The hash code comes from ObjectKey as well, consistent with Equals above.
            return obj.GetHashCode ();
        }
    }
}
