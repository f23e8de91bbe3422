/*
 * Wraps a short string code that names a kind of catalog object, and maps that code to a model
 * type and back. The code is compared, hashed and converted to and from string like a value, with
 * null and empty treated as the same code. RealType switches on the code to get a CLR type, which
 * Is and the IsXxx properties test against. FromRealType goes the other way, and CreateObjectModel
 * builds a model instance for the code from either a key or JSON data.
 */
using System;

using Hyena;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// A value wrapper around one code string; it can be compared with other ObjectType values or
	/// directly with plain strings.
	/// </summary>
	public struct ObjectType : IEquatable<ObjectType>, IEquatable<string>, IComparable, IComparable<ObjectType>, IComparable<string>
	{
		/// <summary>
		/// Log tag passed to Hyena.Log by RealType, FromRealType and CreateObjectModel.
		/// </summary>
		const string TAG = "ObjectType";
		
		/// <summary>
		/// The raw code. It is null in default instances such as Empty, and the string conversion
		/// stores it as given, so it may also hold an unlisted code.
		/// </summary>
		private string value;
		
		/// <summary>
		/// Codes for the plain object kinds. RealType and CreateObjectModel switch on these exact
		/// strings, so changing a value changes which stored codes resolve.
		/// </summary>
		public const string Album = "a";
		public const string AlbumFromCollection = "al";
		public const string Artist = "r";
		public const string ArtistFromCollection = "rl";
		public const string Track = "t";
		public const string Playlist = "p";
		public const string User = "s";
		public const string Label = "l";

		/// <summary>
		/// Station codes; FromRealType also hands out ArtistStation's code for the base Station
		/// type.
		/// </summary>
		public const string LabelStation = "lr";
		public const string ArtistStation = "rr";
		public const string ArtistTopSongsStation = "tr";
		public const string HeavyRotationStation = "h";
		public const string HeavyRotationUserStation = "e";
		public const string UserCollectionStation = "c";
		public const string TasteProfileStation = "tp";
		public const string SongStation = "sr";
		public const string AutoplayStation = "ap";
		public const string GenreStation = "gr";
		public const string PlaylistStation = "pr";
		public const string AlbumStation = "ar";

		/// <summary>
		/// RealType and CreateObjectModel resolve these comment codes, but FromRealType has no
		/// branch for the comment types, so those types come back from it as null with a warning.
		/// </summary>
		public const string AlbumComment = "ac";
		public const string CollectionSetComment = "csc";
		public const string LabelComment = "lc";
		public const string PlaylistComment = "pc";
		public const string ArtistComment = "rc";
		public const string SimpleComment = "sc";
		public const string TrackComment = "tc";

		public const string Ad = "ad";
		public const string EditorialContentItem = "eci";
		public const string EditorialCollection = "edc";
		public const string Topic = "tpc";
		public const string LiveRadioStream = "lrs";
		public const string LimitedDownloads = "ld";
		public const string LiveEvent = "le";
		public const string SponsoredProfile = "sp";
		
		/// <summary>
		/// Holds a null value, so it equals any ObjectType or string that is null or empty.
		/// </summary>
		public static readonly ObjectType Empty = new ObjectType ();

		/// <summary>
		/// Treats null and "" as the same code, so (ObjectType)"" == Empty is true; all other
		/// strings must match exactly, character for character.
		/// </summary>
		private static bool Equals(string a, string b)
		{
			return string.Equals(a, b) || (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b));
		}

		/// <summary>
		/// Null and empty compare as equal. Otherwise string.Compare applies culture-sensitive
		/// ordering, and null sorts before any non-empty string.
		/// </summary>
		private static int Compare(string a, string b)
		{
			if(string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b)) {
				return 0;
			}
			return string.Compare(a, b);
		}
		
		/// <summary>
		/// Returns "" rather than null, unlike the implicit string conversion, which hands back the
		/// raw value.
		/// </summary>
		public override string ToString()
		{
			return value ?? String.Empty;
		}
		
		public bool Equals(ObjectType type)
		{
			return Equals(type.value, value);
		}
		
		public bool Equals(string type)
		{
			return Equals(type, value);
		}
		
		/// <summary>
		/// Accepts either a boxed ObjectType or a plain string; any other object, including null,
		/// is unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj is ObjectType) {
				return Equals(value, ((ObjectType)obj).value);
			} else if(obj is string) {
				return Equals(value, (string)obj);
			}
			return false;
		}
		
		public int CompareTo(string type)
		{
			return Compare(value, type);
		}
		
		public int CompareTo(ObjectType type)
		{
			return Compare(value, type.value);
		}
		
		/// <summary>
		/// Unlike Equals, this throws for any argument that is neither ObjectType nor string,
		/// including null.
		/// </summary>
		public int CompareTo(object obj)
		{
			if(obj is ObjectType) {
				return Compare(value, ((ObjectType)obj).value);
			} else if(obj is string) {
				return Compare(value, (string)obj);
			}
			throw new ArgumentException("Invalid CompareTo argument type");
		}
		
		/// <summary>
		/// A null value hashes to 0.
		/// </summary>
		public override int GetHashCode()
		{
			return value == null ? 0 : value.GetHashCode();
		}
		
		/// <summary>
		/// Compares codes, not resolved types, so "a" and "oa" are unequal even though both resolve
		/// to Album.
		/// </summary>
		public static bool operator == (ObjectType a, ObjectType b)
		{
			return Equals(a.value, b.value);
		}
		
		public static bool operator != (ObjectType a, ObjectType b)
		{
			return !Equals(a.value, b.value);
		}
		
		/// <summary>
		/// Can yield null, for example for Empty; use ToString when a non-null string is needed.
		/// </summary>
		public static implicit operator string(ObjectType type)
		{
			return type.value;
		}
		
		/// <summary>
		/// Wraps any string without checking it, so an unknown code only shows up later as a logged
		/// error from RealType or CreateObjectModel.
		/// </summary>
		public static implicit operator ObjectType(string type)
		{
			var type_struct = new ObjectType ();
			type_struct.value = type;
			return type_struct;
		}

		/// <summary>
		/// True when the code resolves to exactly the given type or to a subclass of it, so
		/// IsStation holds for any code whose model type derives from Station. An unknown or empty
		/// code gives false, after RealType has logged an error.
		/// </summary>
		public bool Is (Type type)
		{
			Type real_type = RealType;
			return real_type != null && (real_type == type || real_type.IsSubclassOf (type));
		}

		public bool IsAd {
			get { return Is (typeof (Ad)); }
		}

		public bool IsPlaylist {
			get { return Is (typeof (Playlist)); }
		}

		public bool IsAlbum {
			get { return Is (typeof (Album)); }
		}

		public bool IsAlbumFromCollection {
			get { return Is (typeof (AlbumFromCollection)); }
		}
		
		public bool IsArtist {
			get { return Is (typeof (Artist)); }
		}
		
		public bool IsTrack {
			get { return Is (typeof (Track)); }
		}

		public bool IsLabel {
			get { return Is (typeof (Label)); }
		}

		public bool IsUser {
			get { return Is (typeof (User)); }
		}

		public bool IsStation {
			get { return Is (typeof (Station)); }
		}

		public bool IsLiveStation
		{
			get { return Is (typeof (LiveRadioStream)); }
		}

		public bool IsLivEvent
		{
			get { return Is (typeof (LiveEvent)); }
		}
		
		public bool IsSource {
			get { return Is (typeof (Source)); }
		}

		public bool IsSponsoredProfile {
			get { return Is (typeof (SponsoredProfile)); }
		}
		
		/// <summary>
		/// Maps the code to its model type. "oa", "or", "ot" and "op" are accepted as alternates
		/// for the album, artist, track and playlist codes, and "sc" maps to the base Comment type.
		/// A null, empty or unlisted code logs an error and returns null, so every IsXxx test on
		/// Empty logs.
		/// </summary>
		public Type RealType {
			get { 
				switch (value) {
					case Album: case "oa": return typeof (Album);
					case AlbumFromCollection: return typeof (AlbumFromCollection);
					case Artist: case "or": return typeof (Artist);
					case ArtistFromCollection: return typeof (ArtistFromCollection);
					case Track: case "ot": return typeof (Track);
					case Label: return typeof (Label);
					case Playlist: case "op": return typeof (Playlist);
					case User: return typeof (User);
					case LabelStation: return typeof (LabelStation);
					case ArtistStation: return typeof (ArtistStation);
					case ArtistTopSongsStation: return typeof (ArtistTopSongsStation);
					case HeavyRotationStation: return typeof (HeavyRotationStation);
					case HeavyRotationUserStation: return typeof (HeavyRotationUserStation);
					case UserCollectionStation: return typeof (UserCollectionStation);
					case TasteProfileStation: return typeof (TasteProfileStation);
					case SongStation: return typeof (SongStation);
					case AutoplayStation: return typeof (AutoPlayStation);
					case GenreStation: return typeof (GenreStation);
					case PlaylistStation: return typeof (PlaylistStation);
					case AlbumStation: return typeof (AlbumStation);
					case AlbumComment: return typeof (AlbumComment);
					case CollectionSetComment: return typeof (CollectionSetComment);
					case LabelComment: return typeof (LabelComment);
					case PlaylistComment: return typeof (PlaylistComment);
					case ArtistComment: return typeof (ArtistComment);
					case SimpleComment: return typeof (Comment);
					case TrackComment: return typeof (TrackComment);
					case Ad: return typeof (Ad);
					case EditorialCollection: return typeof (EditorialCollection);
					case EditorialContentItem: return typeof (EditorialCollectionItem);
					case Topic: return typeof (Topic);
					case LiveRadioStream: return typeof (LiveRadioStream);
					case LimitedDownloads: return typeof (LimitedDownloads);
					case LiveEvent: return typeof (LiveEvent);
					case SponsoredProfile: return typeof (SponsoredProfile);
					default: Hyena.Log.Error (TAG, "Unrecognized type: " + value); return null;
				}
			}
		}
		
		/// <summary>
		/// The reverse of RealType, matched by exact type equality, so a subclass of a listed type
		/// is not found. Unmatched types return null, which converts to an ObjectType equal to
		/// Empty; hideWarning only suppresses the log line. Round trip example: "oa" gives RealType
		/// Album, and FromRealType(Album) gives "a", so alternate codes are normalized.
		/// </summary>
		public static ObjectType FromRealType (Type t, bool hideWarning = false)
		{
			if (t == typeof (Album)) { return Album; }
			if (t == typeof (AlbumFromCollection)) { return AlbumFromCollection; }
			if (t == typeof (Artist)) { return Artist; }
			if (t == typeof (ArtistFromCollection)) { return ArtistFromCollection; }
			if (t == typeof (Track)) { return Track; }
			if (t == typeof (Playlist)) { return Playlist; }
			if (t == typeof (User)) { return User; }
			if (t == typeof (Label)) { return Label; }

			if (t == typeof (LabelStation)) { return LabelStation; }
			if (t == typeof (ArtistStation)) { return ArtistStation; }
			if (t == typeof (ArtistTopSongsStation)) { return ArtistTopSongsStation; }
			if (t == typeof (HeavyRotationStation)) { return HeavyRotationStation; }
			if (t == typeof (HeavyRotationUserStation)) { return HeavyRotationUserStation; }
			if (t == typeof (UserCollectionStation)) { return UserCollectionStation; }
			if (t == typeof (TasteProfileStation)) { return TasteProfileStation; }
			if (t == typeof (SongStation)) { return SongStation; }
			if (t == typeof (AutoPlayStation)) { return AutoplayStation; }
			if (t == typeof (GenreStation)) { return GenreStation; }
			if (t == typeof (PlaylistStation)) { return PlaylistStation; }
			if (t == typeof (AlbumStation)) { return AlbumStation; }
			// The base Station type has no code of its own and gets ArtistStation's code, so
			// RealType of the result is ArtistStation, not Station.
			if (t == typeof (Station)) { return ArtistStation; }

			if (t == typeof (Ad)) { return Ad; }
			if (t == typeof (EditorialCollection)) { return EditorialCollection; }
			if (t == typeof (EditorialCollectionItem)) { return EditorialContentItem; }
			if (t == typeof (Topic)) { return Topic; }
			if (t == typeof (LiveRadioStream)) { return LiveRadioStream; }
			if (t == typeof (LimitedDownloads)) { return LimitedDownloads; }
			if (t == typeof (LiveEvent)) { return LiveEvent; }
			if (t == typeof (SponsoredProfile)) { return SponsoredProfile; }

			if (!hideWarning) {
				Hyena.Log.Warning(TAG, "FromRealType: unknown CLR type: {0}", t);
			}
			return null;
		}
		
		/// <summary>
		/// Builds the model for this code. With null initialData it calls the key-only constructor;
		/// otherwise it calls the JSON constructor, and key is not passed on. Alternate codes build
		/// the same types as in RealType. Unknown codes log an error and return null, so callers
		/// must check the result.
		/// </summary>
		public ObjectModel CreateObjectModel (Syroza.Data.ObjectKey key, Hyena.Json.JsonObject initialData)
		{
			switch (value) {
				case Album: case "oa": return initialData == null ? new Album (key) : new Album (initialData);
				case AlbumFromCollection: return initialData == null ? new AlbumFromCollection (key) : new AlbumFromCollection (initialData);
				case Artist: case "or": return initialData == null ? new Artist (key) : new Artist (initialData);
				case ArtistFromCollection: return initialData == null ? new ArtistFromCollection (key) : new ArtistFromCollection (initialData);
				case Track: case "ot": return initialData == null ? new Track (key) : new Track (initialData);
				case Playlist: case "op": return initialData == null ? new Playlist (key) : new Playlist (initialData);
				case Label: return initialData == null ? new Label (key) : new Label (initialData);
				case User: return initialData == null ? new User (key) : new User (initialData);
				case LabelStation: return initialData == null ? new LabelStation (key) : new LabelStation (initialData);
				case ArtistStation: return initialData == null ? new ArtistStation (key) : new ArtistStation (initialData);
				case ArtistTopSongsStation: return initialData == null ? new ArtistTopSongsStation (key) : new ArtistTopSongsStation (initialData);
				case HeavyRotationStation: return initialData == null ? new HeavyRotationStation (key) : new HeavyRotationStation (initialData);
				case HeavyRotationUserStation: return initialData == null ? new HeavyRotationUserStation (key) : new HeavyRotationUserStation (initialData);
				case UserCollectionStation: return initialData == null ? new UserCollectionStation (key) : new UserCollectionStation (initialData);
				case TasteProfileStation: return initialData == null ? new TasteProfileStation (key) : new TasteProfileStation (initialData);
				case SongStation: return initialData == null ? new SongStation (key) : new SongStation (initialData);
				case AutoplayStation: return initialData == null ? new AutoPlayStation (key) : new AutoPlayStation (initialData);
				case GenreStation: return initialData == null ? new GenreStation (key) : new GenreStation (initialData);
				case PlaylistStation: return initialData == null ? new PlaylistStation (key) : new PlaylistStation (initialData);
				case AlbumStation: return initialData == null ? new AlbumStation (key) : new AlbumStation (initialData);
				case AlbumComment: return initialData == null ? new AlbumComment (key) : new AlbumComment (initialData);
				case CollectionSetComment: return initialData == null ? new CollectionSetComment (key) : new CollectionSetComment (initialData);
				case LabelComment: return initialData == null ? new LabelComment (key) : new LabelComment (initialData);
				case PlaylistComment: return initialData == null ? new PlaylistComment (key) : new PlaylistComment (initialData);
				case ArtistComment: return initialData == null ? new ArtistComment (key) : new ArtistComment (initialData);
				case SimpleComment: return initialData == null ? new Comment (key) : new Comment (initialData);
				case TrackComment: return initialData == null ? new TrackComment (key) : new TrackComment (initialData);
				case Ad: return initialData == null ? new Ad (key) : new Ad (initialData);
				case EditorialCollection: return initialData == null ? new EditorialCollection (key) : new EditorialCollection (initialData);
				case EditorialContentItem: return initialData == null ? new EditorialCollectionItem (key) : new EditorialCollectionItem (initialData);
				case Topic: return initialData == null ? new Topic (key) : new Topic (initialData);
				case LiveRadioStream: return initialData == null ? new LiveRadioStream (key) : new LiveRadioStream (initialData);
				case LimitedDownloads: return initialData == null ? new LimitedDownloads (key) : new LimitedDownloads (initialData);
				case LiveEvent: return initialData == null ? new LiveEvent (key) : new LiveEvent (initialData);
				case SponsoredProfile: return initialData == null ? new SponsoredProfile (key) : new SponsoredProfile (initialData);
				default: Hyena.Log.Error (TAG, "Unrecognized type: " + value); return null;
			}
		}

	}
}
