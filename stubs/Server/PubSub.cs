// Stand-in of the Selbevio web service (part): the publish/subscribe channel, as 003's Net/PubSubConnection
// speaks it. pubsubInfo gives {"servers":["ws://HOST/pubsub"],"topic":"/user/KEY","token":...}; on that
// WebSocket every frame is a JSON object. The client sends {"type":"connect","token":..,"caps":{..}} first,
// then {"type":"subscribe"|"unsubscribe","topic":..} and {"type":"publish","topic":..,"message":{..}}; the
// server sends {"topic":..,"message":{..}} to each subscriber of the topic, the publisher too. A user's own
// topics are "/user/KEY" and "/user/KEY/..." (player, presence, playlists, fields); "/playlist/KEY" is open to
// any user. On the presence topic a connection's connect and close are told as
// {"event":"connectionJoin"|"connectionPart","id":..,"caps":..}, and a new subscriber hears of every
// connection already there. What the service itself tells, after a call succeeded: a vote is echoed on the
// user and player topics ({"event":"vote","key":TRACK,"vote":..,"station":..}); a saved player state as
// {"event":"playerStateChanged"|"queueChanged","version":n} on the player topic; a created or deleted
// playlist as {"event":"added"|"removed","key":..} on the playlists topic; a changed playlist as
// {"event":"changed"} on its own topic.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Server {

	static partial class Server {

		class Connection {
			public string Id, User;
			public JsonNode Caps;
			public WebSocket Socket;
			public readonly HashSet<string> Topics = new HashSet<string> ();
			public readonly SemaphoreSlim Sending = new SemaphoreSlim (1);
		}

		static readonly ConcurrentDictionary<string, string> pubsub_tokens = new ConcurrentDictionary<string, string> ();
		static readonly ConcurrentDictionary<string, Connection> connections = new ConcurrentDictionary<string, Connection> ();
		static int connection_count;

		static string UserTopic (string user)
		{
			return "/user/" + user;
		}

		static (int, string) PubSubInfo (JsonObject user)
		{
			var token = NewToken ();
			pubsub_tokens [token] = (string) user ["key"];
			return Ok (new JsonObject {
				["servers"] = new JsonArray ("ws://" + host + "/pubsub"),
				["topic"] = UserTopic ((string) user ["key"]),
				["token"] = token
			});
		}

		static async Task PubSub (HttpListenerContext context)
		{
			if (!context.Request.IsWebSocketRequest) {
				Reply (context, 400, "application/json", Encoding.UTF8.GetBytes (Error (400, "pubsub: a WebSocket only")));
				return;
			}
			var connection = new Connection { Id = "c" + Interlocked.Increment (ref connection_count) };
			try {
				connection.Socket = (await context.AcceptWebSocketAsync (null)).WebSocket;
				var buffer = new byte [8192];
				var frame = new StringBuilder ();
				while (connection.Socket.State == WebSocketState.Open) {
					var received = await connection.Socket.ReceiveAsync (new ArraySegment<byte> (buffer), CancellationToken.None);
					if (received.MessageType == WebSocketMessageType.Close)
						break;
					frame.Append (Encoding.UTF8.GetString (buffer, 0, received.Count));
					if (!received.EndOfMessage)
						continue;
					var json = JsonNode.Parse (frame.ToString ()).AsObject ();
					frame.Clear ();
					if (!Frame (connection, json))
						break;
				}
			} catch (Exception e) {
				Console.Error.WriteLine ("Server: pubsub {0}: {1}", connection.Id, e.Message);
			}
			if (connection.User != null && connections.TryRemove (connection.Id, out _))
				Publish (UserTopic (connection.User) + "/presence", new JsonObject { ["event"] = "connectionPart", ["id"] = connection.Id, ["caps"] = connection.Caps?.DeepClone () });
			try {
				await connection.Socket.CloseAsync (WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
			} catch (Exception) {
			}
			connection.Socket?.Dispose ();
		}

		// One frame from a client; false ends its connection.
		static bool Frame (Connection connection, JsonObject json)
		{
			var type = (string) json ["type"];
			var topic = (string) json ["topic"];
			Console.Error.WriteLine ("Server: pubsub {0} {1} {2}", connection.Id, type, topic);
			if (type == "connect") {
				if (connection.User != null || !pubsub_tokens.TryGetValue ((string) json ["token"] ?? "", out connection.User))
					return false;
				connection.Caps = json ["caps"]?.DeepClone ();
				connections [connection.Id] = connection;
				Publish (UserTopic (connection.User) + "/presence", new JsonObject { ["event"] = "connectionJoin", ["id"] = connection.Id, ["caps"] = connection.Caps?.DeepClone () });
				return true;
			}
			// Before connect, or a topic of another user's: refused.
			if (connection.User == null || topic == null)
				return false;
			if (topic != UserTopic (connection.User) && !topic.StartsWith (UserTopic (connection.User) + "/") && !topic.StartsWith ("/playlist/"))
				return false;
			switch (type) {
			case "subscribe":
				lock (connection.Topics)
					connection.Topics.Add (topic);
				if (topic == UserTopic (connection.User) + "/presence") {
					foreach (var other in connections.Values.Where (c => c.User == connection.User))
						Send (connection, topic, new JsonObject { ["event"] = "connectionJoin", ["id"] = other.Id, ["caps"] = other.Caps?.DeepClone () });
				}
				return true;
			case "unsubscribe":
				lock (connection.Topics)
					connection.Topics.Remove (topic);
				return true;
			case "publish":
				Publish (topic, json ["message"]?.AsObject () ?? new JsonObject ());
				return true;
			default:
				return false;
			}
		}

		// The message to every connection subscribed to the topic.
		static void Publish (string topic, JsonObject message)
		{
			foreach (var connection in connections.Values) {
				bool subscribed;
				lock (connection.Topics)
					subscribed = connection.Topics.Contains (topic);
				if (subscribed)
					Send (connection, topic, message);
			}
		}

		static void Send (Connection connection, string topic, JsonObject message)
		{
			var bytes = Encoding.UTF8.GetBytes (new JsonObject { ["topic"] = topic, ["message"] = message.DeepClone () }.ToJsonString ());
			connection.Sending.Wait ();
			try {
				connection.Socket.SendAsync (new ArraySegment<byte> (bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait ();
			} catch (Exception e) {
				Console.Error.WriteLine ("Server: pubsub {0}: {1}", connection.Id, e.Message);
			} finally {
				connection.Sending.Release ();
			}
		}

		// What the service tells the user's devices after an API call succeeded (see the head of this file).
		static void Echo (NameValueCollection form, string authorization, int status, string body)
		{
			const string bearer = "Bearer";
			var token = authorization != null && authorization.StartsWith (bearer) ? authorization.Substring (bearer.Length).Trim () : "";
			if (status != 200 || !access_tokens.TryGetValue (token, out Grant grant) || grant.User == null)
				return;
			var user = UserTopic ((string) grant.User ["key"]);
			var result = JsonNode.Parse (body) ["result"];
			switch (form ["method"]) {
			case "voteForTrackOnStation":
				var vote = new JsonObject { ["event"] = "vote", ["key"] = form ["track_key"], ["vote"] = form ["vote"], ["station"] = form ["station_key"] };
				Publish (user, vote);
				Publish (user + "/player", vote);
				break;
			case "savePlayerState":
				Publish (user + "/player", new JsonObject { ["event"] = "playerStateChanged", ["version"] = result? ["playerStateVersion"]?.DeepClone () });
				Publish (user + "/player", new JsonObject { ["event"] = "queueChanged", ["version"] = result? ["queueVersion"]?.DeepClone () });
				break;
			case "createPlaylist":
				if (result is JsonObject && result ["key"] != null)
					Publish (user + "/playlists", new JsonObject { ["event"] = "added", ["key"] = (string) result ["key"] });
				break;
			case "deletePlaylist":
				Publish (user + "/playlists", new JsonObject { ["event"] = "removed", ["key"] = form ["playlist"] });
				break;
			case "addToPlaylist":
			case "removeFromPlaylist":
			case "setPlaylistOrder":
			case "setPlaylistFields":
			case "setPlaylistCollaborationMode":
			case "setPlaylistPublished":
			case "setPlaylistArtwork":
				Publish ("/playlist/" + form ["playlist"], new JsonObject { ["event"] = "changed" });
				break;
			}
		}
	}
}
