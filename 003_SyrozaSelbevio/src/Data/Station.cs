using System;
using System.Collections.Generic;
using System.Linq;

using Syroza.Data;

namespace Syroza.Selbevio.Data
{
    /// <summary>
    /// A common station base class with fields found in all stations.
    ///
    /// Reflection is used to marshall data to/from selbevio web service to (C#) object.
    /// </summary>
    public class Station : Source
    {
        //required
        /// <summary>
        /// Related image and video resources, keyed by type.
        /// </summary>
        /// <value>
        /// The image source.
        /// </value>
        [SelbevioField ("imageSource")]
        public virtual Dictionary<string, string> ImageSource
        {
            get
            {
                return image_source;
            }
            set
            {
                if (value != image_source)
                {
                    image_source = value;
                    NotifyPropertyChanged("ImageSource");
                }
            }
        }

        public Station (ObjectKey key) : base (key)
        {
        }

        public Station (Hyena.Json.JsonObject data) : base (data)
        {
        }

        [Obsolete ("Moq", true)]
        protected Station()
        {
        }

        /// <summary>
        /// The map is built once and cached in a static field. It starts from a copy of Source's
        /// entries and adds the station fields keyed by property name, each carrying its JSON name
        /// for marshalling.
        /// </summary>
        public static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties {
            get {
                return object_model_properties ??
                    (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty>(Source.ObjectModelProperties) {
                        {"AllowVoting", new ObjectModelReflectionProperty ("AllowVoting", typeof(Station), typeof(bool), (o,v) => ((Station)o).AllowVoting = (bool) v, o => ((Station)o).AllowVoting, "allowVoting")},
                        {"ArtistName", new ObjectModelReflectionProperty ("ArtistName", typeof(Station), typeof(string), (o,v) => ((Station)o).ArtistName = (string) v, o => ((Station)o).ArtistName, "artistName")},
                        {"ReloadOnRepeat", new ObjectModelReflectionProperty ("ReloadOnRepeat", typeof(Station), typeof(bool), (o,v) => ((Station)o).ReloadOnRepeat = (bool) v, o => ((Station)o).ReloadOnRepeat, "reloadOnRepeat")},
                        {"Artists", new ObjectModelReflectionProperty ("Artists", typeof(Station), typeof(Artist[]), (o,v) => ((Station)o).Artists = (Artist[]) v, o => ((Station)o).Artists, "artists")},
                        {"Description", new ObjectModelReflectionProperty ("Description", typeof(Station), typeof(string), (o,v) => ((Station)o).Description = (string) v, o => ((Station)o).Description, "description")},
                        {"PresetIndex", new ObjectModelReflectionProperty ("PresetIndex", typeof(Station), typeof(int), (o,v) => ((Station)o).PresetIndex = (int) v, o => ((Station)o).PresetIndex, "presetIndex")},
                        {"Skips", new ObjectModelReflectionProperty ("Skips", typeof(Station), typeof(int), (o,v) => ((Station)o).Skips = (int) v, o => ((Station)o).Skips, "skips")},
                        {"SecondsUntilSkipsReset", new ObjectModelReflectionProperty ("SecondsUntilSkipsReset", typeof(Station), typeof(int), (o,v) => ((Station)o).SecondsUntilSkipsReset = (int) v, o => ((Station)o).SecondsUntilSkipsReset, "secondsUntilSkipsReset")},
                        {"RelatedStationKeys", new ObjectModelReflectionProperty ("RelatedStationKeys", typeof(Station), typeof(ObjectKey[]), (o,v) => ((Station)o).RelatedStationKeys = (ObjectKey[]) v, o => ((Station)o).RelatedStationKeys, "relatedStationKeys")},
                        {"ImageSource", new ObjectModelReflectionProperty ("ImageSource", typeof(Station), typeof(Dictionary<string,string>), (o,v) => ((Station)o).ImageSource = (Dictionary<string,string>) v, o => ((Station)o).ImageSource, "imageSource")}
                    });
            }
        }

        /// <summary>
        /// Available presets meta data
        /// <example>
        /// [{onDemand: False, name: "Caffeinated", description: "..."},
        /// {onDemand: False, name: "Mellow", description: "..."},
        /// {onDemand: False,name: "Low Key",description: "..."},
        /// {onDemand: False,name: "High Energy",description: "..."},
        /// {onDemand: False,name: "Full Throttle",description: "..."}]
        /// </example>
        /// <value>
        /// The available presets.
        /// </value>
        public IList<StationPreset> AvailablePresets {
            get;
            private set;
        }

        private bool allow_voting;
        private string artist_name;
        private bool reload_on_repeat;
        private Artist [] artists;
        private string description;
        private int preset_index;
        private int skips;
        private int seconds_until_skips_reset;
        private ObjectKey [] related_station_keys;
        Dictionary<string, string> image_source;
        private static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;

        #region Always found

        // These properties are always found when station information is
        // retrieved from selbevio for all stations, seperate from the ones
        // marked as required above.
        bool show_attribution;
        string station_description;
        User station_owner;
        ObjectKey artist_key;
        string artist_avatar_icon_uri_string;
        Uri artist_avatar_icon_uri;
        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Syroza.Selbevio.Data.Station"/> show attribution.
        /// </summary>
        /// <value>
        /// <c>true</c> if show attribution; otherwise, <c>false</c>.
        /// </value>
        public virtual bool ShowAttribution {
            get { return show_attribution; }
            set {
                if (value != show_attribution) {
                    show_attribution = value;
                    // The notification name here is "showAttribution", in lowercase, while the
                    // property is ShowAttribution, so binders listening for the property name will
                    // not see it.
                    NotifyPropertyChanged ("showAttribution");
                }
            }
        }

        /// <summary>
        /// Gets or sets the station description.
        /// </summary>
        /// <value>
        /// The station description.
        /// </value>
        public virtual string StationDescription {
            get { return station_description; }
            set {
                if (value != station_description) {
                    station_description = value;
                    // The notification name used here is "playlistDescription", the JSON key, not
                    // the property name StationDescription.
                    NotifyPropertyChanged ("playlistDescription");
                }
            }
        }

        /// <summary>
        /// Gets or sets the station owner.
        /// </summary>
        /// <value>
        /// The station owner.
        /// </value>
        public virtual User StationOwner {
            get { return station_owner; }
            set {
                if (value != station_owner) {
                    station_owner = value;
                    NotifyPropertyChanged ("StationOwner");
                }
            }
        }

        /// <summary>
        /// Gets or sets the artist key.
        /// </summary>
        /// <value>
        /// The artist key.
        /// </value>
        public virtual ObjectKey ArtistKey {
            get { return artist_key; }
            set {
                if (value != artist_key) {
                    artist_key = value;
                    NotifyPropertyChanged ("ArtistKey");
                }
            }
        }

        /// <summary>
        /// Gets or sets the artist avatar icon URI string.
        /// </summary>
        /// <value>
        /// The artist avatar icon URI string.
        /// </value>
        public virtual string ArtistAvatarIconUriString {
            get { return artist_avatar_icon_uri_string; }
            set {
                if (value != artist_avatar_icon_uri_string) {
                    artist_avatar_icon_uri_string = value;
                    // The cached Uri is dropped so the next read of ArtistAvatarIconUri parses the
                    // new string again. The notification uses the Uri property's name because that
                    // is the value that changes for binding.
                    artist_avatar_icon_uri = null;
                    NotifyPropertyChanged ("ArtistAvatarIconUri");
                }
            }
        }

        /// <summary>
        /// Gets or sets the avatar icon URI for the artist.
        /// </summary>
        /// <value>
        /// The artist avatar icon URI.
        /// </value>
        public Uri ArtistAvatarIconUri {
            // The Uri is parsed lazily from the string and cached until either setter replaces it.
            get { return artist_avatar_icon_uri ?? (artist_avatar_icon_uri = GetUri (ArtistAvatarIconUriString, true)); }
            set {
                if (artist_avatar_icon_uri != value) {
                    // A null value throws here when the current Uri is non-null, because
                    // OriginalString is dereferenced.
                    artist_avatar_icon_uri_string = value.OriginalString;
                    artist_avatar_icon_uri = value;
                    NotifyPropertyChanged ("ArtistAvatarIconUri");
                }
            }
        }

        /// <summary>
        /// Applies the JSON over the current values: a key that is absent keeps the existing value,
        /// so a partial payload never clears fields it does not mention.
        /// </summary>
        protected override void CopyData (Hyena.Json.JsonObject data)
        {
            // The base copy runs first so the fields shared with Source are filled before the
            // station-specific ones.
            base.CopyData (data);
            ArtistName = data.GetValueOrFallback<string>(ArtistName, "artistName");
            // A payload without "artistKey" keeps the existing key.
            if (data.ContainsKey ("artistKey")) {
                ArtistKey = (ObjectKey) data.GetValueOrFallback<string>(null, "artistKey");
            }
            ArtistAvatarIconUriString = data.GetValueOrFallback<string> (ArtistAvatarIconUriString, "artistAvatarIcon");
            ReloadOnRepeat = data.GetValueOrFallback<bool> (ReloadOnRepeat, "reloadOnRepeat");
            AllowVoting = data.GetValueOrFallback<bool>(AllowVoting, "allowVoting");
            ShowAttribution = data.GetValueOrFallback<bool>(ShowAttribution, "showAttribution");
            StationDescription = data.GetValueOrFallback<string>(StationDescription, "playlistDescription");

            object artistData;
            // "artists" may arrive either as a bare array or as an object whose "items" member
            // holds the array; both shapes end up in the array check below.
            if (data.TryGetValue<object> ("artists", out artistData)) {
                if (artistData is Hyena.Json.JsonObject) {
                    (artistData as Hyena.Json.JsonObject).TryGetValue<object> ("items", out artistData);
                }
                // If the value is neither an array nor an object wrapping one, Artists keeps its
                // previous value.
                if(artistData is Hyena.Json.JsonArray) {
                    // Each element is cast to JsonObject, so a non-object entry throws an
                    // InvalidCastException and stops the whole copy.
                    Artists = (artistData as Hyena.Json.JsonArray).Select (artist =>
                        Models.ModelFactory.Load<Artist> ((Hyena.Json.JsonObject) artist)).ToArray ();
                }
            }

            Description = data.GetValueOrFallback<string> (Description, "description");
            
            // The cast assumes "availablePresets" is a JSON array; when the key is absent,
            // AvailablePresets keeps its previous value, which may be null.
            if (data.ContainsKey("availablePresets")) {
                AvailablePresets = ((Hyena.Json.JsonArray) data["availablePresets"]).Select(
                    preset => new StationPreset ((Hyena.Json.JsonObject) preset)).ToArray();
            }
            // PresetIndex is read after the presets, but nothing here checks it against the length
            // of AvailablePresets.
            PresetIndex = data.GetValueOrFallback<int> (PresetIndex, "presetIndex");

            if (data.ContainsKey ("relatedStationKeys")) {
                // Every key is cast to string before conversion, so a non-string entry throws.
                RelatedStationKeys = ((Hyena.Json.JsonArray) data["relatedStationKeys"]).Select(
                    key => (ObjectKey) (string) key).ToArray();
            }

            // Restrictions count only when the "restrictions" object exists and contains
            // "secondsUntilSkipsReset". Without that key no countdown can be computed, so the
            // station is treated as unrestricted.
            Hyena.Json.JsonObject restrictions = null;
            // This overwrites any earlier has_restrictions, so a payload without "restrictions"
            // turns off restrictions that were set before.
            has_restrictions = data.TryGetValue("restrictions", out restrictions);
            if (restrictions != null) {
                has_restrictions &= restrictions.ContainsKey("secondsUntilSkipsReset");
            }
            if (has_restrictions) {
                DateTime dmcaStartTime = new DateTime();
                // When "dmcaStartTime" is missing, the skip window starts now. For example, with
                // secondsUntilSkipsReset 3600, SkipResetRequired becomes true about an hour after
                // this copy.
                dmcaStartTime = restrictions.TryGetValue ("dmcaStartTime", out dmcaStartTime)
                                ? dmcaStartTime
                                : DateTime.UtcNow;
                // Missing "skips" or "secondsUntilSkipsReset" values fall back to the current
                // property values rather than to zero.
                SetRestrictions(restrictions.GetValueOrFallback(Skips, "skips"),
                    dmcaStartTime,
                    restrictions.GetValueOrFallback(SecondsUntilSkipsReset, "secondsUntilSkipsReset"));
            }

            // A non-object "imageSource" is ignored and the existing dictionary is left untouched.
            if (data.ContainsKey("imageSource")) {
                if (data["imageSource"] is Hyena.Json.JsonObject) {
                    var jsonSources = (Hyena.Json.JsonObject) data["imageSource"];
                    // An existing dictionary is cleared and refilled in place, so the ImageSource
                    // setter does not run and no ImageSource change notification is raised for a
                    // refill.
                    if (ImageSource == null) {
                        ImageSource = new Dictionary<string, string>();
                    } else {
                        ImageSource.Clear();
                    }

                    foreach (KeyValuePair<string, object> source in jsonSources) {
                        // Add is safe from duplicates here because the dictionary was just cleared
                        // and the keys come from one JSON object. A non-string value throws on the
                        // cast.
                        ImageSource.Add(source.Key, (string) source.Value);
                    }
                }
            }

            // This reuses the artistData local as a plain out variable; the owner is replaced only
            // when "owner" is a JSON object.
            if (data.TryGetValue<object> ("owner", out artistData) && artistData is Hyena.Json.JsonObject) {
                var owner = artistData as Hyena.Json.JsonObject;
                StationOwner = Models.ModelFactory.Load<User> (owner);
            }
        }

        #region Data Context Binding Support Methods

        /// <summary>
        /// Gets a value indicating whether this <see cref="Syroza.Selbevio.Data.Station"/> can skip.
        /// </summary>
        /// <value>
        /// <c>true</c> if can skip; otherwise, <c>false</c>.
        /// </value>
        public bool CanSkip {
            get {
                // An unrestricted station can always skip; a restricted one can skip only while at
                // least one skip remains.
                return !HasRestrictions || this.Skips > 0;
            }
        }
        #endregion

        #region Restrictions
        private DateTime dmca_start_time = new DateTime();
        private bool has_restrictions;

        public virtual bool HasRestrictions {
            get { return has_restrictions; }
        }

        public virtual DateTime DmcaStartTime {
            get { return dmca_start_time; }
        }

        /// <summary>
        /// This compares elapsed seconds since DmcaStartTime with the reset window. For example, a
        /// start 4000 s ago and a 3600 s window give true. It does not check HasRestrictions.
        /// </summary>
        public bool SkipResetRequired {
            get {
                // Subtracting from UtcNow assumes DmcaStartTime is also in UTC; a local time would
                // shift the result by the zone offset.
                var sinceStart = DateTime.UtcNow.Subtract(this.DmcaStartTime).TotalSeconds;
                return sinceStart > this.SecondsUntilSkipsReset;
            }
        }
        #endregion

        #region Voting support Methods

        /// <summary>
        /// Gets a value indicating whether this <see cref="Syroza.Selbevio.Data.Station"/> supports voting.
        /// </summary>
        /// <value>
        /// <c>true</c> if supports voting; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsVoting {
            get { return this.AllowVoting; }
        }
        #endregion

        #region Preset support methods

        /// <summary>
        /// Gets a value indicating whether this <see cref="Syroza.Selbevio.Data.Station"/> has presets.
        /// </summary>
        /// <value>
        /// <c>true</c> if has presets; otherwise, <c>false</c>.
        /// </value>
        public bool HasPresets {
            // A single preset gives no range to choose from, so it takes at least two presets to
            // count.
            get { return AvailablePresets != null && AvailablePresets.Count > 1; }
        }

        #endregion

        #region Restrictions

        /// <summary>
        /// Sets the flag and all three values together, so CanSkip and SkipResetRequired never see
        /// a partly updated restriction. The start time field raises no notification.
        /// </summary>
        public void SetRestrictions (int skips, DateTime dmcaStartTime, int secondsUntilReset)
        {
            this.has_restrictions = true;
            this.Skips = skips;
            this.SecondsUntilSkipsReset = secondsUntilReset;
            this.dmca_start_time = dmcaStartTime;
        }

        #endregion

        public override bool IsInFavorites {
            get {
                // This is false when no user is signed in or the user has no collection loaded.
                // The station is looked up through its ObjectKey conversion.
                return Session.CurrentUser != null &&
                    Session.CurrentUser.Collection != null
                    ? Session.CurrentUser.Collection.IsInFavorites ((ObjectKey) this)
                    : false;
            }
        }

        public override bool IsFullyInFavorites {
            // A station has no tracks that could be partly favourited, so "fully" means the same
            // as "in favourites".
            get { return IsInFavorites; }
        }

        /// <summary>
        /// Only the flag is cleared; Skips and the reset values stay as they were, and CanSkip
        /// becomes true again.
        /// </summary>
        public void DisableRestrictions ()
        {
            has_restrictions = false;
        }

        [SelbevioField ("secondsUntilSkipsReset")]
        public virtual int SecondsUntilSkipsReset {
            get {
                return seconds_until_skips_reset;
            }
            set {
                if (value != seconds_until_skips_reset) {
                    seconds_until_skips_reset = value;
                    NotifyPropertyChanged ("SecondsUntilSkipsReset");
                }
            }
        }

        [SelbevioField ("relatedStationKeys")]
        public virtual ObjectKey [] RelatedStationKeys {
            get {
                return related_station_keys;
            }
            set {
                if (value != related_station_keys) {
                    related_station_keys = value;
                    NotifyPropertyChanged ("RelatedStationKeys");
                }
            }
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Syroza.Selbevio.Data.Station"/> allow voting.
        /// </summary>
        /// <value>
        /// <c>true</c> if allow voting; otherwise, <c>false</c>.
        /// </value>
        [SelbevioField ("allowVoting")]
        public virtual bool AllowVoting {
            get {
                return allow_voting;
            }
            set {
                if (value != allow_voting) {
                    allow_voting = value;
                    NotifyPropertyChanged ("AllowVoting");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the artist.
        /// </summary>
        /// <value>
        /// The name of the artist.
        /// </value>
        [SelbevioField ("artistName")]
        public virtual string ArtistName {
            get {
                return artist_name;
            }
            set {
                if (value != artist_name) {
                    artist_name = value;
                    NotifyPropertyChanged ("ArtistName");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Syroza.Selbevio.Data.Station"/> reload when on repeat.
        /// </summary>
        /// <value>
        /// <c>true</c> if reload on repeat; otherwise, <c>false</c>.
        /// </value>
        [SelbevioField ("reloadOnRepeat")]
        public virtual bool ReloadOnRepeat {
            get {
                return reload_on_repeat;
            }
            set {
                if (value != reload_on_repeat) {
                    reload_on_repeat = value;
                    NotifyPropertyChanged ("ReloadOnRepeat");
                }
            }
        }

        /// <summary>
        /// Gets or sets the artists.
        /// </summary>
        /// <value>
        /// The artists.
        /// </value>
        [SelbevioField ("artists")]
        public virtual Artist [] Artists {
            get {
                return artists;
            }
            set {
                if (value != artists) {
                    artists = value;
                    NotifyPropertyChanged ("Artists");
                }
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [SelbevioField ("description")]
        public virtual string Description {
            get {
                return description;
            }
            set {
                if (value != description) {
                    description = value;
                    NotifyPropertyChanged ("Description");
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the preset.
        /// </summary>
        /// <value>
        /// The index of the preset.
        /// </value>
        [SelbevioField ("presetIndex")]
        public virtual int PresetIndex {
            get {
                return preset_index;
            }
            set {
                if (value != preset_index) {
                    preset_index = value;
                    NotifyPropertyChanged ("PresetIndex");
                }
            }
        }

        /// <summary>
        /// Gets or sets the skips.
        /// </summary>
        /// <value>
        /// The skips.
        /// </value>
        [SelbevioField ("skips")]
        public virtual int Skips {
            get {
                return skips;
            }
            set {
                if (value != skips) {
                    skips = value;
                    NotifyPropertyChanged ("Skips");
                }
            }
        }

        /// <summary>
        /// Gets the name of the preset minimum.
        /// </summary>
        /// <value>
        /// The name of the preset minimum.
        /// </value>
        public string PresetMinimumName {
            get {
                // The presets are taken in server order, so the first one is the low end of the
                // range and the last one the high end.
                return HasPresets ? AvailablePresets.First ().Name : null;
            }
        }

        /// <summary>
        /// Gets the name of the preset maximum.
        /// </summary>
        /// <value>
        /// The name of the preset maximum.
        /// </value>
        public string PresetMaximumName {
            get {
                return HasPresets ? AvailablePresets.Last ().Name : null;
            }
        }
        #endregion
    }
}
