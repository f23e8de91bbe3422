// Stand-in of the Selbevio web service (see Server.cs): the part every answer shares. Objects are found
// by key and given out with what the client reads of them computed from the data: a "@key" value in the
// data stands for that object, counts, owners, likes and comments come from the other objects, and lists
// are filtered, sorted and paged (start, count) the way the call asks.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Server {

	static partial class Server {

		// The account and the form of the call being answered; each call is answered on a thread of its own.
		[ThreadStatic] static JsonObject me;
		[ThreadStatic] static NameValueCollection request;
		[ThreadStatic] static string host;

		// Methods the application's own token (no account behind it) may call: those of sign-up.
		static readonly HashSet<string> AppMethods = new HashSet<string> { "get", "checkEmailAddress", "checkInviteAllowed", "signUp", "letMeKnowWhenSelbevioIsAvailable" };

		// Fields the server keeps to itself.
		static readonly HashSet<string> Hidden = new HashSet<string> { "password", "email", "sets", "following", "history", "votes", "presets",
			"adDebt", "likeKeys", "collaborators", "commenterKey", "itemKey", "contentKeys", "downloads", "activePlayer",
			"notificationTypes", "libraryVersion" };

		static readonly string [] StationTypes = { "rr", "tr", "lr", "h", "e", "c", "tp", "sr", "ap", "gr", "pr", "ar", "lrs" };
		static readonly string [] CommentTypes = { "ac", "csc", "lc", "pc", "rc", "sc", "tc" };

		// When each key went into a set ("user/set/key"); what the data file holds went in when the server started.
		static readonly Dictionary<string, DateTime> added = new Dictionary<string, DateTime> ();
		static readonly DateTime started = DateTime.UtcNow;

		static string Param (string name) => request [name] is string value && value.Length > 0 ? value : null;
		static int? Int (string name) => int.TryParse (Param (name), out int value) ? value : null;
		static bool? Bool (string name) => bool.TryParse (Param (name), out bool value) ? value : null;

		// A list parameter: comma-joined, repeated, or both.
		static List<string> KeysParam (string name)
		{
			return (request.GetValues (name) ?? new string [0]).SelectMany (k => k.Split (',')).Where (k => k.Length > 0).ToList ();
		}

		static string Key (JsonObject o) => (string) o? ["key"];
		static string Type (JsonObject o) => (string) o? ["type"];
		static string Name (JsonObject o) => (string) o? ["name"] ?? ((string) o? ["firstName"] + " " + (string) o? ["lastName"]).Trim ();
		static string Now () => DateTime.UtcNow.ToString ("yyyy-MM-ddTHH:mm:ssZ");

		static List<string> List (JsonObject o, string field)
		{
			return (o? [field] as JsonArray)?.Select (k => (string) k).ToList () ?? new List<string> ();
		}

		static JsonArray Array (IEnumerable<JsonNode> nodes) => new JsonArray (nodes.ToArray ());
		static JsonArray Array (IEnumerable<string> keys) => new JsonArray (keys.Select (k => (JsonNode) k).ToArray ());

		// The object with this key, or null; "ld-USER" is that user's limited-downloads set as a source,
		// "alN-USER" album aN in that user's collection (CollectionAlbum).
		static JsonObject Find (string key)
		{
			if (key != null && key.StartsWith ("al") && key.Split ('-') is [var album, var user] && Find (user) is JsonObject collector)
				return CollectionAlbum (Find ("a" + album.Substring (2)), collector);
			if (key != null && key.StartsWith ("ld-") && Find (key.Substring (3)) is JsonObject owner)
				return new JsonObject { ["key"] = key, ["type"] = "ld", ["name"] = "Downloads", ["icon"] = "/images/ld/" + key + ".png",
					["trackKeys"] = Array (SetObjects (owner, "limitedDownloads").SelectMany (TracksOf).Select (Key).Distinct ()) };
			return key == null ? null : Objects (null).FirstOrDefault (o => Key (o) == key);
		}

		// The user a call names ("user"), else the caller.
		static JsonObject User () => Find (Param ("user")) ?? me;

		static JsonArray SetOf (JsonObject user, string name)
		{
			var sets = user ["sets"] as JsonObject ?? (JsonObject) (user ["sets"] = new JsonObject ());
			return sets [name] as JsonArray ?? (JsonArray) (sets [name] = new JsonArray ());
		}

		static IEnumerable<JsonObject> SetObjects (JsonObject user, string name)
		{
			return user == null ? new JsonObject [0] : SetOf (user, name).Select (k => Find ((string) k)).Where (o => o != null).ToList ();
		}

		static DateTime Added (JsonObject user, string set, string key)
		{
			return added.TryGetValue (Key (user) + "/" + set + "/" + key, out DateTime when) ? when : started;
		}

		// The tracks an object stands for: itself, or its track list.
		static IEnumerable<JsonObject> TracksOf (JsonObject o)
		{
			return Type (o) == "t" ? new [] { o } : List (o, "trackKeys").Select (Find).Where (t => t != null);
		}

		static JsonObject AlbumOf (JsonObject o) => Type (o) == "a" ? o : Type (o) == "t" ? Find ((string) o ["albumKey"]) : null;
		static JsonObject ArtistOf (JsonObject o) => Type (o) == "r" ? o : Find ((string) o? ["artistKey"]);

		static IEnumerable<JsonObject> CommentsOn (string key)
		{
			return Objects (null).Where (o => CommentTypes.Contains (Type (o)) && (string) o ["itemKey"] == key);
		}

		// Whether the call's extras ask for a field (as "field", "Type.field" or {"field":"field"}, not "-field").
		static bool Wants (string field)
		{
			return Regex.IsMatch (Param ("extras") ?? "", "(^|[^-\\w.])([A-Za-z]+\\.)?" + field + "\\b");
		}

		// An object as the client reads it. depth counts how far inside another answer it stands: the
		// first level carries its comments and (when asked for) its tracks, deeper ones less.
		static JsonObject Expand (JsonObject stored, int depth = 0)
		{
			var key = Key (stored);
			var type = Type (stored);
			var result = new JsonObject ();
			foreach (var field in stored) {
				if (!Hidden.Contains (field.Key))
					result [field.Key] = Resolve (field.Value, depth);
			}
			if (type == "s") {
				var following = List (stored, "following");
				var followed = List (me, "following").Contains (key);
				result ["name"] = Name (stored);
				result ["displayName"] ??= Name (stored);
				result ["followingCount"] = following.Count;
				result ["followerCount"] = Objects ("s").Count (u => List (u, "following").Contains (key));
				result ["playlistCount"] = Objects ("p").Count (p => (string) p ["ownerKey"] == key);
				result ["trackCount"] = Favorites (stored, new [] { "tracksAndAlbums" }).SelectMany (TracksOf).Select (Key).Distinct ().Count ();
				result ["followsYou"] = me != null && following.Contains (Key (me));
				result ["followingState"] = followed ? "approved" : null;
				result ["canUnfollow"] = followed;
				if (key != Key (me)) {
					foreach (var private_field in new [] { "streamingAccess", "productAccess", "acceptedTOS", "prefs", "features", "birthdate" })
						result.Remove (private_field);
				}
				return result;
			}
			if (stored ["trackKeys"] is JsonArray) {
				var tracks = TracksOf (stored).ToList ();
				result ["length"] = tracks.Count;
				result ["duration"] = tracks.Sum (t => (int?) t ["duration"] ?? 0);
				if (depth == 0 && Wants ("tracks"))
					result ["tracks"] = new JsonObject { ["type"] = "list", ["items"] = Array (tracks.Select (t => Expand (t, 1))) };
			}
			// The colour a source's art is shown on; its art is the blank placeholder, so one light grey.
			if (!CommentTypes.Contains (type))
				result ["dominantColor"] = new JsonObject { ["a"] = 255, ["r"] = 224, ["g"] = 224, ["b"] = 224 };
			switch (type) {
			case "a":
				result ["playlistCount"] = Objects ("p").Count (p => List (p, "trackKeys").Intersect (List (stored, "trackKeys")).Any ());
				break;
			case "r":
				var albums = Objects ("a").Where (a => (string) a ["artistKey"] == key).ToList ();
				result ["albumKeys"] = Array (albums.Select (Key));
				result ["albumCount"] = albums.Count;
				var top = ByPlayCount (Objects ("t").Where (t => (string) t ["artistKey"] == key)).ToList ();
				result ["trackKeys"] = Array (top.Select (Key));
				result ["length"] = top.Count;
				result ["radioKey"] = Objects ("rr").Where (rr => (string) rr ["artistKey"] == key).Select (Key).FirstOrDefault ();
				break;
			case "p":
				var owner = Find ((string) stored ["ownerKey"]);
				var mine = me != null && Key (owner) == Key (me);
				var collaborating = me != null && List (stored, "collaborators").Contains (Key (me));
				result ["owner"] = Name (owner);
				result ["ownerIcon"] = owner? ["icon"]?.DeepClone ();
				result ["canEdit"] = mine || collaborating;
				result ["isCollaborating"] = collaborating;
				result ["isSubscribed"] = !mine && me != null && List (me ["sets"] as JsonObject, "favorites").Contains (key);
				result ["allowCollaboration"] = ((int?) stored ["collaborationMode"] ?? 0) > 0;
				break;
			case "tpc":
				var contents = List (stored, "contentKeys").Select (Find).Where (o => o != null).ToList ();
				result ["contentCount"] = contents.Count;
				result ["contentSummaries"] = Array (contents.Select (o => new JsonObject { ["name"] = Name (o) }));
				result ["contents"] = new JsonObject { ["type"] = "list", ["items"] = Array (contents.Select ((o, i) => new JsonObject {
					["key"] = key + "-" + i, ["type"] = "eci", ["index"] = i, ["contentKey"] = Key (o), ["content"] = Nested (o, depth) })) };
				break;
			}
			if (CommentTypes.Contains (type)) {
				var commenter = Find ((string) stored ["commenterKey"]);
				var item = Find ((string) stored ["itemKey"]);
				var likes = List (stored, "likeKeys");
				var own = me != null && Key (commenter) == Key (me);
				result ["commenter"] = Nested (commenter, depth);
				result ["commentedItem"] = Nested (item, depth);
				result ["isReply"] = CommentTypes.Contains (Type (item));
				result ["likes"] = new JsonObject { ["type"] = "list", ["total"] = likes.Count, ["items"] = Array (likes.Select (Find).Where (u => u != null).Select (u => Nested (u, depth))) };
				result ["liked"] = me != null && likes.Contains (Key (me));
				result ["canEdit"] = own;
				result ["canDelete"] = own;
				result ["replyCount"] = CommentsOn (key).Count ();
				// A comment not edited since it was posted was last edited when posted.
				result ["dateLastEdited"] ??= stored ["datePosted"]?.DeepClone ();
			}
			var comments = CommentsOn (key).ToList ();
			result ["comments"] = depth > 0 ? new JsonObject { ["total"] = comments.Count }
				: new JsonObject { ["type"] = "list", ["total"] = comments.Count, ["items"] = Array (comments.Select (c => Expand (c, 1))) };
			return result;
		}

		// An object inside another's answer: whole near the top, its key, type, name and icon further down.
		static JsonObject Nested (JsonObject o, int depth)
		{
			if (o == null)
				return null;
			if (depth < 2)
				return Expand (o, depth + 1);
			return new JsonObject { ["key"] = Key (o), ["type"] = Type (o), ["name"] = Name (o), ["icon"] = o ["icon"]?.DeepClone () };
		}

		static JsonNode Resolve (JsonNode value, int depth)
		{
			switch (value) {
			case JsonArray array:
				return Array (array.Select (v => Resolve (v, depth)));
			case JsonObject o:
				var result = new JsonObject ();
				foreach (var field in o)
					result [field.Key] = Resolve (field.Value, depth);
				return result;
			case JsonValue v when v.TryGetValue (out string s) && s.StartsWith ("@"):
				return Nested (Find (s.Substring (1)), depth);
			default:
				return value?.DeepClone ();
			}
		}

		// A list answer: the call's page (start, count) of the items, and how many there are in all.
		static JsonObject Page (IEnumerable<JsonObject> items)
		{
			var all = items.Where (o => o != null).ToList ();
			var start = Int ("start") ?? 0;
			var count = Int ("count") ?? all.Count;
			return new JsonObject { ["type"] = "list", ["total"] = all.Count, ["items"] = Array (all.Skip (start).Take (count).Select (o => Expand (o))) };
		}

		// The call's filter ("query" in the name) and order ("sort").
		static IEnumerable<JsonObject> Sorted (IEnumerable<JsonObject> items)
		{
			var query = Param ("query");
			if (query != null)
				items = items.Where (o => Name (o).Contains (query, StringComparison.OrdinalIgnoreCase));
			switch (Param ("sort")) {
			case "name":
				return items.OrderBy (Name, StringComparer.OrdinalIgnoreCase);
			case "artist":
				return items.OrderBy (o => (string) o ["artist"] ?? "", StringComparer.OrdinalIgnoreCase).ThenBy (Name);
			case "releaseDate":
				return items.OrderByDescending (o => (string) o ["releaseDate"]);
			case "lastUpdated":
				return items.OrderByDescending (o => (string) o ["lastUpdated"]);
			case "playCount":
				return ByPlayCount (items);
			case "dateAdded":
			case "recent":
				// Lists are kept oldest first.
				return items.Reverse ();
			default:
				return items;
			}
		}

		static IEnumerable<JsonObject> ByPlayCount (IEnumerable<JsonObject> items)
		{
			return items.OrderByDescending (o => (long?) o ["playCount"] ?? 0);
		}

		static (int, string) Failure (int code, string message) => (400, Error (code, message));

		static (int, string) NotFound (string parameter) => Failure (400, "no such object: " + parameter + "=" + Param (parameter));

		// A path in an answer becomes a URL on the address the call reached (icons, pages, images);
		// not getPlaybackInfo's "surl", base64 ciphertext that may start with "/".
		static JsonNode OnThisServer (JsonNode node, string name = "")
		{
			if (node is JsonValue value && value.TryGetValue (out string s) && s.StartsWith ("/") && Regex.IsMatch (name, "icon|url|image", RegexOptions.IgnoreCase) && name != "surl")
				return JsonValue.Create ("http://" + host + s);
			if (node is JsonObject o) {
				foreach (var field in o.Select (f => f.Key).ToList ()) {
					var before = o [field];
					var after = OnThisServer (before, field);
					if (after != before)
						o [field] = after;
				}
			} else if (node is JsonArray array) {
				for (int i = 0; i < array.Count; i++) {
					var before = array [i];
					var after = OnThisServer (before, name);
					if (after != before)
						array [i] = after;
				}
			}
			return node;
		}
	}
}
