// Stand-in of the Selbevio web service (see Server.cs): the catalogue. Objects by key or address, an
// artist's and a label's albums and tracks, charts, new releases, searches, topics, the music feed,
// recommendations and what people play, all computed from the data file's objects and play histories.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server {

	static partial class Server {

		// The type codes behind the type names the client searches and charts by (made on first use:
		// StationTypes is another file's).
		static Dictionary<string, string []> type_names;
		static Dictionary<string, string []> TypeNames => type_names ??= new Dictionary<string, string []> {
			["Album"] = new [] { "a" }, ["Artist"] = new [] { "r" }, ["Label"] = new [] { "l" }, ["Playlist"] = new [] { "p" },
			["Track"] = new [] { "t" }, ["User"] = new [] { "s" }, ["MusicGenre"] = new [] { "gr" }, ["PlaylistStation"] = new [] { "pr" },
			["LiveRadioStream"] = new [] { "lrs" }, ["Station"] = StationTypes
		};

		static (int, string) Get ()
		{
			var result = new JsonObject ();
			foreach (var key in KeysParam ("keys")) {
				var found = Find (key);
				if (found != null)
					result [key] = WithStationTrackKeys (found, Expand (found));
			}
			return Ok (result);
		}

		static (int, string) One (JsonObject found, string parameter)
		{
			return found == null ? NotFound (parameter) : Ok (Expand (found));
		}

		// An object by its web address (its "url", or a path ending in its key).
		static (int, string) GetObjectFromUrl ()
		{
			var path = Uri.TryCreate (Param ("url") ?? "", UriKind.Absolute, out Uri uri) ? uri.AbsolutePath : Param ("url") ?? "";
			return One (Objects (null).FirstOrDefault (o => (string) o ["url"] == path || path.TrimEnd ('/').EndsWith ("/" + Key (o))), "url");
		}

		// The artist's own albums, or with "featuring" the albums of others that hold a track of theirs.
		static (int, string) GetAlbumsForArtist ()
		{
			var artist = Param ("artist");
			var albums = Bool ("featuring") == true
				? Objects ("a").Where (a => (string) a ["artistKey"] != artist && TracksOf (a).Any (t => (string) t ["artistKey"] == artist))
				: Objects ("a").Where (a => (string) a ["artistKey"] == artist);
			return Ok (Page (Sorted (albums)));
		}

		// The artist's tracks, or with "appears_on" those on other artists' albums.
		static (int, string) GetTracksForArtist ()
		{
			var artist = Param ("artist");
			var tracks = Objects ("t").Where (t => (string) t ["artistKey"] == artist);
			if (Bool ("appears_on") == true)
				tracks = tracks.Where (t => (string) AlbumOf (t)? ["artistKey"] != artist);
			return Ok (Page (Sorted (tracks)));
		}

		// Related, influential or influenced artists, as the artist's data lists them.
		static (int, string) ArtistKeys (string field)
		{
			var artist = Find (Param ("artist"));
			return artist == null ? NotFound ("artist") : Ok (Page (List (artist, field).Select (Find)));
		}

		static (int, string) GetAlbumsForLabel ()
		{
			return Ok (Page (Sorted (Objects ("a").Where (a => (string) a ["labelKey"] == Param ("label")))));
		}

		static (int, string) GetArtistsForLabel ()
		{
			var artists = Objects ("a").Where (a => (string) a ["labelKey"] == Param ("label")).Select (ArtistOf).Where (r => r != null).DistinctBy (Key);
			return Ok (Page (Sorted (artists)));
		}

		// The most played objects of a type ("Album", "Artist", "Track", "Playlist").
		static (int, string) GetTopCharts ()
		{
			if (!TypeNames.TryGetValue (Param ("type") ?? "", out string [] types))
				types = new [] { Param ("type") };
			return Ok (Page (ByPlayCount (Objects (null).Where (o => types.Contains (Type (o))))));
		}

		// Albums, newest first; "thisweek", "lastweek" and "twoweeks" count back from the newest release.
		static IEnumerable<JsonObject> NewReleases ()
		{
			var albums = Objects ("a").Where (a => a ["releaseDate"] != null).OrderByDescending (a => (string) a ["releaseDate"]).ToList ();
			if (albums.Count == 0)
				return albums;
			var newest = DateTime.Parse ((string) albums [0] ["releaseDate"]);
			Func<JsonObject, double> age = a => (newest - DateTime.Parse ((string) a ["releaseDate"])).TotalDays;
			switch (Param ("time")) {
			case "thisweek":
				return albums.Where (a => age (a) < 7);
			case "lastweek":
				return albums.Where (a => age (a) >= 7 && age (a) < 14);
			case "twoweeks":
				return albums.Where (a => age (a) < 14);
			default:
				return albums;
			}
		}

		static (int, string) GetNewReleasesStationAndAlbums ()
		{
			var station = Find ((string) data ["newReleasesStation"]);
			return Ok (new JsonObject { ["station"] = station == null ? null : Expand (station), ["albums"] = Page (NewReleases ()) });
		}

		// What was played most: by the user named, the caller's friends ("friends"), or everyone.
		static (int, string) GetHeavyRotation ()
		{
			IEnumerable<JsonObject> users = Param ("user") != null ? new [] { User () } : Objects ("s");
			if (Bool ("friends") == true)
				users = List (me, "following").Select (Find);
			var played = users.Where (u => u != null).SelectMany (u => List (u, "history")).Select (Find).Where (o => o != null);
			var items = Param ("type") switch {
				"albums" => played.Select (AlbumOf),
				"artists" => played.Select (ArtistOf),
				"tracks" => played.Where (o => Type (o) == "t"),
				"playlists" => played.Where (o => Type (o) == "p"),
				"stations" => played.Where (o => StationTypes.Contains (Type (o))),
				_ => played
			};
			var ranked = items.Where (o => o != null).GroupBy (Key).OrderByDescending (g => g.Count ()).Select (g => g.First ());
			return Ok (Page (ranked.Take (Int ("limit") ?? int.MaxValue)));
		}

		// The sources the caller played last (a track stands for its album).
		static IEnumerable<JsonObject> KeepListening ()
		{
			var played = List (me, "history").Select (Find).Where (o => o != null).Reverse ().Select (o => Type (o) == "t" ? AlbumOf (o) : o);
			return played.Where (o => o != null).DistinctBy (Key);
		}

		static (int, string) GetKeepListening ()
		{
			return Ok (Page (KeepListening ()));
		}

		// The feed's first card, from what the caller picked to start with (artistSeeds) and played last;
		// with neither, two generic cards: the chart (the most played songs) and the most played artist.
		static (int, string) GetInitialMusicFeed ()
		{
			var sources = KeysParam ("artistSeeds").Select (Find).Where (o => o != null).Concat (KeepListening ()).DistinctBy (Key).ToList ();
			var cards = new JsonArray ();
			if (sources.Count > 0)
				cards.Add (Card ("keep_listening", "carousel_large", "Keep listening", sources));
			else {
				cards.Add (Card ("chart", "list", "Top Charts", ByPlayCount (Objects ("t")).Take (3)));
				var artist = ByPlayCount (Objects ("r")).FirstOrDefault ();
				if (artist != null)
					cards.Add (Card ("recommended_artist", "singlet", "An artist for you", new [] { artist }, artist));
			}
			return Ok (new JsonObject { ["items"] = cards });
		}

		static JsonObject Card (string type, string template, string name, IEnumerable<JsonObject> sources, JsonObject seed = null)
		{
			return new JsonObject { ["cardType"] = type, ["template"] = template, ["name"] = name, ["seed"] = Nested (seed, 0),
				["primaryText"] = seed == null ? null : Name (seed),
				["sources"] = Array (sources.Select (o => (JsonNode) Nested (o, 0))) };
		}

		// Rows of recommendations from what the caller played and likes: albums by artists related to
		// an album they heard, stations of artists they know, published playlists of others.
		static (int, string) GetRecommendations ()
		{
			var count = Int ("count") ?? 4;
			var played = List (me, "history").Select (Find).Where (o => o != null).ToList ();
			var known = played.Concat (SetObjects (me, "favorites")).Select (ArtistOf).Where (r => r != null).Select (Key).ToHashSet ();
			var rows = new List<(string module, int reason, JsonObject seed, IEnumerable<JsonObject> items)> ();
			foreach (var album in played.Select (AlbumOf).Where (a => a != null).Reverse ().DistinctBy (Key).Take (2)) {
				var related = List (ArtistOf (album), "relatedArtists");
				rows.Add (("ListenedToAlbum", 5, album, Objects ("a").Where (a => related.Contains ((string) a ["artistKey"]))));
			}
			rows.Add (("Stations", 5, null, Objects ("rr").Where (s => known.Contains ((string) s ["artistKey"]))));
			rows.Add (("Playlists", 3, null, Objects ("p").Where (p => (bool?) p ["isPublished"] == true && (string) p ["ownerKey"] != Key (me))));
			// The modules asked for; the client's list of them may arrive unreadable, and then all come.
			var modules = KeysParam ("modules");
			var answer = new JsonArray ();
			foreach (var row in rows) {
				var cursor = row.module + "/" + Key (row.seed);
				var items = row.items.Take (count).ToList ();
				if (items.Count == 0 || (modules.Any (Modules.Contains) && !modules.Contains (row.module)))
					continue;
				answer.Add (new JsonObject { ["module"] = row.module, ["reason"] = row.reason, ["cursor"] = cursor,
					["items"] = Array (items.Select (o => Expand (o, 1))), ["seed"] = row.seed == null ? null : Expand (row.seed, 1) });
			}
			return Ok (new JsonObject { ["items"] = answer });
		}

		static readonly string [] Modules = { "ListenedToAlbum", "Stations", "Playlists" };

		// The data's music feed cards, a page at a time; the cursor is where the next page starts
		// (past the end after the last page, which then gives an empty page: the app starts again
		// from the first card on a null cursor).
		static (int, string) GetMusicFeed ()
		{
			var cards = data ["musicFeed"]?.AsArray () ?? new JsonArray ();
			var start = int.TryParse (Param ("cursor"), out int at) ? at : 0;
			var count = Int ("count") ?? 10;
			return Ok (new JsonObject {
				["cursor"] = Math.Min (start + count, cards.Count).ToString (),
				["items"] = Array (cards.Skip (start).Take (count).Select (c => Resolve (c, 0)))
			});
		}

		static (int, string) GetPlaylistsContainingAlbum ()
		{
			var album = Find (Param ("album"));
			if (album == null)
				return NotFound ("album");
			var tracks = List (album, "trackKeys");
			return Ok (Page (Objects ("p").Where (p => List (p, "trackKeys").Intersect (tracks).Any ())));
		}

		// Objects of the asked types whose name holds the query; exact and leading matches first.
		static IEnumerable<JsonObject> Found (IEnumerable<string> type_names)
		{
			var query = Param ("query") ?? "";
			var names = type_names.ToList ();
			var types = names.Count == 0 ? null : names.SelectMany (n => TypeNames.TryGetValue (n, out string [] codes) ? codes : new [] { n }).ToHashSet ();
			return Objects (null).Where (o => (types == null || types.Contains (Type (o))) && Name (o).Contains (query, StringComparison.OrdinalIgnoreCase))
				.OrderBy (o => Name (o).Equals (query, StringComparison.OrdinalIgnoreCase) ? 0 : Name (o).StartsWith (query, StringComparison.OrdinalIgnoreCase) ? 1 : 2)
				.ThenByDescending (o => (long?) o ["playCount"] ?? 0);
		}

		static (int, string) Search ()
		{
			return Ok (Page (Found (KeysParam ("types"))));
		}

		// Who played the object (or one of its tracks), the caller's friends first with preferNetwork.
		static (int, string) GetRecentConsumers ()
		{
			var key = Param ("key");
			var keys = TracksOf (Find (key) ?? new JsonObject ()).Select (Key).Append (key).ToHashSet ();
			var users = Objects ("s").Where (u => List (u, "history").Any (keys.Contains));
			if (Bool ("preferNetwork") == true)
				users = users.OrderBy (u => List (me, "following").Contains (Key (u)) ? 0 : 1);
			return Ok (Page (users));
		}

		static (int, string) GetPlayHistory ()
		{
			return Ok (Page (List (User (), "history").Select (Find).Reverse ()));
		}
	}
}
