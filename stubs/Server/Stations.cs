// Stand-in of the Selbevio web service (see Server.cs): stations. Their lists, and the tracks a station
// plays, drawn from the catalogue by the station's kind and the caller's preset and bans; a
// free-radio account has a number of skips an hour ("freeRadioSkipsPerHour" in the data), counted from
// the plays the app reports.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server {

	static partial class Server {

		static bool IsFreeRadio (JsonObject user)
		{
			return (string) CurrentAccess (user)?["subscriptionAccessType"] == "freeRadio";
		}

		// The caller's stations: favourites, those played (last first) and the taste-profile station.
		static (int, string) GetStations ()
		{
			var played = List (me, "history").Select (Find).Where (o => o != null && StationTypes.Contains (Type (o))).Reverse ();
			var stations = SetObjects (me, "favorites").Where (o => StationTypes.Contains (Type (o))).Concat (played)
				.Append (Find ((string) me ["tasteProfileKey"])).Where (o => o != null).DistinctBy (Key);
			return Ok (Page (stations));
		}

		// Stations of the people the caller follows.
		static (int, string) GetFriendAndTastemakerStations ()
		{
			var following = List (me, "following");
			return Ok (Page (Objects (null).Where (o => StationTypes.Contains (Type (o)) && following.Contains ((string) o ["ownerKey"]))));
		}

		static (int, string) GetGenreStations ()
		{
			var genre = Param ("genre");
			return Ok (Page (Objects ("gr").Where (s => genre == null || (string) s ["genre"] == genre || Key (s) == genre)));
		}

		// The tracks a station draws from. Preset 0 keeps an artist station to the artist; higher
		// presets add the related artists.
		static IEnumerable<JsonObject> StationTracks (JsonObject station, int preset)
		{
			var owner = Find ((string) station ["ownerKey"]);
			switch (Type (station)) {
			case "tr":
				return ByPlayCount (Objects ("t").Where (t => (string) t ["artistKey"] == (string) station ["artistKey"]));
			case "rr":
			case "sr":
			case "ap":
				var artist = Find ((string) station ["artistKey"]);
				var artists = new [] { Key (artist) }.Concat (preset > 0 ? List (artist, "relatedArtists") : new List<string> ()).ToList ();
				return artists.SelectMany (r => Objects ("t").Where (t => (string) t ["artistKey"] == r));
			case "gr":
				return Objects ("t").Where (t => (string) AlbumOf (t)? ["genre"] == (string) station ["genre"]);
			case "lr":
				return Objects ("a").Where (a => (string) a ["labelKey"] == (string) station ["labelKey"]).SelectMany (TracksOf);
			case "ar":
			case "pr":
				return TracksOf (Find ((string) station ["sourceKey"]));
			case "tp":
				var liked = SetObjects (owner, "favorites").Select (ArtistOf).Where (r => r != null).Select (Key).ToHashSet ();
				return Objects ("t").Where (t => liked.Contains ((string) t ["artistKey"]));
			case "c":
				return SetObjects (owner, "favorites").SelectMany (TracksOf);
			case "h":
			case "e":
				var users = owner == null ? Objects ("s") : new [] { owner };
				return users.SelectMany (u => List (u, "history")).Select (Find).Where (o => o != null).SelectMany (TracksOf)
					.GroupBy (Key).OrderByDescending (g => g.Count ()).Select (g => g.First ());
			default:
				return TracksOf (station);
			}
		}

		static int PresetOf (JsonObject station)
		{
			return (int?) me ["presets"]?[Key (station)] ?? (int?) station ["presetIndex"] ?? 0;
		}

		static IEnumerable<JsonObject> Votes (JsonObject user)
		{
			return (user ["votes"] as JsonArray)?.Select (v => v.AsObject ()) ?? new JsonObject [0];
		}

		// The skips a free-radio account has left this hour, and the seconds until the oldest comes back (the
		// whole hour while none is used): the skips are those the app reported in its plays of a station.
		static (int left, int seconds) Skips ()
		{
			var limit = (int?) data ["freeRadioSkipsPerHour"] ?? 6;
			var hour_ago = DateTime.UtcNow.AddHours (-1);
			var used = events.Where (e => (string) e ["user"] == Key (me) && e ["event"] is JsonObject play && StationTypes.Contains (Type (Find ((string) play ["sourceKey"]))))
				.SelectMany (e => e ["event"]["events"] as JsonArray ?? new JsonArray ()).Where (s => (string) s? ["type"] == "skip")
				.Select (s => DateTimeOffset.FromUnixTimeSeconds ((long) s ["timestamp"]).UtcDateTime)
				.Where (d => d > hour_ago).OrderBy (d => d).ToList ();
			var seconds = used.Count == 0 ? 3600 : (int) (used [0] - hour_ago).TotalSeconds;
			return (Math.Max (0, limit - used.Count), seconds);
		}

		// The tracks a station can play for the caller: streamable, not excluded, not banned by them.
		static IEnumerable<JsonObject> PlayableStationTracks (JsonObject station, int preset, IEnumerable<string> exclude)
		{
			var excluded = exclude.ToHashSet ();
			excluded.UnionWith (Votes (me).Where (v => (string) v ["vote"] == "ban").Select (v => (string) v ["item"]));
			return StationTracks (station, preset).Where (t => t != null && (bool?) t ["canStream"] != false
				&& !excluded.Contains (Key (t)) && !excluded.Contains ((string) t ["artistKey"])).DistinctBy (Key);
		}

		// A station asked for with its track keys (a player loading it) starts with the first ones generated.
		static JsonObject WithStationTrackKeys (JsonObject station, JsonObject expanded)
		{
			if (StationTypes.Contains (Type (station)) && Type (station) != "lrs" && expanded ["trackKeys"] == null && (Param ("extras") ?? "").Contains ("trackKeys"))
				expanded ["trackKeys"] = Array (PlayableStationTracks (station, PresetOf (station), new string [0]).Take (10).Select (Key));
			if (StationTypes.Contains (Type (station)) && Type (station) != "lrs" && (Param ("extras") ?? "").Contains ("availablePresets")) {
				expanded ["availablePresets"] ??= Presets (station);
				expanded ["presetIndex"] = PresetOf (station);
			}
			if (StationTypes.Contains (Type (station)) && Type (station) != "lrs" && IsFreeRadio (me)) {
				var (left, seconds) = Skips ();
				expanded ["restrictions"] = new JsonObject { ["skips"] = left, ["secondsUntilSkipsReset"] = seconds };
			}
			return expanded;
		}

		// The station's presets; for a free-radio caller those marked "freeRadio": false are disabled (DMCA).
		static JsonNode Presets (JsonObject station)
		{
			var presets = (station ["availablePresets"] ?? data ["stationPresets"])?.DeepClone () as JsonArray;
			foreach (var preset in presets ?? new JsonArray ())
				if (IsFreeRadio (me) && (bool?) preset ["freeRadio"] == false)
					preset ["disabledForDMCA"] = true;
			return presets;
		}

		// A saved player state names its sources by key (a station with its track keys): the answer gives
		// them whole, with what the app saved of them.
		static void ExpandSaved (JsonObject state, string name)
		{
			var saved = state? [name] as JsonObject;
			var found = saved == null ? null : Find ((string) saved ["key"]);
			if (found == null)
				return;
			var expanded = Expand (found);
			foreach (var field in saved)
				expanded [field.Key] = field.Value?.DeepClone ();
			if (saved ["tracks"] is JsonArray keys)
				expanded ["tracks"] = new JsonObject { ["type"] = "list", ["items"] = Array (keys.Select (k => Find ((string) k)).Where (t => t != null).Select (t => Expand (t, 1))) };
			state [name] = expanded;
		}

		static (int, string) GenerateStation ()
		{
			var station = Find (Param ("station_key"));
			if (station == null)
				return NotFound ("station_key");
			var preset = Int ("preset") ?? PresetOf (station);
			var tracks = PlayableStationTracks (station, preset, KeysParam ("exclude_tracks")).Take (Int ("count") ?? 10);
			var result = Expand (station);
			result ["tracks"] = new JsonObject { ["type"] = "list", ["items"] = Array (tracks.Select (t => Expand (t, 1))) };
			result ["presetIndex"] = preset;
			result ["availablePresets"] ??= Presets (station);
			result ["allowVoting"] = true;
			if (IsFreeRadio (me)) {
				var (left, seconds) = Skips ();
				result ["restrictions"] = new JsonObject { ["skips"] = left, ["secondsUntilSkipsReset"] = seconds };
			}
			return Ok (result);
		}

		// The caller's preset for a station; one the station's presets mark disabled is refused.
		static (int, string) SteerStation ()
		{
			var station = Find (Param ("station_key"));
			var preset = Int ("preset");
			if (station == null || preset == null)
				return NotFound ("station_key");
			var presets = (station ["availablePresets"] ?? data ["stationPresets"]) as JsonArray;
			if (presets != null && (preset < 0 || preset >= presets.Count || (bool?) presets [preset.Value]?["enabled"] == false
				|| IsFreeRadio (me) && (bool?) presets [preset.Value]?["freeRadio"] == false))
				return Failure (400, "steerStation: preset " + preset + " is not available");
			var kept = me ["presets"] as JsonObject ?? (JsonObject) (me ["presets"] = new JsonObject ());
			kept [Key (station)] = preset;
			return Ok (JsonValue.Create (true));
		}

		// A vote (skip, favorite, ban) on a station's track or item; a free-radio account's skips run out.
		static (int, string) Vote (string station_parameter, string item_parameter)
		{
			var vote = Param ("vote");
			if (Find (Param (station_parameter)) == null || vote == null)
				return NotFound (station_parameter);
			if (vote == "skip" && IsFreeRadio (me) && Skips ().left == 0)
				return Ok (JsonValue.Create (false));
			var votes = me ["votes"] as JsonArray ?? (JsonArray) (me ["votes"] = new JsonArray ());
			votes.Add (new JsonObject { ["station"] = Param (station_parameter), ["item"] = Param (item_parameter), ["vote"] = vote, ["date"] = Now () });
			return Ok (JsonValue.Create (true));
		}
	}
}
