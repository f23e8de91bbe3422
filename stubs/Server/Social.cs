// Stand-in of the Selbevio web service (see Server.cs): people. Follows (each account's "following"),
// comments with replies and likes, the activity stream ("activity" in the data, and what callers do
// here: follows, comments, tracks added to playlists) and notifications ("notifications", and the
// follows, shares and reviews of a user's playlists that reach that user).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server {

	static partial class Server {

		static JsonArray ListIn (JsonObject o, string field)
		{
			return o [field] as JsonArray ?? (JsonArray) (o [field] = new JsonArray ());
		}

		static int NextId (JsonArray items) => items.Select (i => (int?) i ["id"] ?? 0).DefaultIfEmpty (0).Max () + 1;

		// An entry of the caller's activity (the client's update types: 1 track added to a playlist,
		// 3 user followed, 6 to 9 comment on a track, album, artist, playlist).
		static void Record (int type, JsonObject fields)
		{
			var activity = ListIn (data.AsObject (), "activity");
			fields ["id"] = NextId (activity);
			fields ["ownerKey"] = Key (me);
			fields ["update_type"] = type;
			fields ["date"] = Now ();
			activity.Add (fields);
		}

		// A notification for a user (the client's types: 1 followed, 2 item shared, 4 playlist reviewed).
		static void Notify (string user, int type, JsonObject item)
		{
			var notifications = ListIn (data.AsObject (), "notifications");
			item ["timestamp"] = Now ();
			item ["notifier"] = "@" + Key (me);
			notifications.Add (new JsonObject { ["id"] = NextId (notifications), ["userKey"] = user, ["notification_type"] = type,
				["data"] = new JsonObject { ["items"] = new JsonArray (item) } });
		}

		static (int, string) Follow (bool follow)
		{
			var user = Find (Param ("user"));
			if (Type (user) != "s" || Key (user) == Key (me))
				return NotFound ("user");
			var following = ListIn (me, "following");
			var old = following.FirstOrDefault (k => (string) k == Key (user));
			if (follow && old == null) {
				following.Add (Key (user));
				Record (3, new JsonObject { ["people"] = new JsonObject { ["items"] = new JsonArray ("@" + Key (user)) } });
				Notify (Key (user), 1, new JsonObject { ["user"] = "@" + Key (me) });
			} else if (!follow && old != null) {
				following.Remove (old);
			}
			return Ok (JsonValue.Create (true));
		}

		static IEnumerable<JsonObject> Followers (JsonObject user)
		{
			return Objects ("s").Where (u => List (u, "following").Contains (Key (user)));
		}

		static (int, string) UserFollowers ()
		{
			var followers = Followers (User ());
			if (Find (Param ("inCommon")) is JsonObject other)
				followers = followers.Where (u => List (u, "following").Contains (Key (other)));
			return Ok (Page (Sorted (followers)));
		}

		static (int, string) UserFollowing ()
		{
			return Ok (Page (Sorted (List (User (), "following").Select (Find))));
		}

		// People the caller doesn't follow yet: first those they are joined to (who follow them, who are on
		// Facebook or Twitter when the caller has connected it), then the most followed.
		static (int, string) GetFollowSuggestions ()
		{
			var following = List (me, "following");
			int Joined (JsonObject u) => (List (u, "following").Contains (Key (me)) ? 1 : 0)
				+ ((bool?) me ["hasFacebook"] == true && u ["facebookId"] != null ? 1 : 0) + ((bool?) me ["hasTwitter"] == true && (bool?) u ["hasTwitter"] == true ? 1 : 0);
			return Ok (Page (Objects ("s").Where (u => Key (u) != Key (me) && !following.Contains (Key (u))).OrderByDescending (Joined).ThenByDescending (u => Followers (u).Count ())));
		}

		// The caller's followers (with "mutual", those they follow back) whose name holds the query.
		static (int, string) SearchFollowers ()
		{
			var following = List (me, "following");
			var followers = Followers (me).Where (u => Bool ("mutual") != true || following.Contains (Key (u)));
			return Ok (Page (Sorted (followers)));
		}

		// The user's updates ("user") or theirs and their friends' ("friends"), newest first, older than last_id.
		static (int, string) GetActivityStream ()
		{
			var user = User ();
			var owners = Param ("scope") == "user" ? new List<string> { Key (user) } : List (user, "following").Append (Key (user)).ToList ();
			var before = Int ("last_id") ?? int.MaxValue;
			var types = KeysParam ("types");
			var updates = (data ["activity"] as JsonArray ?? new JsonArray ()).Select (u => u.AsObject ())
				.Where (u => owners.Contains ((string) u ["ownerKey"]) && (int) u ["id"] < before && (types.Count == 0 || types.Contains (u ["update_type"]?.ToString ())))
				.OrderByDescending (u => (int) u ["id"]).Take (Int ("count") ?? 20).ToList ();
			var items = updates.Select (u => {
				var update = Resolve (u, 0).AsObject ();
				update ["owner"] = Nested (Find ((string) u ["ownerKey"]), 0);
				return update;
			});
			return Ok (new JsonObject { ["last_id"] = updates.Count > 0 ? (int) updates.Last () ["id"] : 0, ["user"] = Expand (user, 1), ["updates"] = Array (items) });
		}

		// A review of a source, or a reply to a comment.
		static (int, string) CreateComment ()
		{
			var item = Find (Param ("object"));
			var text = Param ("text");
			if (item == null || text == null)
				return NotFound ("object");
			var types = new Dictionary<string, string> { ["a"] = "ac", ["r"] = "rc", ["p"] = "pc", ["t"] = "tc", ["l"] = "lc" };
			var comment = new JsonObject {
				["key"] = NewKey ("cm"), ["type"] = types.TryGetValue (Type (item), out string type) ? type : "sc", ["comment"] = text,
				["commenterKey"] = Key (me), ["itemKey"] = Key (item), ["datePosted"] = Now (), ["likeKeys"] = new JsonArray ()
			};
			data ["objects"].AsArray ().Add (comment);
			var updates = new Dictionary<string, int> { ["t"] = 6, ["a"] = 7, ["r"] = 8, ["p"] = 9 };
			if (updates.TryGetValue (Type (item), out int update))
				Record (update, new JsonObject { ["comment"] = "@" + Key (comment) });
			if (Type (item) == "p" && (string) item ["ownerKey"] != Key (me))
				Notify ((string) item ["ownerKey"], 4, new JsonObject { ["playlist"] = "@" + Key (item), ["comment"] = "@" + Key (comment) });
			return Ok (Expand (comment));
		}

		static (int, string) Like (bool like)
		{
			var item = Find (Param ("key"));
			if (item == null)
				return NotFound ("key");
			var likes = ListIn (item, "likeKeys");
			var old = likes.FirstOrDefault (k => (string) k == Key (me));
			if (like && old == null)
				likes.Add (Key (me));
			else if (!like && old != null)
				likes.Remove (old);
			return Ok (Expand (item));
		}

		// Sharing with Selbevio users reaches them as notifications; a service or user the call names
		// must be one there is.
		static (int, string) ShareItem ()
		{
			var item = Find (Param ("key"));
			if (item == null)
				return NotFound ("key");
			var services = KeysParam ("services");
			if (services.Count == 0 || services.Except (new [] { "selbevio", "facebook", "twitter" }).Any ())
				return NotFound ("services");
			var users = KeysParam ("users");
			if (users.Any (k => Type (Find (k)) != "s") || (services.Contains ("selbevio") && users.Count == 0))
				return NotFound ("users");
			if (services.Contains ("selbevio"))
				foreach (var user in users)
					Notify (user, 2, new JsonObject { ["item"] = "@" + Key (item), ["message"] = Param ("message") });
			return Ok (JsonValue.Create (true));
		}

		static (int, string) CreateArtistAffiliateLink ()
		{
			var artist = Find (Param ("artist"));
			if (Type (artist) != "r")
				return NotFound ("artist");
			return Ok (new JsonObject { ["shortUrl"] = (string) artist ["shortUrl"] ?? "/artist/" + Key (artist) });
		}

		static IEnumerable<JsonObject> Notifications ()
		{
			return (data ["notifications"] as JsonArray ?? new JsonArray ()).Select (n => n.AsObject ()).Where (n => (string) n ["userKey"] == Key (me));
		}

		// The caller's notifications, newest first, older than last_id.
		static (int, string) GetNotifications ()
		{
			var before = Int ("last_id") ?? int.MaxValue;
			var items = Notifications ().Where (n => (int) n ["id"] < before).OrderByDescending (n => (int) n ["id"]).Take (Int ("count") ?? 10).ToList ();
			return Ok (new JsonObject {
				["lastSeenId"] = items.Count > 0 ? items.Last () ["id"].ToString () : null,
				["items"] = Array (items.Select (n => new JsonObject { ["id"] = n ["id"].DeepClone (), ["notification_type"] = n ["notification_type"].DeepClone (), ["data"] = Resolve (n ["data"], 0) }))
			});
		}

		static JsonObject NotificationTypes () => me ["notificationTypes"] as JsonObject ?? (JsonObject) (me ["notificationTypes"] = new JsonObject ());

		static (int, string) GetDeviceNotificationSettings ()
		{
			var enabled = NotificationTypes () [Param ("deviceId") ?? ""] ?? data ["notificationTypes"] ?? new JsonArray ();
			return Ok (new JsonObject { ["enabled"] = enabled.DeepClone () });
		}

		static (int, string) UpdateDeviceNotificationSettings ()
		{
			if (Param ("deviceId") == null)
				return NotFound ("deviceId");
			NotificationTypes () [Param ("deviceId")] = Array (KeysParam ("notificationTypes").Select (t => (JsonNode) int.Parse (t)));
			return Ok (JsonValue.Create (true));
		}
	}
}
