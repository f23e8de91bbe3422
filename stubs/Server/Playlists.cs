// Stand-in of the Selbevio web service (see Server.cs): playlists. A user owns some, collaborates on
// others ("collaborators") and subscribes to others' by putting them in favourites; only the owner and
// collaborators edit one, and a duplicate track is refused when the caller asks for that (391/392).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server {

	static partial class Server {

		// One kind of a user's playlists: owned, collab, subscribed, favorites.
		static IEnumerable<JsonObject> Playlists (JsonObject user, string kind)
		{
			var key = Key (user);
			switch (kind) {
			case "owned":
				return Objects ("p").Where (p => (string) p ["ownerKey"] == key);
			case "collab":
				return Objects ("p").Where (p => List (p, "collaborators").Contains (key));
			case "subscribed":
				return SetObjects (user, "favorites").Where (p => Type (p) == "p" && (string) p ["ownerKey"] != key);
			default:
				return SetObjects (user, "favorites").Where (p => Type (p) == "p");
			}
		}

		// Another's playlists show only when published.
		static IEnumerable<JsonObject> Visible (JsonObject user, IEnumerable<JsonObject> playlists)
		{
			return Key (user) == Key (me) ? playlists : playlists.Where (p => (bool?) p ["isPublished"] != false);
		}

		static (int, string) GetPlaylists ()
		{
			var user = User ();
			var result = new JsonObject ();
			foreach (var kind in new [] { "owned", "collab", "subscribed" })
				result [kind] = Page (Visible (user, Playlists (user, kind)));
			return Ok (result);
		}

		static (int, string) GetUserPlaylists ()
		{
			var user = User ();
			var kind = Param ("kind");
			var playlists = kind != null ? Playlists (user, kind) : Playlists (user, "owned").Concat (Playlists (user, "collab")).Concat (Playlists (user, "subscribed"));
			return Ok (Page (Sorted (Visible (user, playlists.DistinctBy (Key)))));
		}

		// The playlist a call names, when the caller may edit it.
		static JsonObject Editable (string key)
		{
			var playlist = Find (key);
			return Type (playlist) == "p" && ((string) playlist ["ownerKey"] == Key (me) || List (playlist, "collaborators").Contains (Key (me))) ? playlist : null;
		}

		static (int, string) Changed (JsonObject playlist, bool model = true)
		{
			playlist ["lastUpdated"] = Now ();
			return model ? Ok (Expand (playlist)) : Ok (JsonValue.Create (true));
		}

		static (int, string) NotEditable () => Failure (403, "no playlist of yours: " + Param ("playlist"));

		static string NewKey (string prefix)
		{
			var n = 1;
			while (Find (prefix + n) != null)
				n++;
			return prefix + n;
		}

		static (int, string) CreatePlaylist ()
		{
			if (Param ("name") == null)
				return Failure (400, "createPlaylist: no name");
			var tracks = KeysParam ("tracks").Where (k => Type (Find (k)) == "t");
			var playlist = new JsonObject {
				["key"] = NewKey ("p"), ["type"] = "p", ["name"] = Param ("name"), ["description"] = Param ("description") ?? "",
				["ownerKey"] = Key (me), ["trackKeys"] = Array (tracks), ["collaborationMode"] = Int ("collaborationMode") ?? 0,
				["isPublished"] = Bool ("isPublished") ?? false, ["icon"] = "/images/playlist.png?v=1"
			};
			data ["objects"].AsArray ().Add (playlist);
			return Changed (playlist);
		}

		// Tracks go at the end. duplicateHandling: "allow" (the default) adds them all, "ignore" leaves
		// out those already there, "error" refuses the call when any is (391 all, 392 some).
		static (int, string) AddToPlaylist ()
		{
			var playlist = Editable (Param ("playlist"));
			if (playlist == null)
				return NotEditable ();
			var tracks = KeysParam ("tracks").Where (k => Type (Find (k)) == "t").ToList ();
			var there = List (playlist, "trackKeys");
			var duplicates = tracks.Where (there.Contains).ToList ();
			switch (Param ("duplicateHandling")) {
			case "error" when duplicates.Count > 0:
				return duplicates.Count == tracks.Count ? Failure (391, "all of the tracks are in the playlist already") : Failure (392, "some of the tracks are in the playlist already");
			case "ignore":
				tracks = tracks.Except (duplicates).ToList ();
				break;
			}
			var keys = playlist ["trackKeys"] as JsonArray ?? (JsonArray) (playlist ["trackKeys"] = new JsonArray ());
			foreach (var track in tracks)
				keys.Add (track);
			if (tracks.Count > 0)
				Record (1, new JsonObject { ["playlist"] = "@" + Key (playlist) });
			return Changed (playlist);
		}

		// "count" tracks from "index" on, when they are the tracks named; without an index, the named tracks.
		static (int, string) RemoveFromPlaylist ()
		{
			var playlist = Editable (Param ("playlist"));
			if (playlist == null)
				return NotEditable ();
			var keys = playlist ["trackKeys"] as JsonArray ?? new JsonArray ();
			var tracks = KeysParam ("tracks");
			var index = Int ("index");
			if (index != null) {
				var count = Int ("count") ?? Math.Max (1, tracks.Count);
				var at = List (playlist, "trackKeys").Skip (index.Value).Take (count).ToList ();
				if (index < 0 || at.Count != count || (tracks.Count > 0 && !at.SequenceEqual (tracks)))
					return Failure (400, "removeFromPlaylist: the tracks at " + index + " are not those named");
				for (int i = 0; i < count; i++)
					keys.RemoveAt (index.Value);
			} else {
				foreach (var track in tracks) {
					var node = keys.FirstOrDefault (k => (string) k == track);
					if (node != null)
						keys.Remove (node);
				}
			}
			return Changed (playlist);
		}

		// A new order of the same tracks.
		static (int, string) SetPlaylistOrder ()
		{
			var playlist = Editable (Param ("playlist"));
			if (playlist == null)
				return NotEditable ();
			var tracks = KeysParam ("tracks");
			if (!tracks.OrderBy (k => k).SequenceEqual (List (playlist, "trackKeys").OrderBy (k => k)))
				return Failure (400, "setPlaylistOrder: not the playlist's tracks");
			playlist ["trackKeys"] = Array (tracks);
			return Changed (playlist);
		}

		static (int, string) SetPlaylistFields ()
		{
			var playlist = Editable (Param ("playlist"));
			if (playlist == null)
				return NotEditable ();
			if (Param ("name") != null)
				playlist ["name"] = Param ("name");
			if (request ["description"] != null)
				playlist ["description"] = request ["description"];
			return Changed (playlist, false);
		}

		// The owner's settings: collaborationMode (answered true) and isPublished (answered with the playlist).
		static (int, string) SetPlaylistField (string field, string parameter)
		{
			var playlist = Find (Param ("playlist"));
			if (Type (playlist) != "p" || (string) playlist ["ownerKey"] != Key (me))
				return NotEditable ();
			if (field == "isPublished") {
				playlist [field] = Bool (parameter) ?? false;
				return Changed (playlist);
			}
			playlist [field] = Int (parameter) ?? 0;
			return Changed (playlist, false);
		}

		static (int, string) DeletePlaylist ()
		{
			var playlist = Find (Param ("playlist"));
			if (Type (playlist) != "p" || (string) playlist ["ownerKey"] != Key (me))
				return NotEditable ();
			data ["objects"].AsArray ().Remove (playlist);
			return Ok (JsonValue.Create (true));
		}
	}
}
