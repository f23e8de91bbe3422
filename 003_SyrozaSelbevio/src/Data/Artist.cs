/*
 * Models an artist whose observable properties are filled from JSON and exposed through a
 * reflection table. Each setter stores a value and raises NotifyPropertyChanged only when it
 * differs from the old one, so CopyData can reassign every field on each JSON update and only real
 * changes are announced. CopyData runs the base copy first, then reads scalars, key arrays, the
 * nested user, the avatar string and nearby concerts. ObjectModelProperties lazily builds a
 * name-to-accessor table layered on Source's table, which ArtistFromCollection extends again with
 * ArtistKey; that subclass also redirects RootObjectKey and offline lookups to ArtistKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.Data {
  /// <summary>
  /// Extends Source with artist fields; its favorites and offline checks go through the shared
  /// Session.
  /// </summary>
  public class Artist : Source
  {
    bool has_twitter;
    bool has_facebook;
    User user;
    string avatar_icon_uri_string;
    /// <summary>
    /// Cached parse of avatar_icon_uri_string; null means it has not been parsed yet or was cleared
    /// by a new string.
    /// </summary>
    Uri avatar_icon_uri;
    string twitter_name;
    ListModel<LiveEvent> concerts_nearby;

    /// <summary>
    /// Marked obsolete as an error, so code that calls it directly does not compile; reflection can
    /// still invoke it.
    /// </summary>
    [Obsolete ("Moq", true)]
    protected Artist () {}

    public Artist (ObjectKey key) : base (key)
    {
    }

    public Artist (JsonObject data) : base (data)
    {
    }

    /// <summary>
    /// Like the other setters here, it assigns and notifies only when the value changes, so
    /// CopyData writing back the same value raises no event.
    /// </summary>
    public virtual bool HasTwitter {
      get { return has_twitter; }
      set {
        if (value != has_twitter) {
          has_twitter = value;
          NotifyPropertyChanged ("HasTwitter");
        }
      }
    }

    public virtual bool HasFacebook {
      get { return has_facebook; }
      set {
        if (value != has_facebook) {
          has_facebook = value;
          NotifyPropertyChanged ("HasFacebook");
        }
      }
    }

    public virtual User User {
      get { return user; }
      set {
        if (value != user) {
          user = value;
          NotifyPropertyChanged ("User");
        }
      }
    }

    /// <summary>
    /// Setting the string drops the cached Uri so the next AvatarIconUri read parses the new
    /// string; the notification is raised under the AvatarIconUri name, not this property's name.
    /// </summary>
    public virtual string AvatarIconUriString {
      get { return avatar_icon_uri_string; }
      set {
        if (value != avatar_icon_uri_string) {
          avatar_icon_uri_string = value;
          avatar_icon_uri = null;
          NotifyPropertyChanged ("AvatarIconUri");
        }
      }
    }
    public Uri AvatarIconUri {
      // Parses on first read and keeps the result until the string or Uri is set again; if GetUri
      // gives null, nothing is cached and the next read tries again.
      get { return avatar_icon_uri ?? (avatar_icon_uri = GetUri (AvatarIconUriString, true)); }
      set {
        // Writes the backing string directly rather than through AvatarIconUriString's setter, so
        // the Uri just stored is not cleared; the value must be non-null because OriginalString is
        // read from it.
        if (avatar_icon_uri != value) {
          avatar_icon_uri_string = value.OriginalString;
          avatar_icon_uri = value;
          NotifyPropertyChanged ("AvatarIconUri");
        }
      }
    }

    public virtual string TwitterName {
      get { return twitter_name; }
      set {
        if (value != twitter_name) {
          twitter_name = value;
          NotifyPropertyChanged ("TwitterName");
        }
      }
    }

    /// <summary>
    /// Only replacing the model instance raises ConcertsNearby here; the comparison is by
    /// reference.
    /// </summary>
    public ListModel<LiveEvent> ConcertsNearby
    {
      get { return concerts_nearby; }
      set {
        if (value != concerts_nearby) {
          concerts_nearby = value;
          NotifyPropertyChanged ("ConcertsNearby");
        }
      }
    }

    /// <summary>
    /// Each scalar is read with the property's current value passed as the fallback argument, and
    /// the arrays, the user and the concert list are replaced only when their key is present, so
    /// fields missing from a partial JSON object keep their values. base.CopyData runs first, so
    /// any base fields it updates are current before Name and IconUriString are read as fallbacks
    /// below.
    /// </summary>
    protected override void CopyData (JsonObject data)
    {
      base.CopyData (data);
      AlbumCount = data.GetValueOrFallback (AlbumCount, new string[]{"albumCount", "album_count"});
      TopSongsKey = data.GetKey (TopSongsKey, "topSongsKey");
      ArtistName = data.GetKey (Name, "artistName");
      Review = data.GetValueOrFallback (Review, new string[]{"review", "review"});
      HasReview = data.GetValueOrFallback (HasReview, new string[]{"hasReview"});
      HasFacebook = data.GetValueOrFallback (HasFacebook, new string[]{"has_facebook"});
      HasTwitter = data.GetValueOrFallback (HasTwitter, new string[]{"has_twitter"});
      TwitterName = data.GetValueOrFallback (TwitterName, new string[]{"twitterName"});

      // A JSON array of strings becomes an ObjectKey array by casting each element to string and
      // then to ObjectKey; the setter compares references, so a newly built non-empty array with
      // the same keys still raises a notification.
      if (data.ContainsKey ("albumKeys")) {
        AlbumKeys = ((JsonArray)data["albumKeys"]).Select (key => (ObjectKey)(string)key).ToArray ();
      }
      if (data.ContainsKey ("influencedArtists")) {
        InfluencedArtists = ((JsonArray)data["influencedArtists"]).Select (key => (ObjectKey)(string)key).ToArray ();
      }
      if (data.ContainsKey ("influentialArtists")) {
        InfluentialArtists = ((JsonArray)data["influentialArtists"]).Select (key => (ObjectKey)(string)key).ToArray ();
      }
      if (data.ContainsKey ("relatedArtists")) {
        RelatedArtists = ((JsonArray)data["relatedArtists"]).Select (key => (ObjectKey)(string)key).ToArray ();
      }

      if (data.ContainsKey ("user")) {
        // A new User is built from the nested object whenever the key is present, replacing any
        // earlier one.
        User = new User ((JsonObject)data["user"]);
      }

      // Passes the base IconUriString as the fallback, and the assignment clears the cached
      // AvatarIconUri whenever the string changes.
      AvatarIconUriString = data.GetValueOrFallback (IconUriString, new string[]{"avatarIcon"});

      if (data.ContainsKey ("concertsNearby")) {
        // The nearby concerts are integrated into a fresh ListModel rather than into the existing
        // one, and the new model is then swapped in as a whole.
        ListModel<LiveEvent> cn = new ListModel<LiveEvent> ();
        cn.IntegrateData (data["concertsNearby"] as IJsonCollection, null);
        ConcertsNearby = cn;
      }
    }

    public virtual string ArtistDisplayName  {
      // Compilation artists show the catalog's VariousArtists text instead of their own
      // ArtistName.
      get { return IsCompilationArtist ? Syroza.Selbevio.Localization.SelbevioCatalog.VariousArtists : ArtistName; }
    }

    /// <summary>
    /// Strips one leading article, matched case-insensitively with the invariant culture: "The
    /// Beatles" gives "Beatles" and "A b" gives "b". The length checks keep a name that is only the
    /// article and its space, so "The " (length 4) and "An " (length 3) come back unchanged, as
    /// does "Anna" with no space. The lowercased first character gates the StartsWith calls, so
    /// names beginning with other letters skip them. Null or empty names are returned as they are.
    /// </summary>
    public override string SortableNameFallback {
      get {
        if (string.IsNullOrEmpty (Name)) {
          return Name;
        }
        char first = Char.ToLowerInvariant (Name[0]);
        if (first == 't' && Name.Length > 4 && Name.StartsWith ("the ", StringComparison.InvariantCultureIgnoreCase)) {
          return Name.Substring (4);
        } else if (first == 'a' && Name.Length > 2) {
          if (Name.StartsWith ("a ", StringComparison.InvariantCultureIgnoreCase)) {
            return Name.Substring (2);
          } else if (Name.Length > 3 && Name.StartsWith ("an ", StringComparison.InvariantCultureIgnoreCase)) {
            return Name.Substring (3);
          }
        }
        return Name;
      }
    }

    public bool IsCompilationArtist {
      // True when RootObjectKey equals one fixed key; because ArtistFromCollection returns
      // ArtistKey as its root key, its instances are matched by their artist key.
      get { return RootObjectKey == "r62"; }
    }

    /// <summary>
    /// False when there is no current user or that user has no collection; otherwise the collection
    /// decides.
    /// </summary>
    public override bool IsInFavorites {
      get {
        return Session.CurrentUser != null && Session.CurrentUser.Collection != null
          ? Session.CurrentUser.Collection.IsInFavorites (this)
          : false;
      }
    }

    /// <summary>
    /// An artist has no partial favorites state here, so full membership is the same as membership.
    /// </summary>
    public override bool IsFullyInFavorites {
      get { return IsInFavorites; }
    }

    /// <summary>
    /// When offline object models are available, playability means the artist has been synced, and
    /// an ArtistFromCollection is checked by its ArtistKey instead of its own ObjectKey. Without
    /// offline models, the base calculation is used.
    /// </summary>
    protected override bool CalculateOfflinePlayable ()
    {
      if (Session.ObjectModels.OfflineAvailable) {
        if (this is ArtistFromCollection) {
          ObjectKey artistKey = ((ArtistFromCollection) this).ArtistKey;
          return Session.ObjectModels.Offline.Queries.HaveSyncedArtist (artistKey);
        } else {
          return Session.ObjectModels.Offline.Queries.HaveSyncedArtist (ObjectKey);
        }
      } else {
        return base.CalculateOfflinePlayable ();
      }
    }

    #region ObjectModelProperties

    string artist_name;
    /// <summary>
    /// The SelbevioField name on each property here matches the field name given to its entry in
    /// the ObjectModelProperties table below.
    /// </summary>
    [SelbevioField ("artistName")]
    public virtual string ArtistName {
      get { return artist_name; }
      set {
        if (value != artist_name) {
          artist_name = value;
          NotifyPropertyChanged ("ArtistName");
        }
      }
    }

    long album_count;
    [SelbevioField ("albumCount")]
    public virtual long AlbumCount {
      get { return album_count; }
      set {
        if (value != album_count) {
          album_count = value;
          NotifyPropertyChanged ("AlbumCount");
        }
      }
    }

    bool has_review;
    [SelbevioField ("hasReview")]
    public virtual bool HasReview {
      get { return has_review; }
      set {
        if (value != has_review) {
          has_review = value;
          NotifyPropertyChanged ("HasReview");
        }
      }
    }

    ObjectKey top_songs_key;
    [SelbevioField ("topSongsKey")]
    public virtual ObjectKey TopSongsKey {
      get { return top_songs_key; }
      set {
        if (value != top_songs_key) {
          top_songs_key = value;
          NotifyPropertyChanged ("TopSongsKey");
        }
      }
    }

    string review;
    [SelbevioField ("review")]
    public virtual string Review {
      get { return review; }
      set {
        if (value != review) {
          review = value;
          NotifyPropertyChanged ("Review");
        }
      }
    }

    ObjectKey[] album_keys;
    [SelbevioField ("albumKeys")]
    public virtual ObjectKey[] AlbumKeys {
      get { return album_keys; }
      set {
        if (value != album_keys) {
          album_keys = value;
          NotifyPropertyChanged ("AlbumKeys");
        }
      }
    }

    ObjectKey[] related_artists;
    [SelbevioField ("relatedArtists")]
    public virtual ObjectKey[] RelatedArtists {
      get { return related_artists; }
      set {
        if (value != related_artists) {
          related_artists = value;
          NotifyPropertyChanged ("RelatedArtists");
        }
      }
    }

    ObjectKey[] influential_artists;
    [SelbevioField ("influentialArtists")]
    public virtual ObjectKey[] InfluentialArtists {
      get { return influential_artists; }
      set {
        if (value != influential_artists) {
          influential_artists = value;
          NotifyPropertyChanged ("InfluentialArtists");
        }
      }
    }

    ObjectKey[] influenced_artists;
    [SelbevioField ("influencedArtists")]
    public virtual ObjectKey[] InfluencedArtists {
      get { return influenced_artists; }
      set {
        if (value != influenced_artists) {
          influenced_artists = value;
          NotifyPropertyChanged ("InfluencedArtists");
        }
      }
    }

    static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;
    /// <summary>
    /// Hides Source.ObjectModelProperties with a table built on first access: Source's entries are
    /// copied into a new dictionary, then one entry per Artist field is added with its name,
    /// declaring type, value type, setter, getter and field name. The setters go through the public
    /// properties, so writes made through the table still raise change notifications, and the casts
    /// throw if a value of another type is passed. A new property needs an entry here keyed by its
    /// property name.
    /// </summary>
    public new static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties {
      get {
        return object_model_properties ?? (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty> (Source.ObjectModelProperties) {
          { "ArtistName", new ObjectModelReflectionProperty ("ArtistName", typeof (Artist), typeof (string),
            (o, v) => { ((Artist)o).ArtistName = (string)v; },
            (o) => { return ((Artist)o).ArtistName; }, "artistName") },
          { "AlbumCount", new ObjectModelReflectionProperty ("AlbumCount", typeof (Artist), typeof (long),
            (o, v) => { ((Artist)o).AlbumCount = (long)v; },
            (o) => { return ((Artist)o).AlbumCount; }, "albumCount") },
          { "HasReview", new ObjectModelReflectionProperty ("HasReview", typeof (Artist), typeof (bool),
            (o, v) => { ((Artist)o).HasReview = (bool)v; },
            (o) => { return ((Artist)o).HasReview; }, "hasReview") },
          { "TopSongsKey", new ObjectModelReflectionProperty ("TopSongsKey", typeof (Artist), typeof (ObjectKey),
            (o, v) => { ((Artist)o).TopSongsKey = (ObjectKey)v; },
            (o) => { return ((Artist)o).TopSongsKey; }, "topSongsKey") },
          { "Review", new ObjectModelReflectionProperty ("Review", typeof (Artist), typeof (string),
            (o, v) => { ((Artist)o).Review = (string)v; },
            (o) => { return ((Artist)o).Review; }, "review") },
          { "AlbumKeys", new ObjectModelReflectionProperty ("AlbumKeys", typeof (Artist), typeof (ObjectKey[]),
            (o, v) => { ((Artist)o).AlbumKeys = (ObjectKey[])v; },
            (o) => { return ((Artist)o).AlbumKeys; }, "albumKeys") },
          { "RelatedArtists", new ObjectModelReflectionProperty ("RelatedArtists", typeof (Artist), typeof (ObjectKey[]),
            (o, v) => { ((Artist)o).RelatedArtists = (ObjectKey[])v; },
            (o) => { return ((Artist)o).RelatedArtists; }, "relatedArtists") },
          { "InfluentialArtists", new ObjectModelReflectionProperty ("InfluentialArtists", typeof (Artist), typeof (ObjectKey[]),
            (o, v) => { ((Artist)o).InfluentialArtists = (ObjectKey[])v; },
            (o) => { return ((Artist)o).InfluentialArtists; }, "influentialArtists") },
          { "InfluencedArtists", new ObjectModelReflectionProperty ("InfluencedArtists", typeof (Artist), typeof (ObjectKey[]),
            (o, v) => { ((Artist)o).InfluencedArtists = (ObjectKey[])v; },
            (o) => { return ((Artist)o).InfluencedArtists; }, "influencedArtists") }
        });
      }
    }
    #endregion
  }

  /// <summary>
  /// An Artist variant that carries a separate ArtistKey and uses it as its root key.
  /// </summary>
  public class ArtistFromCollection : Artist
  {
    #region ObjectModelProperties

    ObjectKey artist_key;
    [SelbevioField ("artistKey")]
    public virtual ObjectKey ArtistKey {
      get { return artist_key; }
      set {
        if (value != artist_key) {
          artist_key = value;
          NotifyPropertyChanged ("ArtistKey");
        }
      }
    }

    #endregion


    [Obsolete ("Moq", true)]
    protected ArtistFromCollection () {}

    public ArtistFromCollection (ObjectKey key) : base (key)
    {
    }

    public ArtistFromCollection (JsonObject data) : base (data)
    {
    }

    /// <summary>
    /// Runs the full Artist copy first, then reads artistKey with the current key as the fallback.
    /// </summary>
    protected override void CopyData (JsonObject data)
    {
      base.CopyData (data);
      ArtistKey = data.GetKey (ArtistKey, "artistKey");
    }

    /// <summary>
    /// Makes root-key checks such as IsCompilationArtist use ArtistKey rather than this object's
    /// own key.
    /// </summary>
    public override ObjectKey RootObjectKey {
      get { return ArtistKey; }
    }

    static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;
    /// <summary>
    /// Layers ArtistKey on Artist's table, which already holds Source's entries, and caches the
    /// result in this class's own static field, so Artist's table never gains ArtistKey.
    /// </summary>
    public new static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties {
      get {
        return object_model_properties ?? (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty> (Artist.ObjectModelProperties) {
          { "ArtistKey", new ObjectModelReflectionProperty ("ArtistKey", typeof (ArtistFromCollection), typeof (ObjectKey),
            (o, v) => { ((ArtistFromCollection)o).ArtistKey = (ObjectKey)v; },
            (o) => { return ((ArtistFromCollection)o).ArtistKey; }, "artistKey") }
        });
      }
    }
  }
}
