/*
 * Holds an album's catalog data and keeps it in step with JSON payloads. CopyData reads the fields
 * from a JsonObject and hands each one to a property setter. Each setter raises a change
 * notification only when the value actually differs. Read-only properties derive values from the
 * stored fields: exclusivity from the badge list, the artist name to show, and whether a review is
 * empty. The offline checks ask the session's offline audio and sync engine about each track. A
 * static table extends the Source property table so these properties can be read and written by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena;
using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Data
{
	public class Album : Source
	{
		private Uri background_image_url;

		private string artist_twitter_name;
		private string artist_avatar_icon_uri_string;

		private Uri artist_avatar_icon_uri;

		private ObjectKey artist_key;
		private string artist_name;
		private DateTime release_date;
		private string display_date;
		private string copyright;

		private string label_name;
		private ObjectKey label_key;

		private bool is_compilation;
		private string badges;
		private string review;
		private string mini_review;

		public Album (ObjectKey key) : base (key)
		{
		}

		public Album (JsonObject data) : base (data)
		{
		}

		/// <summary>
		/// The true flag makes any direct call to this constructor a compile error, though it can
		/// still be reached through reflection.
		/// </summary>
		[Obsolete ("Moq", true)]
		protected Album () : base ()
		{
		}

		/// <summary>
		/// Base fields are copied first. Then each album field goes through its property setter, so
		/// listeners see a notification for every value that changes.
		/// </summary>
		protected override void CopyData (JsonObject data)
		{
			base.CopyData (data);
			ArtistName = data.GetValueOrFallback (ArtistName, "artist");
			ArtistKey = data.GetKey (ArtistKey, "artistKey");
			DisplayDate = data.GetValueOrFallback (DisplayDate, "displayDate");
			ReleaseDate = data.GetValueOrFallback (ReleaseDate, "releaseDate");
			IsCompilation = data.GetValueOrFallback (IsCompilation, "isCompilation");
			Copyright = data.GetValueOrFallback (Copyright, "copyright");
			LabelName = data.GetValueOrFallback (LabelName, "labelName");
			LabelKey = data.GetKey (LabelKey, "labelKey");
			Review = data.GetValueOrFallback (Review, "review");
			MiniReview = data.GetValueOrFallback (MiniReview, "miniReview");
			ArtistTwitterName = data.GetValueOrFallback (ArtistTwitterName, "artistTwitterName");
			ArtistAvatarIconUriString = data.GetValueOrFallback (ArtistAvatarIconUriString, "artistAvatarIcon");
			// Badges is reset before the lookup, so a payload without "badges" clears any earlier
			// list. The other fields are read through GetValueOrFallback, which is passed their
			// current value.
			Badges = null;
			JsonArray array;
			if (data.TryGetValue ("badges", out array))
			{
				// no GetValueOrFallback for this type of array
				Badges = String.Join<object> (",", array);
			}

			string url = String.Empty;
			// BackgroundImageUrl is only replaced when the key is present, so a payload without it
			// keeps the earlier value.
			if (data.TryGetValue ("backgroundImageUrl", out url))
			{
				BackgroundImageUrl = GetUri (url, false);
			}
		}

		public Uri BackgroundImageUrl
		{
			get
			{
				return background_image_url;
			}
			set
			{
				// Uri's != operator compares by value, so setting an equal Uri raises no
				// notification.
				if (background_image_url != value)
				{
					background_image_url = value;
					NotifyPropertyChanged ("BackgroundImageUrl");
				}
			}
		}
		public bool IsExclusive
		{
			get
			{
				// A null Badges is treated as empty. Matching is exact per comma-separated item
				// with no trimming: "a,b" contains "b", but "a, b" yields " b", which does not
				// match.
				return (Badges ?? string.Empty).Split (',').Contains (StringEnum.GetStringValue (BadgeType.Exclusive));
			}
		}

		public virtual string ArtistTwitterName
		{
			get
			{
				return artist_twitter_name;
			}
			set
			{
				if (value != artist_twitter_name)
				{
					artist_twitter_name = value;
					NotifyPropertyChanged ("ArtistTwitterName");
				}
			}
		}

		public virtual string ArtistDisplayName
		{
			get
			{
				// For compilations the localized various-artists label replaces ArtistName,
				// whatever ArtistName holds.
				return IsCompilation ? SelbevioCatalog.VariousArtists : ArtistName;
			}
		}

		public virtual string ArtistAvatarIconUriString
		{
			get
			{
				return artist_avatar_icon_uri_string;
			}
			set
			{
				if (value != artist_avatar_icon_uri_string)
				{
					artist_avatar_icon_uri_string = value;
					// Clearing the cached Uri makes the ArtistAvatarIconUri getter rebuild it from
					// the new string on its next read. The notification names the Uri property,
					// not the string one.
					artist_avatar_icon_uri = null;
					NotifyPropertyChanged ("ArtistAvatarIconUri");
				}
			}
		}

		public Uri ArtistAvatarIconUri
		{
			get
			{
				// The Uri is built lazily and cached. If GetUri returns null, it is rebuilt on
				// every read.
				return artist_avatar_icon_uri ?? (artist_avatar_icon_uri = GetUri (ArtistAvatarIconUriString, true));
			}
			set
			{
				if (artist_avatar_icon_uri != value)
				{
					// The value must be non-null, because its OriginalString is read first. Both
					// backing fields are written directly, so exactly one notification is raised.
					artist_avatar_icon_uri_string = value.OriginalString;
					artist_avatar_icon_uri = value;
					NotifyPropertyChanged ("ArtistAvatarIconUri");
				}
			}
		}

		public override bool IsInFavorites
		{
			get
			{
				// With no current user or no collection, this reports false instead of asking the
				// collection.
				return Session.CurrentUser != null
					&& Session.CurrentUser.Collection != null
					? Session.CurrentUser.Collection.IsInFavorites (this)
					: false;
			}
		}

		public override bool IsFullyInFavorites
		{
			get
			{
				return Session.CurrentUser != null
					&& Session.CurrentUser.Collection != null
					? Session.CurrentUser.Collection.IsFullyInFavorites (this)
					: false;
			}
		}

		public override bool IsFullySetAvailableOffline
		{
			get
			{
				// The checks run in order: fully offline-playable, then loaded tracks, then bare
				// track keys, then the base class.
				if (IsFullyOfflinePlayable)
				{
					return true;
				}
				else if (HasLoadedTracks)
				{
					// full album is in the app
					bool inspected_any_streaming_track = false;
					foreach (Track track in Tracks)
					{
						// Tracks that cannot stream are skipped. They are never synced, so they do
						// not decide offline availability.
						if (!track.CanStream)
							continue;

						// Each streaming track must already be playable offline or be scheduled by
						// the sync engine. The first track that is neither ends the check with
						// false.
						inspected_any_streaming_track = true;
						if (!track.IsFullyOfflinePlayable
						    && !Session.OfflineSync.SyncEngine.WillSyncKey (track.ObjectKey))
						{
							return false;
						}
					}

					// If we're here, all the streaming tracks are in the app
					// and thus we consider this album to be available offline
					// (all non-streaming tracks will not be synced or 
					// available offline, so we don't care if they exist)
					return inspected_any_streaming_track;
				}
				else if (TrackKeys != null && TrackKeys.Length > 0)
				{
					// album doesn't have tracks loaded but track keys
					// are set
					foreach (var track_key in TrackKeys)
					{
						// Without loaded tracks, each key must either pass CanStreamTrack or be
						// scheduled for sync. Unlike the loaded branch, no key is skipped. For
						// keys k1, k2, k3 where k2 passes neither check, the loop returns false at
						// k2.
						bool can_stream = Session.OfflineAudio.CanStreamTrack (track_key);
						bool sync_engine_will_sync = Session.OfflineSync.SyncEngine.WillSyncKey (track_key);
						if (!can_stream && !sync_engine_will_sync)
							return false;
					}

					// Every key passed one of the two checks, so the set counts as available
					// offline.
					return true;
				}
				else
				{
					// Reached when there are no loaded tracks and TrackKeys is null or empty.
					return base.IsFullySetAvailableOffline;
				}
			}
		}

		/// <summary>
		/// The attribute's name matches the JSON key that CopyData reads and the key recorded in
		/// the reflection table.
		/// </summary>
		[SelbevioField ("artistKey")]
		public virtual ObjectKey ArtistKey
		{
			get
			{
				return artist_key;
			}
			set
			{
				if (value != artist_key)
				{
					artist_key = value;
					NotifyPropertyChanged ("ArtistKey");
				}
			}
		}
		[SelbevioField ("artist")]
		public virtual string ArtistName
		{
			get
			{
				return artist_name;
			}
			set
			{
				if (value != artist_name)
				{
					artist_name = value;
					NotifyPropertyChanged ("ArtistName");
				}
			}
		}
		[SelbevioField ("releaseDate")]
		public virtual DateTime ReleaseDate
		{
			get
			{
				return release_date;
			}
			set
			{
				if (value != release_date)
				{
					release_date = value;
					NotifyPropertyChanged ("ReleaseDate");
				}
			}
		}
		[SelbevioField ("displayDate")]
		public virtual string DisplayDate
		{
			get
			{
				return display_date;
			}
			set
			{
				if (value != display_date)
				{
					display_date = value;
					NotifyPropertyChanged ("DisplayDate");
				}
			}
		}
		[SelbevioField ("copyright")]
		public virtual string Copyright
		{
			get
			{
				return copyright;
			}
			set
			{
				if (value != copyright)
				{
					copyright = value;
					NotifyPropertyChanged ("Copyright");
				}
			}
		}
		[SelbevioField ("labelName")]
		public virtual string LabelName
		{
			get
			{
				return label_name;
			}
			set
			{
				if (value != label_name)
				{
					label_name = value;
					NotifyPropertyChanged ("LabelName");
				}
			}
		}
		[SelbevioField ("labelKey")]
		public virtual ObjectKey LabelKey
		{
			get
			{
				return label_key;
			}
			set
			{
				if (value != label_key)
				{
					label_key = value;
					NotifyPropertyChanged ("LabelKey");
				}
			}
		}
		[SelbevioField ("isCompilation")]
		public virtual bool IsCompilation
		{
			get
			{
				return is_compilation;
			}
			set
			{
				if (value != is_compilation)
				{
					is_compilation = value;
					NotifyPropertyChanged ("IsCompilation");
				}
			}
		}
		[SelbevioField ("badges")]
		public virtual string Badges
		{
			get
			{
				return badges;
			}
			set
			{
				if (value != badges)
				{
					badges = value;
					NotifyPropertyChanged ("Badges");
				}
			}
		}
		[SelbevioField ("review")]
		public virtual string Review
		{
			get
			{
				return review;
			}
			set
			{
				if (value != review)
				{
					review = value;
					NotifyPropertyChanged ("Review");
				}
			}
		}

		public bool IsMiniReviewEmpty
		{
			get
			{
				// Uses the same emptiness rule as IsReviewEmpty, through IsEmpty.
				return IsEmpty (MiniReview);
			}
		}

		public bool IsReviewEmpty
		{
			get
			{
				return IsEmpty (Review);
			}
		}

		/// <summary>
		/// Null, "" and a bare empty paragraph "&lt;p&gt;&lt;/p&gt;" count as empty. Markup with
		/// any content, such as "&lt;p&gt; &lt;/p&gt;", does not.
		/// </summary>
		static bool IsEmpty (string review)
		{
			return String.IsNullOrEmpty (review)
				|| review == "<p></p>";
		}

		[SelbevioField ("miniReview")]
		public virtual string MiniReview
		{
			get
			{
				return mini_review;
			}
			set
			{
				if (value != mini_review)
				{
					mini_review = value;
					NotifyPropertyChanged ("MiniReview");
				}
			}
		}

		#region ObjectModel IObjectModelWithReflectionProperties Members

		/// <summary>
		/// The new modifier hides Source's table. The table is built on first access and then
		/// reused.
		/// </summary>
		private new static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;
		public static new Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties
		{
			get
			{
				// Source's entries are copied first and the album entries added after them. Each
				// entry holds the property name, declaring type, value type, a setter and a getter
				// that cast through Album, and the JSON key. Setting through an entry uses the
				// real property setter, so notifications still fire. A value of the wrong type
				// throws InvalidCastException in the setter delegate.
				return object_model_properties ?? (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty> (Source.ObjectModelProperties) {
					{ "ArtistKey", new ObjectModelReflectionProperty ("ArtistKey", typeof(Album), typeof(ObjectKey), delegate (ObjectModel o, object v) { ((Album)o).ArtistKey = (ObjectKey)v; }, delegate (ObjectModel o) { return ((Album)o).ArtistKey; }, "artistKey") },
					{ "ArtistName", new ObjectModelReflectionProperty ("ArtistName", typeof(Album), typeof(string), delegate (ObjectModel o, object v) { ((Album)o).ArtistName = (string)v; }, delegate (ObjectModel o) { return ((Album)o).ArtistName; }, "artist") },
					{ "ReleaseDate", new ObjectModelReflectionProperty ("ReleaseDate", typeof(Album), typeof(DateTime), delegate (ObjectModel o, object v) { ((Album)o).ReleaseDate = (DateTime)v; }, delegate (ObjectModel o) { return ((Album)o).ReleaseDate; }, "releaseDate") },
					{ "DisplayDate", new ObjectModelReflectionProperty ("DisplayDate", typeof(Album), typeof(string), delegate (ObjectModel o, object v) { ((Album)o).DisplayDate = (string)v; }, delegate (ObjectModel o) { return ((Album)o).DisplayDate; }, "displayDate") },
					{ "Copyright", new ObjectModelReflectionProperty ("Copyright", typeof(Album), typeof(string), delegate (ObjectModel o, object v) { ((Album)o).Copyright = (string)v; }, delegate (ObjectModel o) { return ((Album)o).Copyright; }, "copyright") },
					{ "LabelName", new ObjectModelReflectionProperty ("LabelName", typeof(Album), typeof(string), delegate (ObjectModel o, object v) { ((Album)o).LabelName = (string)v; }, delegate (ObjectModel o) { return ((Album)o).LabelName; }, "labelName") },
					{ "LabelKey", new ObjectModelReflectionProperty ("LabelKey", typeof(Album), typeof(ObjectKey), delegate (ObjectModel o, object v) { ((Album)o).LabelKey = (ObjectKey)v; }, delegate (ObjectModel o) { return ((Album)o).LabelKey; }, "labelKey") },
					{ "IsCompilation", new ObjectModelReflectionProperty ("IsCompilation", typeof(Album), typeof(bool), delegate (ObjectModel o, object v) { ((Album)o).IsCompilation = (bool)v; }, delegate (ObjectModel o) { return ((Album)o).IsCompilation; }, "isCompilation") },
					{ "Badges", new ObjectModelReflectionProperty ("Badges", typeof(Album), typeof(string), delegate (ObjectModel o, object v) { ((Album)o).Badges = (string)v; }, delegate (ObjectModel o) { return ((Album)o).Badges; }, "badges") },
					{ "Review", new ObjectModelReflectionProperty ("Review", typeof(Album), typeof(string), delegate (ObjectModel o, object v) { ((Album)o).Review = (string)v; }, delegate (ObjectModel o) { return ((Album)o).Review; }, "review") },
					{ "MiniReview", new ObjectModelReflectionProperty ("MiniReview", typeof(Album), typeof(string), delegate (ObjectModel o, object v) { ((Album)o).MiniReview = (string)v; }, delegate (ObjectModel o) { return ((Album)o).MiniReview; }, "miniReview") },
				});
			}
		}

		#endregion
	}
}
