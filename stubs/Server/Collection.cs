// Stand-in of the Selbevio web service (see Server.cs): a user's sets ("favorites", "synced",
// "limitedDownloads"), kept in the account as lists of keys, oldest first. Downloading ("synced") is for
// accounts whose data gives them Unlimited; the limited-downloads set is for Plus accounts, within the
// client default settings' set size and daily limits (a larger one on the account's first day).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server {

	static partial class Server {

		// The favourites kinds the client asks for by name (made on first use: StationTypes is another file's).
		static Dictionary<string, string []> favorite_types;
		static Dictionary<string, string []> FavoriteTypes => favorite_types ??= new Dictionary<string, string []> {
			["tracksAndAlbums"] = new [] { "t", "a" }, ["artists"] = new [] { "r" }, ["labels"] = new [] { "l" },
			["playlists"] = new [] { "p" }, ["stations"] = StationTypes
		};

		static bool IsPlus (JsonObject user) => (string) (user? ["productAccess"] as JsonArray)?.FirstOrDefault ()?["name"] == "plus";

		static bool HasUnlimited (JsonObject user)
		{
			var current = CurrentAccess (user);
			return new [] { "subscription", "trial", "comp" }.Contains ((string) current? ["subscriptionAccessType"])
				&& new [] { 2, 3 }.Contains ((int?) current? ["subscriptionType"] ?? 0);
		}

		static IEnumerable<JsonObject> Favorites (JsonObject user, IEnumerable<string> kinds)
		{
			var types = kinds.SelectMany (k => FavoriteTypes.TryGetValue (k, out string [] t) ? t : new string [0]).ToHashSet ();
			return SetObjects (user, "favorites").Where (o => types.Count == 0 || types.Contains (Type (o)));
		}

		static (int, string) GetFavorites ()
		{
			return Ok (Page (Sorted (Favorites (User (), KeysParam ("types")))));
		}

		static (int, string) GetFavoritesTypes ()
		{
			var kinds = FavoriteTypes.Keys.Where (k => Favorites (User (), new [] { k }).Any ());
			return Ok (new JsonObject { ["items"] = Array (kinds) });
		}

		static (int, string) GetFavoritesByArtist ()
		{
			return Ok (Page (Sorted (Favorites (User (), new [] { "tracksAndAlbums" }).Where (o => (string) o ["artistKey"] == Param ("artist")))));
		}

		static (int, string) GetArtistsFromFavoriteTracks ()
		{
			return Ok (Page (Sorted (Favorites (User (), new [] { "tracksAndAlbums" }).Select (ArtistOf).Where (r => r != null).DistinctBy (Key))));
		}

		// The collection's albums: favourite albums and the albums of favourite tracks.
		static IEnumerable<JsonObject> CollectionAlbums (JsonObject user)
		{
			return Favorites (user, new [] { "tracksAndAlbums" }).Select (AlbumOf).Where (a => a != null).DistinctBy (Key);
		}

		static (int, string) GetAlbumsInCollection ()
		{
			var artist = Param ("artist");
			return Ok (Page (Sorted (CollectionAlbums (User ()).Where (a => artist == null || (string) a ["artistKey"] == artist))));
		}

		static (int, string) GetArtistsInCollection ()
		{
			var artists = Favorites (User (), new [] { "artists" }).Concat (CollectionAlbums (User ()).Select (ArtistOf));
			return Ok (Page (Sorted (artists.Where (r => r != null).DistinctBy (Key))));
		}

		// Which of the given albums (all, when none is given) are in the caller's collection, by their
		// collection-album keys.
		static (int, string) GetCollectionAlbumKeys ()
		{
			var keys = KeysParam ("keys");
			var albums = CollectionAlbums (me).Where (a => keys.Count == 0 || keys.Contains (Key (a)));
			return Ok (new JsonObject { ["items"] = Array (albums.Select (a => Key (CollectionAlbum (a, me)))) });
		}

		// An album as it is in a user's collection ("al"): the whole album when it is a favourite, else
		// only its favourite tracks; null when none of it is.
		static JsonObject CollectionAlbum (JsonObject album, JsonObject user)
		{
			var favorites = List (user ["sets"] as JsonObject, "favorites");
			var tracks = favorites.Contains (Key (album)) ? List (album, "trackKeys") : List (album, "trackKeys").Where (favorites.Contains).ToList ();
			if (tracks.Count == 0)
				return null;
			var result = (JsonObject) album.DeepClone ();
			result ["key"] = "al" + Key (album).Substring (1) + "-" + Key (user);
			result ["type"] = "al";
			result ["albumKey"] = Key (album);
			result ["trackKeys"] = Array (tracks);
			return result;
		}

		// Adds keys to (or takes them from) one of the caller's sets; the library's version moves on.
		static (int, string) ChangeSet (string name, bool add)
		{
			if (name == "synced" && add && !HasUnlimited (me))
				return Failure (403, "downloads need an Unlimited account");
			if (name == "limitedDownloads" && add)
				return AddToLimitedDownloads ();
			var set = SetOf (me, name);
			foreach (var key in KeysParam ("keys")) {
				var old = set.FirstOrDefault (k => (string) k == key);
				if (add && old == null && Find (key) != null) {
					set.Add (key);
					added [Key (me) + "/" + name + "/" + key] = DateTime.UtcNow;
				} else if (!add && old != null) {
					set.Remove (old);
				}
			}
			if (name == "favorites" && add)
				UnlockTasteProfile (me);
			me ["libraryVersion"] = ((int?) me ["libraryVersion"] ?? 0) + 1;
			return Ok (JsonValue.Create (true));
		}

		// Once an account with a taste-profile unlock has among its favourites the artists it asks for, it
		// has its taste-profile station, named by the unlock.
		static void UnlockTasteProfile (JsonObject user)
		{
			var unlock = user ["tasteProfileRadioUnlock"];
			if (unlock == null || user ["tasteProfileKey"] != null || SetObjects (user, "favorites").Count (o => Type (o) == "r") < ((int?) unlock ["unlockCount"] ?? 0))
				return;
			var station = new JsonObject { ["key"] = NewKey ("tp"), ["type"] = "tp", ["name"] = unlock ["name"]?.DeepClone (), ["ownerKey"] = Key (user),
				["icon"] = (unlock ["iconUri"] ?? user ["icon"])?.DeepClone (), ["canStream"] = true };
			data ["objects"].AsArray ().Add (station);
			user ["tasteProfileKey"] = Key (station);
		}

		static (int, string) ResetSetType ()
		{
			SetOf (me, Param ("setType") ?? "").Clear ();
			me ["libraryVersion"] = ((int?) me ["libraryVersion"] ?? 0) + 1;
			return Ok (JsonValue.Create (true));
		}

		// A Plus account's downloads: refused past the day's limit; past the set's size the oldest go.
		static (int, string) AddToLimitedDownloads ()
		{
			if (!IsPlus (me))
				return Failure (403, "limited downloads are for Plus accounts");
			var settings = data ["clientDefaultSettings"];
			var today = DateTime.UtcNow.ToString ("yyyy-MM-dd");
			var downloads = me ["downloads"] as JsonObject ?? (JsonObject) (me ["downloads"] = new JsonObject { ["firstDay"] = today });
			if ((string) downloads ["day"] != today) {
				downloads ["day"] = today;
				downloads ["count"] = 0;
			}
			var first_day = (string) downloads ["firstDay"] == today;
			var limit = (int?) settings ["dailyDownloadLimits"]?["Plus"]?[first_day ? "firstDay" : "standard"] ?? int.MaxValue;
			var count = (int) downloads ["count"];
			var sources = KeysParam ("keys").Select (Find).Where (o => o != null).ToList ();
			var tracks = sources.SelectMany (TracksOf).Select (Key).Distinct ().Count ();
			if (count + tracks > limit)
				return Ok (new JsonObject { ["isFirstDay"] = first_day, ["dailyLimitReached"] = true, ["tracksDownloadedCount"] = count });
			var set = SetOf (me, "limitedDownloads");
			foreach (var source in sources.Where (s => !set.Any (k => (string) k == Key (s)))) {
				set.Add (Key (source));
				added [Key (me) + "/limitedDownloads/" + Key (source)] = DateTime.UtcNow;
			}
			var size = (int?) settings ["downloadLimits"]?["Plus"] ?? 0;
			while (size > 0 && set.Count > 1 && SetObjects (me, "limitedDownloads").SelectMany (TracksOf).Count () > size)
				set.RemoveAt (0);
			downloads ["count"] = count + tracks;
			me ["libraryVersion"] = ((int?) me ["libraryVersion"] ?? 0) + 1;
			return Ok (new JsonObject { ["isFirstDay"] = first_day, ["dailyLimitReached"] = false, ["tracksDownloadedCount"] = count + tracks });
		}

		static (int, string) GetKeysInFavoritesAndSynced ()
		{
			return Ok (new JsonObject {
				["version"] = (int?) me ["libraryVersion"] ?? 0,
				["favoritesKeys"] = SetOf (me, "favorites").DeepClone (),
				["syncedKeys"] = Array (OfflineObjects (me, "synced").Select (Key))
			});
		}

		static (int, string) GetKeysInSetTypes ()
		{
			var result = new JsonObject { ["version"] = (int?) me ["libraryVersion"] ?? 0 };
			foreach (var name in KeysParam ("setTypes"))
				result [name] = new JsonObject { ["keys"] = name == "limitedDownloads" ? Array (OfflineObjects (me, name).Select (Key)) : SetOf (me, name).DeepClone () };
			return Ok (result);
		}

		static long Timestamp () => DateTimeOffset.UtcNow.ToUnixTimeSeconds ();

		static (int, string) GetKeysInSetType ()
		{
			var name = Param ("setType") ?? "";
			var keys = name == "limitedDownloads" ? Array (OfflineObjects (me, name).Select (Key)) : SetOf (me, name).DeepClone ();
			return Ok (new JsonObject { ["keys"] = keys, ["timestamp"] = Timestamp () });
		}

		// What a download set keeps on the device: its albums, playlists and tracks, the tracks
		// those albums and playlists hold, and the album and artist of each track in the set (the app
		// downloads an album as its tracks and stores the album and artist as their parents).
		static IEnumerable<JsonObject> OfflineObjects (JsonObject user, string name)
		{
			var parents = SetObjects (user, name).Where (o => Type (o) == "t").SelectMany (t => new [] { AlbumOf (t), ArtistOf (t) }).Where (o => o != null);
			return SetObjects (user, name).SelectMany (o => new [] { o }.Concat (TracksOf (o))).Concat (parents).GroupBy (Key).Select (g => g.First ());
		}

		// The downloads, and which of them changed since the timestamp the client sends back.
		static (int, string) GetKeysForOfflineSync ()
		{
			var since = DateTimeOffset.FromUnixTimeSeconds (Int ("timestamp") ?? 0).UtcDateTime;
			var changed = SetObjects (me, "synced").Where (o => o ["lastUpdated"] != null && DateTime.Parse ((string) o ["lastUpdated"]).ToUniversalTime () > since);
			return Ok (new JsonObject { ["offline"] = Array (OfflineObjects (me, "synced").Select (Key)), ["changed"] = Array (changed.Select (Key)), ["timestamp"] = Timestamp () });
		}

		// Each asked key of a set (all, when none is asked) with when it went in and its place.
		static (int, string) GetSetContentsWithMetadata ()
		{
			var user = User ();
			var name = Param ("setType") ?? "";
			var keys = KeysParam ("keys");
			var result = new JsonObject ();
			var objects = (name == "synced" || name == "limitedDownloads" ? OfflineObjects (user, name) : SetObjects (user, name)).ToList ();
			for (int i = 0; i < objects.Count; i++) {
				var key = Key (objects [i]);
				if (keys.Count == 0 || keys.Contains (key))
					result [key] = new JsonObject { ["timestamp"] = Added (user, name, key).ToString ("yyyy-MM-ddTHH:mm:ssZ"), ["sortId"] = i, ["object"] = Expand (objects [i]) };
			}
			return Ok (result);
		}
	}
}
