// Stand-in of a cast device on the device's network (a TV) and of the receiver application a sender
// launches on it. Told a user's pubsub channel ({"servers":[..],"topic":..,"token":..}), the receiver
// joins it as another player of that user (the frames of 003's Net/PubSubConnection), announces itself
// as the active player, answers master queries and keeps the remote commands it is sent; stopped, it
// shuts down as master and leaves. It plays no sound.
//   cast     the receiver's state: application, master or not, volume, last remote command
using System;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Cast;
using Android.Util;

namespace Device {

	class CastReceiver : ICastReceiver {

		const string TAG = "CastReceiver";
		const string PlayerName = "cast-living-room";
		static readonly CastReceiver instance = new CastReceiver ();

		readonly object sync = new object ();
		string application;
		ClientWebSocket socket;
		string topic;
		bool master;
		double volume = 0.5;
		string last_command;

		// The one cast device on the device's network.
		public static void Install ()
		{
			CastDevice.Publish ("living-room", instance);
		}

		/// <summary>
		/// The name is fixed here; a real cast device reports the name its owner gave it.
		/// </summary>
		public string FriendlyName {
			get { return "Living Room TV"; }
		}

		public double Volume {
			get { lock (sync) return volume; }
			set {
				lock (sync)
					volume = value;
				Log.Info (TAG, string.Format ("Volume {0:0.00}", value));
			}
		}

		/// <summary>
		/// This only records the id, where a real cast device loads and runs that application's
		/// receiver.
		/// </summary>
		public void Launch (string applicationId)
		{
			lock (sync)
				application = applicationId;
			Log.Info (TAG, "Launched " + applicationId);
		}

		/// <summary>
		/// The namespace is ignored here, so a message on any namespace is read as a channel; a
		/// cast device passes a message only to the handler registered for its namespace.
		/// </summary>
		public void OnMessage (string nameSpace, string message)
		{
			var channel = JsonNode.Parse (message);
			var servers = channel? ["servers"] as JsonArray;
			if (servers == null || servers.Count == 0)
				return;
			Task.Run (() => Join (new Uri ((string) servers [0]), (string) channel ["topic"], (string) channel ["token"]));
		}

		public void Stop ()
		{
			ClientWebSocket leaving;
			bool was_master;
			lock (sync) {
				leaving = socket;
				was_master = master;
				socket = null;
				master = false;
				application = null;
			}
			if (leaving == null)
				return;
			if (was_master)
				Send (leaving, new JsonObject { ["type"] = "publish", ["topic"] = topic + "/player", ["message"] = new JsonObject { ["event"] = "masterShutdown" } });
			try {
				leaving.CloseAsync (WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).Wait (5000);
			} catch (Exception) {
			}
			Log.Info (TAG, "Stopped");
		}

		async Task Join (Uri server, string user_topic, string token)
		{
			var client = new ClientWebSocket ();
			try {
				await client.ConnectAsync (server, CancellationToken.None);
				lock (sync) {
					socket = client;
					topic = user_topic;
					master = true;
				}
				Send (client, new JsonObject { ["type"] = "connect", ["token"] = token,
					["caps"] = new JsonObject { ["player"] = new JsonObject { ["name"] = PlayerName, ["canRemote"] = true, ["canVolume"] = true } } });
				Send (client, new JsonObject { ["type"] = "subscribe", ["topic"] = user_topic });
				Send (client, new JsonObject { ["type"] = "subscribe", ["topic"] = user_topic + "/player" });
				AnnounceActivePlayer (client);
				Log.Info (TAG, "Joined " + user_topic + " as the active player");

				var buffer = new byte [8192];
				var frame = new StringBuilder ();
				while (client.State == WebSocketState.Open) {
					var received = await client.ReceiveAsync (new ArraySegment<byte> (buffer), CancellationToken.None);
					if (received.MessageType == WebSocketMessageType.Close)
						break;
					frame.Append (Encoding.UTF8.GetString (buffer, 0, received.Count));
					if (!received.EndOfMessage)
						continue;
					var json = JsonNode.Parse (frame.ToString ());
					frame.Clear ();
					OnFrame (client, json? ["message"] as JsonObject);
				}
			} catch (Exception e) {
				Log.Warn (TAG, "Pubsub: " + e.Message);
			}
			lock (sync) {
				if (socket == client) {
					socket = null;
					master = false;
				}
			}
		}

		void OnFrame (ClientWebSocket client, JsonObject message)
		{
			if (message == null)
				return;
			switch ((string) message ["event"]) {
			case "masterQuery":
				if (IsMaster)
					AnnounceActivePlayer (client);
				break;
			case "activePlayer":
			case "masterPlayer":
				// Another player of the user's took over.
				if ((string) message ["name"] != PlayerName) {
					lock (sync)
						master = false;
				}
				break;
			case "remote":
				var command = message ["command"]?.ToJsonString ();
				lock (sync)
					last_command = command;
				Log.Info (TAG, "Remote command " + command);
				break;
			}
		}

		bool IsMaster {
			get { lock (sync) return master; }
		}

		void AnnounceActivePlayer (ClientWebSocket client)
		{
			Send (client, new JsonObject { ["type"] = "publish", ["topic"] = topic + "/player",
				["message"] = new JsonObject { ["event"] = "activePlayer", ["name"] = PlayerName, ["playState"] = 0 } });
		}

		static void Send (ClientWebSocket client, JsonObject frame)
		{
			var bytes = Encoding.UTF8.GetBytes (frame.ToJsonString ());
			lock (client)
				client.SendAsync (new ArraySegment<byte> (bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait ();
		}

		// What the TV shows.
		public static string State ()
		{
			lock (instance.sync) {
				if (instance.application == null)
					return instance.FriendlyName + ": idle";
				return string.Format ("{0}: {1}, {2}, volume {3:0.00}{4}", instance.FriendlyName, instance.application,
					instance.master ? "master" : "not master", instance.volume,
					instance.last_command == null ? "" : ", last command " + instance.last_command);
			}
		}
	}

	static partial class Controls {

		static void AddCast ()
		{
			Add ("cast", a => CastReceiver.State ());
		}
	}
}
