/*
 * Wraps the remote API's "get", playlist, station, collection and catalog methods as typed calls
 * on the service. Nearly every method follows one path: map optional enum arguments to the
 * lowercase or camelCase strings the API expects, merge the caller's extras with the service-wide
 * and per-method defaults through GetExtras, pack everything into a parameter list with QP, and
 * hand it to one of the shared Invoke helpers with the caller's callback. Methods returning a list
 * model or list hand back the object those helpers return. The batch Get<T> fills its own
 * collection and reports through a result object.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Collections.Generic;

using Hyena;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Data;
using Hyena.Json;
using Hyena.Net;
using Hyena.Net.OAuth;

namespace Syroza.Selbevio.Net {
	public abstract partial class SelbevioService : OAuthWebService {

		#region Batch fetching helpers

		/// <summary>
		/// Builds the collection it returns and lets InvokeCore fill it, so callers can hold the
		/// returned object and use the callback to learn when it is filled. The first delegate
		/// reads the response as a JSON object keyed by each key's string form. It adds a model for
		/// every key found, in the order of keys, and silently skips keys absent from the response.
		/// For keys A,B,C with only A and C in the reply, the collection holds A then C. The second
		/// delegate runs with a flag saying whether the first one ran.
		/// </summary>
		public ListModel<T> Get<T> (IEnumerable<ObjectKey> keys, string extras = null, SelbevioResultCallback<ListModel<T>> callback = null) where T : ObjectModel {
			ListModel<T> collection = new ListModel<T> ();

			// The result object is shared by both delegates: the populate step stores the
			// collection in it, and the completion step passes it to the callback.
			var result = new SelbevioResult<ListModel<T>> ();
			extras = GetExtras (extras);
			// The keys sequence is enumerated here and again inside the delegates, so it must
			// yield the same keys each time it is walked.
			InvokeCore ("get", QP ("keys", StringExtensions.Join (keys, ","), "extras", extras), result,
				false, false,
				delegate (object o) {
					var json = (JsonObject)o;
					foreach (var key in keys) {
						object obj;
						if (json.TryGetValue ((string)key, out obj)) {
							// A present entry is cast straight to JsonObject, so a non-object
							// value under a requested key throws an InvalidCastException.
							collection.Add (ModelFactory.Load<T>((JsonObject)obj));
						}
					}
					// Marks loading finished with success only after every found key has been
					// added, so listeners never see a partly filled list reported as complete.
					collection.DoneLoading (true);
					result.Result = collection;
				}, delegate (bool populateInvoked) {
					// When populate never ran, the collection is closed as failed and every
					// requested key is reported to ModelFactory.LoadFailed, not just the ones that
					// would have been missing.
					if (!populateInvoked) {
						collection.DoneLoading (false);
						foreach (var key in keys) {
							ModelFactory.LoadFailed(key);
						}
					}
					// The callback is optional and fires on both success and failure paths, after
					// the collection's loading state has been set.
					if (callback != null) {
						callback (result);
					}
				});

			// Returned immediately with whatever the populate delegate has added so far.
			return collection;
		}

		/// <summary>
		/// Forwards a key prefix to the shared cache's Remove; which entries match is decided by
		/// that cache.
		/// </summary>
		public void RemoveCacheItems (string keyPrefix) {
			cache.Remove (keyPrefix);
		}

		public void ClearCacheItems () {
			cache.Clear ();
		}

		/// <summary>
		/// Always merged first by GetExtras; a subclass that returns null or empty drops it from
		/// every request.
		/// </summary>
		protected virtual string GlobalExtras {
			get { return "*.MOBILE"; }
		}

		/// <summary>
		/// Joins the global extras, the method default and the caller's override with commas, in
		/// that order, skipping null or empty parts. With the default GlobalExtras, no method
		/// default and an override of "tracks", the loop gives "*.MOBILE,tracks," and the trim
		/// below gives "*.MOBILE,tracks". Repeated values are not removed.
		/// </summary>
		protected string GetExtras (string @override, string methodDefault = null) {
			string extras = String.Empty;
			foreach (var extra in new string [] { GlobalExtras, methodDefault, @override }) {
				if (!String.IsNullOrEmpty (extra)) {
					extras += extra + ",";
				}
			}
			// Each kept part adds a trailing comma, so exactly one is stripped here.
			if (extras.EndsWith (",")) {
				extras = extras.Substring (0, extras.Length-1);
			}

			// Whitespace-only parts pass the IsNullOrEmpty test above, so this catches a result
			// such as " " and turns it into null, like an all-empty result. A null "extras" value
			// is then what QP receives.
			if (String.IsNullOrWhiteSpace (extras)) {
				return null;
			}
			return extras;
		}

		#endregion

		#region Core

		/// <summary>
		/// Same "get" call as the generic batch helper, but it also sends an options value and
		/// delegates both parsing and completion to InvokeGetObjects.
		/// </summary>
		public virtual ListModel<ObjectModel> Get (SelbevioResultCallback<ListModel<ObjectModel>> callback, IEnumerable<ObjectKey> keys, string options = null, string extras = null) {
			extras = GetExtras (extras);
			return InvokeGetObjects ("get", QP (true, "keys", StringExtensions.Join (keys, ","), "options", options, "extras", extras), callback);
		}

		public virtual void GetObjectFromShortCode (SelbevioResultCallback<ObjectModel> callback, string short_code, string extras = null) {
			extras = GetExtras (extras);
			Invoke<ObjectModel> ("getObjectFromShortCode", QP (true, "short_code", short_code, "extras", extras), callback, false, null);
		}

		public virtual void GetObjectFromUrl (SelbevioResultCallback<ObjectModel> callback, string url, string extras = null) {
			extras = GetExtras (extras);
			Invoke<ObjectModel> ("getObjectFromUrl", QP (true, "url", url, "extras", extras), callback, false, null);
		}

		#endregion

		#region Playlists

		/// <summary>
		/// A null duplicateHandling sends a null value, leaving the choice to the API; any defined
		/// value is mapped to its wire string.
		/// </summary>
		public virtual void AddToPlaylist (SelbevioResultCallback<Playlist> callback, ObjectKey playlist, IEnumerable<ObjectKey> tracks, AddToPlaylist_DuplicateHandling? duplicateHandling = null, string extras = null) {
			string handlingValue = null;
			if (duplicateHandling.HasValue) {
				switch (duplicateHandling.Value) {
				case AddToPlaylist_DuplicateHandling.Ignore:
					handlingValue = "ignore";
					break;
				case AddToPlaylist_DuplicateHandling.Allow:
					handlingValue = "allow";
					break;
				case AddToPlaylist_DuplicateHandling.Error:
					handlingValue = "error";
					break;
				default:
					// Reached only for a value cast into the enum that has no case here; it throws
					// before any request is made.
					throw new ArgumentException ("duplicateHandling", "invalid value: " + duplicateHandling.ToString ());
				}
			}
			extras = GetExtras (extras);
			Invoke<Playlist> ("addToPlaylist", QP (true, "playlist", playlist, "tracks", StringExtensions.Join (tracks, ","), "duplicateHandling", handlingValue, "extras", extras), callback, false, null);
		}

		/// <summary>
		/// collaborationMode is passed through as a raw int, and isPublished as a nullable bool,
		/// with no checking on this side.
		/// </summary>
		public virtual void CreatePlaylist (SelbevioResultCallback<Playlist> callback, string name, string description, IEnumerable<ObjectKey> tracks, int? collaborationMode = null, bool? isPublished = null, string extras = null) {
			extras = GetExtras (extras);
			Invoke<Playlist> ("createPlaylist", QP (true, "name", name, "description", description, "tracks", StringExtensions.Join (tracks, ","), "collaborationMode", collaborationMode, "isPublished", isPublished, "extras", extras), callback, false, null);
		}

		public virtual void DeletePlaylist (SelbevioResultCallback<bool> callback, ObjectKey playlist) {
			Invoke ("deletePlaylist", QP (true, "playlist", playlist), callback, false, null);
		}

		/// <summary>
		/// Playlists come back grouped, so this goes through InvokeGetPlaylists rather than the
		/// generic Invoke.
		/// </summary>
		public virtual List<PlaylistGroup> GetPlaylists (SelbevioResultCallback<List<PlaylistGroup>> callback, ObjectKey? user = null, bool? ordered_list = null, string extras = null) {
			extras = GetExtras (extras);
			return InvokeGetPlaylists ("getPlaylists", QP (true, "user", user, "ordered_list", ordered_list, "extras", extras), callback);
		}

		/// <summary>
		/// Maps both optional enums to wire strings, then routes through InvokeCached, which
		/// receives useCache. Paging is left to start and count as given.
		/// </summary>
		public virtual ListModel<Playlist> GetUserPlaylists (SelbevioResultCallback<ListModel<Playlist>> callback, ObjectKey user, GetUserPlaylists_Kind? kind = null, GetUserPlaylists_Sort? sort = null, int? start = null, int? count = null, string extras = null, bool useCache = false) {
			string kindValue = null;
			if (kind.HasValue) {
				switch (kind.Value) {
				case GetUserPlaylists_Kind.Favorites:
					// Favorites uses the shared SetType_Favorites constant rather than a literal,
					// unlike the other kinds.
					kindValue = SetType_Favorites;
					break;
				case GetUserPlaylists_Kind.Subscribed:
					kindValue = "subscribed";
					break;
				case GetUserPlaylists_Kind.Collab:
					kindValue = "collab";
					break;
				case GetUserPlaylists_Kind.Owned:
					kindValue = "owned";
					break;
				default:
					throw new ArgumentException ("kind", "invalid value: " + kind.ToString ());
				}
			}
			string sortValue = null;
			if (sort.HasValue) {
				switch (sort.Value) {
				case GetUserPlaylists_Sort.Name:
					sortValue = "name";
					break;
				case GetUserPlaylists_Sort.LastUpdated:
					sortValue = "lastUpdated";
					break;
				default:
					throw new ArgumentException ("sort", "invalid value: " + sort.ToString ());
				}
			}
			extras = GetExtras (extras);
			// Unlike most list calls here, the caching helper is used and receives useCache.
			return InvokeCached<Playlist> ("getUserPlaylists", QP (true, "user", user, "kind", kindValue, "sort", sortValue, "start", start, "count", count, "extras", extras), callback, useCache, false);
		}

		/// <summary>
		/// Sends the index and count together with the track keys; this method does not check that
		/// they agree.
		/// </summary>
		public virtual void RemoveFromPlaylist (SelbevioResultCallback<Playlist> callback, ObjectKey playlist, int index, int count, IEnumerable<ObjectKey> tracks, string extras = null) {
			extras = GetExtras (extras);
			Invoke<Playlist> ("removeFromPlaylist", QP (true, "playlist", playlist, "index", index, "count", count, "tracks", StringExtensions.Join (tracks, ","), "extras", extras), callback, false, null);
		}

		public virtual void SetPlaylistCollaborating (SelbevioResultCallback<bool> callback, ObjectKey playlist, bool collaborating) {
			Invoke ("setPlaylistCollaborating", QP (true, "playlist", playlist, "collaborating", collaborating), callback, false, null);
		}

		public virtual void SetPlaylistCollaborationMode (SelbevioResultCallback<bool> callback, ObjectKey playlist, int mode) {
			Invoke ("setPlaylistCollaborationMode", QP (true, "playlist", playlist, "mode", mode), callback, false, null);
		}

		public virtual void SetPlaylistFields (SelbevioResultCallback<bool> callback, ObjectKey playlist, string name = null, string description = null) {
			// Unlike the other calls in this file, this passes false as QP's leading flag and
			// sends no extras.
			Invoke ("setPlaylistFields", QP (false, "playlist", playlist, "name", name, "description", description), callback, false, null);
		}

		/// <summary>
		/// The tracks list is sent as the playlist's new order, joined with commas in enumeration
		/// order.
		/// </summary>
		public virtual void SetPlaylistOrder (SelbevioResultCallback<Playlist> callback, ObjectKey playlist, IEnumerable<ObjectKey> tracks, string extras = null) {
			extras = GetExtras (extras);
			Invoke<Playlist> ("setPlaylistOrder", QP (true, "playlist", playlist, "tracks", StringExtensions.Join (tracks, ","), "extras", extras), callback, false, null);
		}

		#endregion

		#region Stations

		/// <summary>
		/// Several artist keys can be banned in one call; they travel as a single comma-joined
		/// parameter.
		/// </summary>
		public virtual void BanArtist (SelbevioResultCallback<bool> callback, IEnumerable<ObjectKey> artist_key) {
			Invoke ("banArtist", QP (true, "artist_key", StringExtensions.Join (artist_key, ",")), callback, false, null);
		}

		public virtual ListModel<ObjectModel> GetRelatedStations (SelbevioResultCallback<ListModel<ObjectModel>> callback, ObjectKey station, int? start = null, int? count = null, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<ObjectModel> ("getRelatedStations", QP (true, "station", station, "start", start, "count", count, "extras", extras), callback, false, null);
		}

		/// <summary>
		/// The types filter is joined like the key lists, and count passes through unchanged.
		/// </summary>
		public virtual ListModel<ObjectModel> StationsSearchSuggestions (SelbevioResultCallback<ListModel<ObjectModel>> callback, string query, IEnumerable<string> types = null, int? count = null, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<ObjectModel> ("stationsSearchSuggestions", QP (true, "query", query, "types", StringExtensions.Join (types, ","), "count", count, "extras", extras), callback, false, null);
		}

		/// <summary>
		/// preset is sent as a raw int with no mapping or range check here.
		/// </summary>
		public virtual void SteerStation (SelbevioResultCallback<bool> callback, ObjectKey station_key, int preset) {
			Invoke ("steerStation", QP (true, "station_key", station_key, "preset", preset), callback, false, null);
		}

		public virtual void UnbanArtist (SelbevioResultCallback<bool> callback, IEnumerable<ObjectKey> artist_key) {
			Invoke ("unbanArtist", QP (true, "artist_key", StringExtensions.Join (artist_key, ",")), callback, false, null);
		}

		#endregion

		#region Collection

		/// <summary>
		/// All keys go in one request, so a single callback covers the whole batch.
		/// </summary>
		public virtual void AddToCollection (SelbevioResultCallback<bool> callback, IEnumerable<ObjectKey> keys) {
			Invoke ("addToCollection", QP (true, "keys", StringExtensions.Join (keys, ",")), callback, false, null);
		}

		/// <summary>
		/// Both sort values are mapped inline; an unmapped value throws before the request is
		/// built.
		/// </summary>
		public virtual ListModel<Album> GetAlbumsForArtistInCollection (SelbevioResultCallback<ListModel<Album>> callback, ObjectKey artist, ObjectKey? user = null, GetAlbumsForArtistInCollection_Sort? sort = null, string extras = null) {
			string sortValue = null;
			if (sort.HasValue) {
				switch (sort.Value) {
				case GetAlbumsForArtistInCollection_Sort.ReleaseDate:
					sortValue = "releaseDate";
					break;
				case GetAlbumsForArtistInCollection_Sort.Name:
					sortValue = "name";
					break;
				default:
					throw new ArgumentException ("sort", "invalid value: " + sort.ToString ());
				}
			}
			extras = GetExtras (extras);
			return Invoke<Album> ("getAlbumsForArtistInCollection", QP (true, "artist", artist, "user", user, "sort", sortValue, "extras", extras), callback, false, null);
		}

		/// <summary>
		/// Albums can be filtered by user, artist and a text query and paged with start and count;
		/// every unset argument is passed as null.
		/// </summary>
		public virtual ListModel<Album> GetAlbumsInCollection (SelbevioResultCallback<ListModel<Album>> callback, ObjectKey? user = null, int? start = null, int? count = null, GetAlbumsInCollection_Sort? sort = null, string query = null, ObjectKey? artist = null, string extras = null) {
			string sortValue = null;
			if (sort.HasValue) {
				switch (sort.Value) {
				case GetAlbumsInCollection_Sort.PlayCount:
					sortValue = "playCount";
					break;
				case GetAlbumsInCollection_Sort.DateAdded:
					sortValue = "dateAdded";
					break;
				case GetAlbumsInCollection_Sort.Name:
					sortValue = "name";
					break;
				case GetAlbumsInCollection_Sort.Artist:
					sortValue = "artist";
					break;
				default:
					throw new ArgumentException ("sort", "invalid value: " + sort.ToString ());
				}
			}
			extras = GetExtras (extras);
			return Invoke<Album> ("getAlbumsInCollection", QP (true, "user", user, "start", start, "count", count, "sort", sortValue, "query", query, "artist", artist, "extras", extras), callback, false, null);
		}

		/// <summary>
		/// The only collection listing here that routes through InvokeCached, so useCache matters
		/// for artists but not for albums or tracks.
		/// </summary>
		public virtual ListModel<Artist> GetArtistsInCollection (SelbevioResultCallback<ListModel<Artist>> callback, ObjectKey? user = null, int? start = null, int? count = null, GetArtistsInCollection_Sort? sort = null, string query = null, string extras = null, bool useCache = false) {
			string sortValue = null;
			if (sort.HasValue) {
				switch (sort.Value) {
				case GetArtistsInCollection_Sort.PlayCount:
					sortValue = "playCount";
					break;
				case GetArtistsInCollection_Sort.Name:
					sortValue = "name";
					break;
				default:
					throw new ArgumentException ("sort", "invalid value: " + sort.ToString ());
				}
			}
			extras = GetExtras (extras);
			return InvokeCached<Artist> ("getArtistsInCollection", QP (true, "user", user, "start", start, "count", count, "sort", sortValue, "query", query, "extras", extras), callback, useCache, false);
		}

		/// <summary>
		/// Returns plain keys rather than models, which is why it uses InvokeGetCollectionAlbumKeys
		/// and sends no extras.
		/// </summary>
		public virtual List<ObjectKey> GetCollectionAlbumKeys (SelbevioResultCallback<List<ObjectKey>> callback, IEnumerable<ObjectKey> keys) {
			return InvokeGetCollectionAlbumKeys ("getCollectionAlbumKeys", QP (true, "keys", StringExtensions.Join (keys, ",")), callback);
		}

		public virtual ListModel<ObjectModel> GetOfflineTracks (SelbevioResultCallback<ListModel<ObjectModel>> callback, int? start = null, int? count = null, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<ObjectModel> ("getOfflineTracks", QP (true, "start", start, "count", count, "extras", extras), callback, false, null);
		}

		/// <summary>
		/// user is optional, and when null it is passed to QP as null like the other unset
		/// arguments.
		/// </summary>
		public virtual ListModel<Track> GetTracksForAlbumInCollection (SelbevioResultCallback<ListModel<Track>> callback, ObjectKey album, ObjectKey? user = null, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<Track> ("getTracksForAlbumInCollection", QP (true, "album", album, "user", user, "extras", extras), callback, false, null);
		}

		public virtual ListModel<Track> GetTracksForArtistInCollection (SelbevioResultCallback<ListModel<Track>> callback, ObjectKey artist, ObjectKey? user = null, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<Track> ("getTracksForArtistInCollection", QP (true, "artist", artist, "user", user, "extras", extras), callback, false, null);
		}

		/// <summary>
		/// This listing supports the widest set of sort orders in this file, five in all, each
		/// mapped to its wire string below.
		/// </summary>
		public virtual ListModel<Track> GetTracksInCollection (SelbevioResultCallback<ListModel<Track>> callback, ObjectKey? user = null, int? start = null, int? count = null, GetTracksInCollection_Sort? sort = null, string query = null, ObjectKey? artist = null, string extras = null) {
			string sortValue = null;
			if (sort.HasValue) {
				switch (sort.Value) {
				case GetTracksInCollection_Sort.Album:
					sortValue = "album";
					break;
				case GetTracksInCollection_Sort.PlayCount:
					sortValue = "playCount";
					break;
				case GetTracksInCollection_Sort.DateAdded:
					sortValue = "dateAdded";
					break;
				case GetTracksInCollection_Sort.Name:
					sortValue = "name";
					break;
				case GetTracksInCollection_Sort.Artist:
					sortValue = "artist";
					break;
				default:
					throw new ArgumentException ("sort", "invalid value: " + sort.ToString ());
				}
			}
			extras = GetExtras (extras);
			return Invoke<Track> ("getTracksInCollection", QP (true, "user", user, "start", start, "count", count, "sort", sortValue, "query", query, "artist", artist, "extras", extras), callback, false, null);
		}

		public virtual void RemoveFromCollection (SelbevioResultCallback<bool> callback, IEnumerable<ObjectKey> keys) {
			Invoke ("removeFromCollection", QP (true, "keys", StringExtensions.Join (keys, ",")), callback, false, null);
		}

		/// <summary>
		/// The same call covers both directions; offline chooses whether the keys are being made
		/// available offline or removed from that state.
		/// </summary>
		public virtual void SetAvailableOffline (SelbevioResultCallback<bool> callback, IEnumerable<ObjectKey> keys, bool offline) {
			Invoke ("setAvailableOffline", QP (true, "keys", StringExtensions.Join (keys, ","), "offline", offline), callback, false, null);
		}

		#endregion

		#region Catalog

		/// <summary>
		/// upc is sent as given, and the reply is parsed as a list of albums.
		/// </summary>
		public virtual ListModel<Album> GetAlbumsByUPC (SelbevioResultCallback<ListModel<Album>> callback, string upc, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<Album> ("getAlbumsByUPC", QP (true, "upc", upc, "extras", extras), callback, false, null);
		}

		/// <summary>
		/// Two overloads share this endpoint and differ only in the element type the reply is
		/// parsed into; the callback's type picks the overload.
		/// </summary>
		public virtual ListModel<Album> GetAlbumsForArtist (SelbevioResultCallback<ListModel<Album>> callback, ObjectKey artist, bool? featuring = null, int? start = null, int? count = null, GetAlbumsForArtist_Sort? sort = null, string query = null, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<Album> ("getAlbumsForArtist", QP (true, "artist", artist, "featuring", featuring, "start", start, "count", count, "sort", AlbumsForArtistSortValue (sort), "query", query, "extras", extras), callback, false, null);
		}

		public virtual ListModel<Source> GetAlbumsForArtist (SelbevioResultCallback<ListModel<Source>> callback, ObjectKey artist, bool? featuring = null, int? start = null, int? count = null, GetAlbumsForArtist_Sort? sort = null, string query = null, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<Source> ("getAlbumsForArtist", QP (true, "artist", artist, "featuring", featuring, "start", start, "count", count, "sort", AlbumsForArtistSortValue (sort), "query", query, "extras", extras), callback, false, null);
		}

		/// <summary>
		/// Shared by both GetAlbumsForArtist overloads so their sort strings stay identical; null
		/// means no sort parameter.
		/// </summary>
		private static string AlbumsForArtistSortValue (GetAlbumsForArtist_Sort? sort) {
			if (!sort.HasValue) {
				return null;
			}
			switch (sort.Value) {
			case GetAlbumsForArtist_Sort.ReleaseDate:
				return "releaseDate";
			case GetAlbumsForArtist_Sort.PlayCount:
				return "playCount";
			case GetAlbumsForArtist_Sort.Name:
				return "name";
			default:
				throw new ArgumentException ("sort", "invalid value: " + sort.ToString ());
			}
		}

		/// <summary>
		/// Label listings mirror the artist ones, with one overload each for Album and Source
		/// results.
		/// </summary>
		public virtual ListModel<Album> GetAlbumsForLabel (SelbevioResultCallback<ListModel<Album>> callback, ObjectKey label, int? start = null, int? count = null, GetAlbumsForLabel_Sort? sort = null, string query = null, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<Album> ("getAlbumsForLabel", QP (true, "label", label, "start", start, "count", count, "sort", AlbumsForLabelSortValue (sort), "query", query, "extras", extras), callback, false, null);
		}

		public virtual ListModel<Source> GetAlbumsForLabel (SelbevioResultCallback<ListModel<Source>> callback, ObjectKey label, int? start = null, int? count = null, GetAlbumsForLabel_Sort? sort = null, string query = null, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<Source> ("getAlbumsForLabel", QP (true, "label", label, "start", start, "count", count, "sort", AlbumsForLabelSortValue (sort), "query", query, "extras", extras), callback, false, null);
		}

		/// <summary>
		/// Same mapping as AlbumsForArtistSortValue but over the label sort enum; null in gives
		/// null out.
		/// </summary>
		private static string AlbumsForLabelSortValue (GetAlbumsForLabel_Sort? sort) {
			if (!sort.HasValue) {
				return null;
			}
			switch (sort.Value) {
			case GetAlbumsForLabel_Sort.ReleaseDate:
				return "releaseDate";
			case GetAlbumsForLabel_Sort.PlayCount:
				return "playCount";
			case GetAlbumsForLabel_Sort.Name:
				return "name";
			default:
				throw new ArgumentException ("sort", "invalid value: " + sort.ToString ());
			}
		}

		/// <summary>
		/// Artists on a label are parsed as Artist models here, and as Source models in the
		/// overload below.
		/// </summary>
		public virtual ListModel<Artist> GetArtistsForLabel (SelbevioResultCallback<ListModel<Artist>> callback, ObjectKey label, int? start = null, int? count = null, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<Artist> ("getArtistsForLabel", QP (true, "label", label, "start", start, "count", count, "extras", extras), callback, false, null);
		}

		public virtual ListModel<Source> GetArtistsForLabel (SelbevioResultCallback<ListModel<Source>> callback, ObjectKey label, int? start = null, int? count = null, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<Source> ("getArtistsForLabel", QP (true, "label", label, "start", start, "count", count, "extras", extras), callback, false, null);
		}

		/// <summary>
		/// Several tracks can share one ISRC, so the result is a list rather than a single track.
		/// </summary>
		public virtual ListModel<Track> GetTracksByISRC (SelbevioResultCallback<ListModel<Track>> callback, string isrc, string extras = null) {
			extras = GetExtras (extras);
			return Invoke<Track> ("getTracksByISRC", QP (true, "isrc", isrc, "extras", extras), callback, false, null);
		}

		#endregion

	}

}
