/*
 * Represents one catalog track as a change-notifying model built from a key or from a JSON object.
 * CopyData reads the JSON fields into the properties through their setters, so each real change
 * raises a property notification. The URL strings back lazily built Uri values, and each cached
 * Uri is dropped whenever its string changes. ObjectModelProperties extends the base table with
 * typed accessors for the attributed fields. The track also acts as a one-item source that answers
 * its track list and key array with itself, and it asks the current user's collection and the
 * offline audio service for favorite and offline state.
 */
using System;
using System.Collections.Generic;

using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.Data
{
    /// <summary>
    /// Every property is virtual, so a subclass can override any accessor.
    /// </summary>
    public class Track : Source
    {
        /// <summary>
        /// Passes the key to Source; no track field is set here.
        /// </summary>
        public Track (ObjectKey key) : base (key)
        {
        }

        /// <summary>
        /// Hands the JSON object to Source; no track field is read here, and CopyData below is the
        /// override that maps JSON into them.
        /// </summary>
        public Track (Hyena.Json.JsonObject data) : base (data)
        {
        }

        /// <summary>
        /// Because the error flag is set, any source call to this constructor fails to compile,
        /// while reflection can still construct the type through it.
        /// </summary>
        [Obsolete ("Moq", true)]
        protected Track ()
        {
        }

        /// <summary>
        /// These are the backing fields for the attributed properties below. Each setter writes its
        /// field only when the new value differs and then raises a notification, so assigning the
        /// same value again stays silent.
        /// </summary>
        bool can_download_album_only;
        bool can_download;
        ObjectKey artist_key;
        ObjectKey album_key;
        string artist_name;
        string album_name;
        ObjectKey album_artist_key;
        string album_artist_name;
        string album_uri_string;
        int track_number;
        bool is_on_compilation;
        string background_image_url_string;

        /// <summary>
        /// The attribute's name is the same JSON key that CopyData reads and that
        /// ObjectModelProperties lists for this property.
        /// </summary>
        [SelbevioFieldAttribute ("canDownloadAlbumOnly")]
        public virtual bool CanDownloadAlbumOnly {
            get { return can_download_album_only; }
            set {
                if (value != can_download_album_only) {
                    can_download_album_only = value;
                    NotifyPropertyChanged ("CanDownloadAlbumOnly");
                }
            }
        }

        [SelbevioFieldAttribute ("canDownload")]
        public virtual bool CanDownload {
            get { return can_download; }
            set {
                if (value != can_download) {
                    can_download = value;
                    NotifyPropertyChanged ("CanDownload");
                }
            }
        }

        [SelbevioFieldAttribute ("artistKey")]
        public virtual ObjectKey ArtistKey {
            get { return artist_key; }
            set {
                if (value != artist_key) {
                    artist_key = value;
                    NotifyPropertyChanged ("ArtistKey");
                }
            }
        }

        [SelbevioFieldAttribute ("albumKey")]
        public virtual ObjectKey AlbumKey {
            get { return album_key; }
            set {
                if (value != album_key) {
                    album_key = value;
                    NotifyPropertyChanged ("AlbumKey");
                }
            }
        } 

        [SelbevioFieldAttribute ("artist")]
        public virtual string ArtistName {
            get { return artist_name; }
            set {
                if (value != artist_name) {
                    artist_name = value;
                    NotifyPropertyChanged ("ArtistName");
                }
            }
        }

        [SelbevioFieldAttribute ("album")]
        public virtual string AlbumName {
            get { return album_name; }
            set {
                if (value != album_name) {
                    album_name = value;
                    NotifyPropertyChanged ("AlbumName");
                }
            }
        }

        [SelbevioFieldAttribute ("albumArtistKey")]
        public virtual ObjectKey AlbumArtistKey {
            get { return album_artist_key; }
            set {
                if (value != album_artist_key) {
                    album_artist_key = value;
                    NotifyPropertyChanged ("AlbumArtistKey");
                }
            }
        }

        [SelbevioFieldAttribute ("albumArtist")]
        public virtual string AlbumArtistName {
            get { return album_artist_name; }
            set {
                if (value != album_artist_name) {
                    album_artist_name = value;
                    NotifyPropertyChanged ("AlbumArtistName");
                }
            }
        }

        [SelbevioFieldAttribute ("albumUrl")]
        public virtual string AlbumUriString {
            get { return album_uri_string; }
            // Changing the string clears the cached Uri, so AlbumUri is parsed again on its next
            // read. The notification uses the name AlbumUri, not AlbumUriString.
            set {
                if (value != album_uri_string) {
                    album_uri_string = value;
                    album_uri = null;
                    NotifyPropertyChanged ("AlbumUri");
                }
            }
        }

        [SelbevioFieldAttribute ("trackNum")]
        public virtual int TrackNumber {
            get { return track_number; }
            set {
                if (value != track_number) {
                    track_number = value;
                    NotifyPropertyChanged ("TrackNumber");
                }
            }
        }

        [SelbevioFieldAttribute ("isOnCompilation")]
        public virtual bool IsOnCompilation {
            get { return is_on_compilation; }
            set {
                if (value != is_on_compilation) {
                    is_on_compilation = value;
                    NotifyPropertyChanged ("IsOnCompilation");
                }
            }
        }

        [SelbevioFieldAttribute ("backgroundImageUrl")]
        public virtual string BackgroundImageUrlString {
            get { return background_image_url_string; }
            // As with the album URL, a new string clears the cached Uri, and listeners are
            // notified under BackgroundImageUrl.
            set {
                if (value != background_image_url_string) {
                    background_image_url_string = value;
                    background_image_url = null;
                    NotifyPropertyChanged ("BackgroundImageUrl");
                }
            }
        }

        /// <summary>
        /// This is the cache for the parsed album address. It is filled on first read from
        /// AlbumUriString and reset to null by that string's setter. If GetUri yields null, the
        /// parse is tried again on every read.
        /// </summary>
        Uri album_uri;
        public Uri AlbumUri {
            get { return album_uri ?? (album_uri = GetUri (AlbumUriString, false)); }
            // Assigning a Uri writes its OriginalString straight into the backing string,
            // bypassing the string setter, so string and cache stay in step with a single
            // notification.
            set {
                if (album_uri != value) {
                    album_uri_string = value.OriginalString;
                    album_uri = value;
                    NotifyPropertyChanged ("AlbumUri");
                }
            }
        }

        Uri background_image_url;
        public Uri BackgroundImageUrl {
            // This is lazily parsed from BackgroundImageUrlString in the same way as AlbumUri, and
            // it is retried while the result is null.
            get { return background_image_url ?? (background_image_url = GetUri (BackgroundImageUrlString, false)); }
            set {
                if (background_image_url != value) {
                    background_image_url_string = value.OriginalString;
                    background_image_url = value;
                    NotifyPropertyChanged ("BackgroundImageUrl");
                }
            }
        }

        /// <summary>
        /// This is a per-type cache. It hides Source's table through new, so lookups made through
        /// Track see both the base entries and the track entries.
        /// </summary>
        static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;
        public static new Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties {
            get {
                // Built once and cached for the type. It starts from a copy of the Source table,
                // so base entries stay and only track fields are added. Each entry maps a property
                // to typed setter and getter delegates and the same JSON field name as its
                // SelbevioFieldAttribute. A new field needs both an attribute and an entry here.
                return object_model_properties ?? (object_model_properties =
                    new Dictionary<string, ObjectModelReflectionProperty> (Source.ObjectModelProperties) {
                        { "CanDownloadAlbumOnly", new ObjectModelReflectionProperty ("CanDownloadAlbumOnly", typeof(Track), typeof(bool), (o, v) => ((Track)o).CanDownloadAlbumOnly = (bool)v, (o) => ((Track)o).CanDownloadAlbumOnly, "canDownloadAlbumOnly") },
                        { "CanDownload", new ObjectModelReflectionProperty ("CanDownload", typeof(Track), typeof(bool), (o, v) => ((Track)o).CanDownload = (bool)v, (o) => ((Track)o).CanDownload, "canDownload") },
                        { "ArtistKey", new ObjectModelReflectionProperty ("ArtistKey", typeof(Track), typeof(ObjectKey), (o, v) => ((Track)o).ArtistKey = (ObjectKey)v, (o) => ((Track)o).ArtistKey, "artistKey") },
                        { "AlbumKey", new ObjectModelReflectionProperty ("AlbumKey", typeof(Track), typeof(ObjectKey), (o, v) => ((Track)o).AlbumKey = (ObjectKey)v, (o) => ((Track)o).AlbumKey, "albumKey") },
                        { "ArtistName", new ObjectModelReflectionProperty ("ArtistName", typeof(Track), typeof(string), (o, v) => ((Track)o).ArtistName = (string)v, (o) => ((Track)o).ArtistName, "artist") },
                        { "AlbumName", new ObjectModelReflectionProperty ("AlbumName", typeof(Track), typeof(string), (o, v) => ((Track)o).AlbumName = (string)v, (o) => ((Track)o).AlbumName, "album") },
                        { "AlbumArtistKey", new ObjectModelReflectionProperty ("AlbumArtistKey", typeof(Track), typeof(ObjectKey), (o, v) => ((Track)o).AlbumArtistKey = (ObjectKey)v, (o) => ((Track)o).AlbumArtistKey, "albumArtistKey") },
                        { "AlbumArtistName", new ObjectModelReflectionProperty ("AlbumArtistName", typeof(Track), typeof(string), (o, v) => ((Track)o).AlbumArtistName = (string)v, (o) => ((Track)o).AlbumArtistName, "albumArtist") },
                        { "AlbumUriString", new ObjectModelReflectionProperty ("AlbumUriString", typeof(Track), typeof(string), (o, v) => ((Track)o).AlbumUriString = (string)v, (o) => ((Track)o).AlbumUriString, "albumUrl") },
                        { "TrackNumber", new ObjectModelReflectionProperty ("TrackNumber", typeof(Track), typeof(int), (o, v) => ((Track)o).TrackNumber = (int)v, (o) => ((Track)o).TrackNumber, "trackNum") },
                        { "IsOnCompilation", new ObjectModelReflectionProperty ("IsOnCompilation", typeof(Track), typeof(bool), (o, v) => ((Track)o).IsOnCompilation = (bool)v, (o) => ((Track)o).IsOnCompilation, "isOnCompilation") },
                        { "BackgroundImageUrlString", new ObjectModelReflectionProperty ("BackgroundImageUrlString", typeof(Track), typeof(string), (o, v) => ((Track)o).BackgroundImageUrlString = (string)v, (o) => ((Track)o).BackgroundImageUrlString, "backgroundImageUrl") },
                });
            }
        }

        /// <summary>
        /// The list is built on the first read of Tracks and then kept.
        /// </summary>
        ListModel<Track> tracks;
        /// <summary>
        /// A track always reports one loaded track, itself, so code that treats any source as a
        /// list of tracks can handle a single track the same way.
        /// </summary>
        public override bool HasTracks {
            get { return true; }
        }

        public override bool HasLoadedTracks {
            get { return true; }
        }

        public override ListModel<Track> Tracks {
            get {
                // The list is created once with this track as its only item and is marked done at
                // once. That is why HasLoadedTracks can answer true without waiting.
                if (tracks == null) {
                    tracks = new ListModel<Track> { this };
                    tracks.DoneLoading (true);
                }
                return tracks;
            }
            // Assignments are ignored, so the list stays the single-track one.
            set {
            }
        }
        ObjectKey[] trackKeys;
        public override ObjectKey[] TrackKeys {
            // The array is built on first read from the current ObjectKey and then kept; the
            // setter ignores assignments.
            get { return trackKeys ?? (trackKeys = new [] { ObjectKey }); }
            set {
            }
        }

        string artist_twitter_name;
        public virtual string ArtistTwitterName {
            get { return artist_twitter_name; }
            set {
                if (value != artist_twitter_name) {
                    artist_twitter_name = value;
                    NotifyPropertyChanged ("ArtistTwitterName");
                }
            }
        }

        bool can_tether_for_region;

        /// <summary>
        /// Source reads its own fields first. Each track field is then assigned through its
        /// property setter, so only values that differ raise notifications, and the URL strings
        /// drop their cached Uri.
        /// </summary>
        protected override void CopyData (Hyena.Json.JsonObject data)
        {
            base.CopyData (data);

            // Each call passes the property's current value together with the JSON name; the names
            // match the SelbevioFieldAttribute keys above.
            CanDownloadAlbumOnly = data.GetValueOrFallback (CanDownloadAlbumOnly, "canDownloadAlbumOnly");
            CanDownload = data.GetValueOrFallback (CanDownload, "canDownload");
            ArtistName = data.GetValueOrFallback (ArtistName, "artist");
            AlbumName = data.GetValueOrFallback (AlbumName, "album");
            AlbumArtistName = data.GetValueOrFallback (AlbumArtistName, "albumArtist");
            // The three key fields use GetKey rather than GetValueOrFallback, so they are read
            // into ObjectKey values.
            ArtistKey = data.GetKey (ArtistKey, "artistKey");
            AlbumKey = data.GetKey (AlbumKey, "albumKey");
            AlbumArtistKey = data.GetKey (AlbumArtistKey, "albumArtistKey");
            // Going through the string setter clears the cached AlbumUri, so a changed address is
            // parsed on the next read.
            AlbumUriString = data.GetValueOrFallback (AlbumUriString, "albumUrl");
            TrackNumber = data.GetValueOrFallback (TrackNumber, "trackNum");
            IsOnCompilation = data.GetValueOrFallback (IsOnCompilation, "isOnCompilation");
            // CanTetherForRegion and ArtistTwitterName are read here but have no entry in
            // ObjectModelProperties or a SelbevioFieldAttribute, so only this JSON path fills them.
            CanTetherForRegion = data.GetValueOrFallback (CanTetherForRegion, "canTetherForRegion");
            // RadioKey is a base member, filled here from the track's JSON.
            RadioKey = data.GetKey (RadioKey, "radioKey");
            BackgroundImageUrlString = data.GetValueOrFallback (BackgroundImageUrlString, "backgroundImageUrl");
            ArtistTwitterName = data.GetValueOrFallback (ArtistTwitterName, "artistTwitterName");
        }

        /// <summary>
        /// For example, when ArtistKey equals the fixed key checked by IsCompilationArtist, this
        /// returns the catalog's VariousArtists text instead of ArtistName. For any other key, it
        /// returns ArtistName unchanged.
        /// </summary>
        public string ArtistDisplayName {
            get { return IsCompilationArtist ? SelbevioCatalog.VariousArtists : ArtistName; }
        }

        public bool IsCompilationArtist {
            // This is true only when ArtistKey equals this one fixed key literal.
            get { return ArtistKey == "r62"; }
        }

        public override bool IsInFavorites {
            // Returns false when there is no current user or that user has no collection;
            // otherwise the collection decides by this track's key.
            get { return Session.CurrentUser != null && Session.CurrentUser.Collection != null ? Session.CurrentUser.Collection.IsInFavorites (ObjectKey) : false; }
        }
		
        public override bool IsSetAvailableOffline {
            // This uses the same guard as IsInFavorites, but the collection is given the track
            // object itself rather than its key.
            get { return Session.CurrentUser != null && Session.CurrentUser.Collection != null ? Session.CurrentUser.Collection.IsSetOffline (this) : false; }
        }

        public override bool IsFullyInFavorites {
            // A source with one track is fully in favorites exactly when that track is, so this
            // mirrors IsInFavorites.
            get { return IsInFavorites; }
        }

        protected override bool CalculateOfflinePlayable ()
        {
            // Only the offline audio service's answer for this track's key counts; no track field
            // is consulted.
            return Session.OfflineAudio.CanStreamTrack (ObjectKey);
        }

        /// <summary>
        /// The backing field sits apart from the other fields, and the setter follows the same
        /// change-then-notify pattern.
        /// </summary>
        public virtual bool CanTetherForRegion {
            get { return can_tether_for_region; }
            set {
                if (value != can_tether_for_region) {
                    can_tether_for_region = value;
                    NotifyPropertyChanged ("CanTetherForRegion");
                }
            }
        }
    }
}
