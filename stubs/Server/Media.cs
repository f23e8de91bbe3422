// Stand-in of the Selbevio web service (part): what is not the API. Every address it hands out is on this
// server as the request reached it (its Host header).
//   /audio/KEY.mp3          a track's (or ad's) MP3 from audio/ (a track with no file of its own gets one by its
//                           place among the tracks); ?enc=1 gives it encrypted with the track's playback key, as
//                           an offline download is stored. GET and HEAD, with byte ranges (206, Content-Range).
//                           A track's tone is repeated to last the track's duration.
//   /images/..., /_is/...   a placeholder PNG, whatever the path.
//   /live/MOUNT             a live radio stream (streamDetails.mountPointId or callSign): MP3 sent at its bitrate,
//                           cycling through the stream's tracks (its trackKeys, else every streamable track) on a
//                           clock that started with the server; with "Icy-MetaData: 1" every icy-metaint bytes
//                           carry StreamTitle='Artist - Title';
//   /live/MOUNT/cue         the track now on air, as the live SDK's track cue point (cue_type, cue_title, ...).
//   /ads/KEY/...            an ad's impression and click addresses: recorded; an impression lowers its listener's
//                           adDebt by one.
//   /tickets/...            the ticket page of the live event whose purchaseUrl it is (its name, venue, date).
//   /debug/events[?user=K]  test hook: what the app reported (publishEvents, uploadEvents, ad pings), as JSON.
// And the API methods getAdInfo (ads of media.json; none for a subscriber), getLiveRadioStreamHistory,
// matchTrack and startLiveSession.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Server {

	static partial class Server {

		const int LiveBytesPerSecond = 4000;  // the MP3s are 32 kbit/s
		const int IcyMetaInterval = 8000;

		static readonly JsonObject media = JsonNode.Parse (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "media.json"))).AsObject ();
		static readonly ConcurrentQueue<JsonObject> events = new ConcurrentQueue<JsonObject> ();

		static string BaseUrl {
			get { return "http://" + host; }
		}

		// The paths above (and OAuth 1.0a's and the PubSub endpoint); false for any other, which Serve answers.
		static bool Route (HttpListenerContext context, NameValueCollection form)
		{
			host = context.Request.Headers ["Host"] ?? context.Request.Url.Authority;
			var path = context.Request.Url.AbsolutePath;
			if (path == "/oauth2/token" && form ["client_secret"] != null)
				client_secrets [form ["client_secret"]] = true;
			if (path == "/oauth/authorize") {
				TwitterAuthorize (context);
			} else if (path.StartsWith ("/oauth/")) {
				var (status, type, body) = OAuth1 (path, form);
				Reply (context, status, type, Encoding.UTF8.GetBytes (body));
			} else if (path.StartsWith ("/audio/") && path.EndsWith (".mp3")) {
				var key = Uri.UnescapeDataString (path.Substring (7, path.Length - 11));
				var audio = Lasting (Audio (key), Find (key));
				// "audioDelay" in the data: milliseconds each audio answer waits first, as on a slow network.
				Thread.Sleep ((int?) data ["audioDelay"] ?? 0);
				if (audio == null)
					Reply (context, 404, "text/html", Encoding.UTF8.GetBytes ("<html><body>404 Not Found: no audio for " + WebUtility.HtmlEncode (key) + "</body></html>"));
				else
					ReplyRange (context, context.Request.QueryString ["enc"] == "1" ? Ctr (TrackPlaybackKey (key), new byte [16], audio, 0) : audio);
			} else if (path.StartsWith ("/images/") || path.StartsWith ("/_is/")) {
				Reply (context, 200, "image/png", File.ReadAllBytes (Path.Combine (AppContext.BaseDirectory, "placeholder.png")));
			} else if (path.StartsWith ("/live/")) {
				var mount = path.Substring (6);
				var cue = mount.EndsWith ("/cue");
				var stream = LiveStream (cue ? mount.Substring (0, mount.Length - 4) : mount);
				if (stream == null)
					Reply (context, 404, "application/json", Encoding.UTF8.GetBytes (Error (404, "no live stream " + mount)));
				else if (cue)
					Reply (context, 200, "application/json", Encoding.UTF8.GetBytes (Cue (stream).ToJsonString ()));
				else
					new Thread (() => Live (context, stream)) { IsBackground = true }.Start ();
			} else if (path.StartsWith ("/ads/")) {
				Record (null, "adPing", JsonValue.Create (path));
				// A heard ad (its impression, which names its listener) pays one off the listener's ad debt.
				lock (data) {
					var listener = Users ().FirstOrDefault (u => (string) u ["key"] == context.Request.QueryString ["user"]);
					if (path.EndsWith ("/impression") && (int?) listener? ["adDebt"] > 0)
						listener ["adDebt"] = (int) listener ["adDebt"] - 1;
				}
				Reply (context, 200, "text/plain", new byte [0]);
			} else if (path.StartsWith ("/tickets/")) {
				JsonObject show;
				lock (data)
					show = Objects ("le").FirstOrDefault (e => (string) e ["purchaseUrl"] == path);
				Reply (context, show == null ? 404 : 200, "text/html", Encoding.UTF8.GetBytes (show == null ? "<html><body>404 Not Found: no tickets here</body></html>"
					: String.Format (System.Globalization.CultureInfo.InvariantCulture, "<html><head><title>{0}</title></head><body><h1>{0}</h1><p>{1}, {2}</p><p>{3:dddd d MMMM yyyy, HH:mm}</p></body></html>",
						WebUtility.HtmlEncode ((string) show ["eventName"]), WebUtility.HtmlEncode ((string) show ["venue"]), WebUtility.HtmlEncode ((string) show ["location"]),
						DateTime.Parse ((string) show ["startDate"], null, System.Globalization.DateTimeStyles.AdjustToUniversal))));
			} else if (path == "/debug/events") {
				var user = context.Request.QueryString ["user"];
				var list = new JsonArray ();
				foreach (var e in events.Where (e => user == null || (string) e ["user"] == user))
					list.Add (e.DeepClone ());
				Reply (context, 200, "application/json", Encoding.UTF8.GetBytes (list.ToJsonString ()));
			} else if (path == "/pubsub") {
				Task.Run (() => PubSub (context));
			} else {
				return false;
			}
			Console.Error.WriteLine ("Server: {0} {1}", context.Request.HttpMethod, context.Request.Url.PathAndQuery);
			return true;
		}

		static void Record (string user, string method, JsonNode e)
		{
			events.Enqueue (new JsonObject { ["user"] = user, ["method"] = method, ["event"] = e?.DeepClone () });
		}

		static void Reply (HttpListenerContext context, int status, string type, byte [] body)
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = type;
			context.Response.ContentLength64 = body.Length;
			if (context.Request.HttpMethod != "HEAD")
				context.Response.OutputStream.Write (body, 0, body.Length);
			context.Response.Close ();
		}

		// The whole file, or the range asked for ("bytes=N-" or "bytes=N-M") with 206 and Content-Range.
		static void ReplyRange (HttpListenerContext context, byte [] body)
		{
			var range = System.Text.RegularExpressions.Regex.Match (context.Request.Headers ["Range"] ?? "", @"^bytes=(\d+)-(\d*)$");
			context.Response.Headers ["Accept-Ranges"] = "bytes";
			if (!range.Success) {
				Reply (context, 200, "audio/mpeg", body);
				return;
			}
			long first = long.Parse (range.Groups [1].Value);
			long last = range.Groups [2].Value.Length > 0 ? Math.Min (long.Parse (range.Groups [2].Value), body.Length - 1) : body.Length - 1;
			if (first >= body.Length || last < first) {
				context.Response.Headers ["Content-Range"] = "bytes */" + body.Length;
				Reply (context, 416, "audio/mpeg", new byte [0]);
				return;
			}
			context.Response.Headers ["Content-Range"] = String.Format ("bytes {0}-{1}/{2}", first, last, body.Length);
			Reply (context, 206, "audio/mpeg", body.Skip ((int) first).Take ((int) (last - first + 1)).ToArray ());
		}

		static byte [] Audio (string key)
		{
			// The tracks whose file the server has lost (the data's missingAudio, set by /admin/set).
			if ((data ["missingAudio"] as JsonArray)?.Any (k => (string) k == key) == true)
				return null;
			var file = Path.Combine (AppContext.BaseDirectory, "audio", key + ".mp3");
			if (!key.Contains ('/') && !key.Contains ('\\') && File.Exists (file))
				return File.ReadAllBytes (file);
			var tracks = Objects ("t").Select (t => (string) t ["key"]).ToList ();
			var index = tracks.IndexOf (key);
			if (index < 0)
				return null;
			var files = Directory.GetFiles (Path.Combine (AppContext.BaseDirectory, "audio"), "t*.mp3").OrderBy (f => f, StringComparer.Ordinal).ToArray ();
			return File.ReadAllBytes (files [index % files.Length]);
		}

		// A track's audio lasts as long as the track says: its tone's MPEG-1 layer III frames (1152 samples
		// each) are repeated up to the track's duration, the tone whole each time (its first frame owes
		// nothing to the frames before it), and half a second more: the data gives a track's length in
		// whole seconds, its audio runs into the next (the app ends a track at its duration, after a seek too).
		static byte [] Lasting (byte [] tone, JsonObject track)
		{
			var seconds = (double?) track? ["duration"];
			if (tone == null || seconds == null || Type (track) != "t")
				return tone;
			int rate = new [] { 44100, 48000, 32000 } [tone [2] >> 2 & 3];
			var kbps = new [] { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
			var frames = new List<(int start, int length)> ();
			for (int i = 0; i + 4 <= tone.Length; i += frames [^1].length)
				frames.Add ((i, 144000 * kbps [tone [i + 2] >> 4] / rate + (tone [i + 2] >> 1 & 1)));
			var audio = new MemoryStream ();
			for (int k = 0; k < Math.Ceiling ((seconds.Value + 0.5) * rate / 1152); k++)
				audio.Write (tone, frames [k % frames.Count].start, frames [k % frames.Count].length);
			return audio.ToArray ();
		}

		static JsonObject LiveStream (string mount)
		{
			return Objects ("lrs").Select (o => o.AsObject ()).FirstOrDefault (o => mount.Length > 0
				&& ((string) o ["streamDetails"]?["mountPointId"] == mount || (string) o ["streamDetails"]?["callSign"] == mount));
		}

		// The stream's tracks, each with its audio.
		static List<(JsonObject track, byte [] audio)> LiveTracks (JsonObject stream)
		{
			var keys = stream ["trackKeys"]?.AsArray ().Select (k => (string) k).ToList ();
			return Objects ("t").Where (t => keys == null ? (bool?) t ["canStream"] != false : keys.Contains ((string) t ["key"]))
				.Select (t => (t.AsObject (), Audio ((string) t ["key"]))).Where (t => t.Item2 != null).ToList ();
		}

		// Which of the stream's tracks is on air at a time, and since when; going back by "ago" tracks.
		static (JsonObject track, byte [] audio, DateTime start) OnAir (List<(JsonObject track, byte [] audio)> tracks, DateTime when, int ago = 0)
		{
			long cycle = tracks.Sum (t => (long) t.audio.Length);
			long at = (long) ((when - started).TotalSeconds * LiveBytesPerSecond);
			long into = at % cycle;
			int i = 0;
			while (into >= tracks [i].audio.Length) {
				into -= tracks [i].audio.Length;
				i++;
			}
			var start = when - TimeSpan.FromSeconds ((double) into / LiveBytesPerSecond);
			for (; ago > 0; ago--) {
				i = (i + tracks.Count - 1) % tracks.Count;
				start -= TimeSpan.FromSeconds ((double) tracks [i].audio.Length / LiveBytesPerSecond);
			}
			return (tracks [i].track, tracks [i].audio, start);
		}

		static JsonObject Cue (JsonObject stream)
		{
			var tracks = LiveTracks (stream);
			if (tracks.Count == 0)
				return new JsonObject { ["cue_type"] = "unknown" };
			var (track, audio, start) = OnAir (tracks, DateTime.UtcNow);
			// A stream with an ad cue ("adCue": its VAST) has an ad break over the first half of every third
			// track; the VAST's paths become addresses on this server.
			if (stream ["adCue"] is JsonObject ad && tracks.FindIndex (t => t.track == track) % 3 == 0
				&& DateTime.UtcNow - start < TimeSpan.FromSeconds (audio.Length / 2.0 / LiveBytesPerSecond)) {
				var cue = ad.DeepClone ().AsObject ();
				cue ["ad_vast"] = ((string) ad ["ad_vast"])?.Replace (">/", ">" + BaseUrl + "/");
				return cue;
			}
			return new JsonObject {
				["cue_type"] = "track",
				["cue_title"] = (string) track ["name"],
				["track_artist_name"] = (string) track ["artist"],
				["track_album_name"] = (string) track ["album"],
				["cue_time_start"] = new DateTimeOffset (start).ToUnixTimeMilliseconds (),
				["cue_time_duration"] = audio.Length * 1000 / LiveBytesPerSecond,
				["track_cover_url"] = BaseUrl + "/images/albums/" + (string) track ["albumKey"] + ".png?i=1",
				["cue_display"] = true,
				["track_id"] = (string) track ["key"],
				["program_id"] = (string) stream ["key"]
			};
		}

		// The live stream, from the track on air at its place in it, sent at the bitrate after a short lead.
		static void Live (HttpListenerContext context, JsonObject stream)
		{
			var response = context.Response;
			try {
				var tracks = LiveTracks (stream);
				bool icy = context.Request.Headers ["Icy-MetaData"] == "1";
				response.SendChunked = true;
				response.ContentType = "audio/mpeg";
				response.Headers ["icy-name"] = (string) stream ["name"];
				if (icy)
					response.Headers ["icy-metaint"] = IcyMetaInterval.ToString ();
				if (tracks.Count == 0 || context.Request.HttpMethod == "HEAD") {
					response.Close ();
					return;
				}
				var (track, audio, start) = OnAir (tracks, DateTime.UtcNow);
				int offset = (int) ((DateTime.UtcNow - start).TotalSeconds * LiveBytesPerSecond) / 144 * 144;  // whole 144-byte frames
				var connected = DateTime.UtcNow;
				long sent = 0, until_meta = IcyMetaInterval;
				var output = response.OutputStream;
				while (true) {
					long due = (long) ((DateTime.UtcNow - connected).TotalSeconds * LiveBytesPerSecond) + 2 * LiveBytesPerSecond;
					while (sent < due) {
						if (offset >= audio.Length) {
							(track, audio, start) = OnAir (tracks, start + TimeSpan.FromSeconds ((double) audio.Length / LiveBytesPerSecond) + TimeSpan.FromMilliseconds (1));
							offset = 0;
						}
						int count = (int) Math.Min (Math.Min (audio.Length - offset, due - sent), icy ? until_meta : int.MaxValue);
						output.Write (audio, offset, count);
						offset += count;
						sent += count;
						until_meta -= count;
						if (icy && until_meta == 0) {
							var text = Encoding.UTF8.GetBytes (String.Format ("StreamTitle='{0} - {1}';", (string) track ["artist"], ((string) track ["name"]).Replace ("'", "’")));
							var block = new byte [1 + (text.Length + 15) / 16 * 16];
							block [0] = (byte) ((text.Length + 15) / 16);
							Buffer.BlockCopy (text, 0, block, 1, text.Length);
							output.Write (block, 0, block.Length);
							until_meta = IcyMetaInterval;
						}
					}
					output.Flush ();
					Thread.Sleep (250);
				}
			} catch (Exception e) when (e is IOException || e is HttpListenerException || e is ObjectDisposedException) {
				// The listener went away.
			} finally {
				try {
					response.Abort ();
				} catch (Exception) {
				}
			}
		}

		static (int, string) LiveRadioStreamHistory (NameValueCollection form)
		{
			var stream = Objects ("lrs").FirstOrDefault (o => (string) o ["key"] == form ["key"]);
			if (stream == null)
				return (400, Error (400, "getLiveRadioStreamHistory: no such stream: " + form ["key"]));
			var tracks = LiveTracks (stream.AsObject ());
			var history = new JsonArray ();
			var now = DateTime.UtcNow;
			for (int ago = 1; tracks.Count > 0 && ago <= 10; ago++) {
				var (track, _, start) = OnAir (tracks, now, ago);
				if (start < started)
					break;
				history.Add (track.DeepClone ());
			}
			return Ok (history);
		}

		static (int, string) MatchTrack (NameValueCollection form)
		{
			var items = new JsonArray ();
			foreach (var track in Objects ("t").Where (t => String.Equals ((string) t ["name"], form ["trackTitle"], StringComparison.OrdinalIgnoreCase)
				&& String.Equals ((string) t ["artist"], form ["artistName"], StringComparison.OrdinalIgnoreCase)))
				items.Add (track.DeepClone ());
			return Ok (new JsonObject { ["items"] = items });
		}

		static (int, string) StartLiveSession (JsonObject user, NameValueCollection form)
		{
			if (!Objects ("lrs").Any (o => (string) o ["key"] == form ["key"]))
				return (400, Error (400, "startLiveSession: no such stream: " + form ["key"]));
			Record ((string) user ["key"], "startLiveSession", JsonValue.Create (form ["key"]));
			return Ok (new JsonObject { ["sessionId"] = NewToken () });
		}

		// The ads of media.json, their audio, image and pings on this server; a subscriber hears none.
		static (int, string) AdInfo (JsonObject user)
		{
			var ads = new JsonArray ();
			var access = (string) CurrentAccess (user)?["subscriptionAccessType"];
			if (access == "subscription" || access == "trial" || access == "comp")
				return Ok (ads);
			foreach (var node in media ["ads"].AsArray ()) {
				var ad = node.DeepClone ().AsObject ();
				var key = (string) ad ["key"];
				ad ["surl"] = BaseUrl + "/audio/" + key + ".mp3";
				ad ["impressionUrls"] = new JsonArray (BaseUrl + "/ads/" + key + "/impression?user=" + (string) user ["key"]);
				ad ["image"] = new JsonObject {
					["url"] = BaseUrl + "/images/ads/" + key + ".png?i=1",
					["width"] = 300,
					["height"] = 250,
					["clickthroughUrl"] = BaseUrl + "/ads/" + key + "/click",
					["impressionUrls"] = new JsonArray (BaseUrl + "/ads/" + key + "/image-impression")
				};
				ads.Add (ad);
			}
			return Ok (ads);
		}
	}
}
