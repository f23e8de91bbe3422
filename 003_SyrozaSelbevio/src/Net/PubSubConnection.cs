using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Hyena;
using Hyena.Json;
using Syroza.Data;

namespace Syroza.Selbevio.Net
{
    /// <summary>
    /// This device's link to the service's publish/subscribe channel, over which a user's devices
    /// and the server tell each other what changed. It stays connected while at least one listener
    /// is registered, and reconnects after a drop.
    ///
    /// The channel is a WebSocket to the first server named by "pubsubInfo". Every frame is a JSON
    /// object: the client sends {"type":"connect","token":..,"caps":{"player":{"name":..}}} first,
    /// then {"type":"subscribe"|"unsubscribe","topic":..} and {"type":"publish","topic":..,"message":..};
    /// the server sends {"topic":..,"message":{..}}.
    /// </summary>
    public class PubSubConnection
    {
        const string TAG = "PubSubConnection";
        static readonly TimeSpan ReconnectDelay = TimeSpan.FromSeconds (10);

        public static readonly PubSubConnection Instance = new PubSubConnection ();

        readonly Dictionary<string, object> listeners = new Dictionary<string, object> ();
        readonly object socket_lock = new object ();
        ClientWebSocket socket;
        PubSubInfo info;
        // A failed connect waits to be retried, with no attempt running.
        bool retry_pending;

        public event Action<PubSubState, PubSubState> PubSubStateChanged;
        public event Action<string, JsonObject> MessageReceived;

        public PubSubState CurrentState { get; private set; }

        /// <summary>
        /// This device's player is named after the device; a name that extends it still means
        /// this device.
        /// </summary>
        public string BasePlayerName { get { return Session.DeviceId; } }
        public string PlayerName { get { return BasePlayerName; } }

        public string UserTopic { get { return info == null ? null : info.UserTopic; } }
        public string PlayerTopic { get { return UserTopic + "/player"; } }
        public string PresenceTopic { get { return UserTopic + "/presence"; } }
        public string PlaylistsTopic { get { return UserTopic + "/playlists"; } }
        public string UserFieldsTopic { get { return UserTopic + "/fields"; } }

        public string PlaylistTopic (ObjectKey playlist)
        {
            return "/playlist/" + playlist;
        }

        /// <summary>
        /// True when the listener set changed: the first listener starts the connection, and a new
        /// one while a failed connect waits to be retried (one made before sign-in) tries again at
        /// once, so it subscribes the topics it asks for (the playlists') as soon as it can.
        /// </summary>
        public bool RegisterListener (string tag, object listener)
        {
            lock (listeners) {
                if (listeners.ContainsKey (tag)) {
                    return false;
                }
                listeners [tag] = listener;
                if (listeners.Count == 1 || retry_pending) {
                    Connect ();
                }
                return true;
            }
        }

        /// <summary>
        /// True when the listener set changed: the last listener gone closes the connection.
        /// </summary>
        public bool DeregisterListener (string tag)
        {
            lock (listeners) {
                if (!listeners.Remove (tag)) {
                    return false;
                }
                if (listeners.Count == 0) {
                    Disconnect ();
                }
                return true;
            }
        }

        public bool IsListenerRegistered (string tag)
        {
            lock (listeners) {
                return listeners.ContainsKey (tag);
            }
        }

        public void SubscribeToTopic (string topic)
        {
            Send (new JsonObject { { "type", "subscribe" }, { "topic", topic } });
        }

        public void UnsubscribeFromTopic (string topic)
        {
            Send (new JsonObject { { "type", "unsubscribe" }, { "topic", topic } });
        }

        public void Publish (string topic, string message)
        {
            Send (new JsonObject { { "type", "publish" }, { "topic", topic }, { "message", JsonObject.FromString (message) } });
        }

        void SetState (PubSubState state)
        {
            var old_state = CurrentState;
            if (old_state == state) {
                return;
            }
            CurrentState = state;
            Log.Info (TAG, "{0} -> {1}", old_state, state);
            ThreadAssist.ProxyToMainIfNotNull (PubSubStateChanged, handler => handler (old_state, state));
        }

        void Connect ()
        {
            retry_pending = false;
            SetState (CurrentState == PubSubState.Disconnected ? PubSubState.Connecting : PubSubState.Reconnecting);
            SelbevioServices.WebService.GetPubSubInfo (result => {
                if (!result.Success || result.Result.ServerList.Count == 0) {
                    Log.Warning (TAG, "No pubsub server: {0}", result.Exception);
                    ScheduleReconnect ();
                    return;
                }
                info = result.Result;
                Task.Run (() => Run (new Uri (info.ServerList [0])));
            });
        }

        async Task Run (Uri server)
        {
            var client = new ClientWebSocket ();
            try {
                await client.ConnectAsync (server, CancellationToken.None);
                lock (socket_lock) {
                    socket = client;
                }
                Send (new JsonObject { { "type", "connect" }, { "token", info.Token },
                    { "caps", new JsonObject { { "player", new JsonObject { { "name", PlayerName } } } } } });
                SetState (PubSubState.Connected);

                var buffer = new byte [8192];
                var frame = new StringBuilder ();
                while (client.State == WebSocketState.Open) {
                    var received = await client.ReceiveAsync (new ArraySegment<byte> (buffer), CancellationToken.None);
                    if (received.MessageType == WebSocketMessageType.Close) {
                        break;
                    }
                    frame.Append (Encoding.UTF8.GetString (buffer, 0, received.Count));
                    if (received.EndOfMessage) {
                        var json = JsonObject.FromString (frame.ToString ());
                        frame.Clear ();
                        var topic = json.GetValueOrDefault<string> ("topic");
                        var message = json.GetValueOrDefault<JsonObject> ("message");
                        ThreadAssist.ProxyToMainIfNotNull (MessageReceived, handler => handler (topic, message));
                    }
                }
            } catch (Exception e) {
                Log.Warning (TAG, "Pubsub connection to {0} lost: {1}", server, e.Message);
            }
            lock (socket_lock) {
                if (socket == client) {
                    socket = null;
                }
            }
            client.Dispose ();
            ScheduleReconnect ();
        }

        void ScheduleReconnect ()
        {
            lock (listeners) {
                if (listeners.Count == 0) {
                    return;
                }
                retry_pending = true;
            }
            SetState (PubSubState.Reconnecting);
            Future.ScheduleOnce (ReconnectDelay, () => {
                lock (listeners) {
                    if (listeners.Count > 0 && retry_pending) {
                        Connect ();
                    }
                }
            });
        }

        void Disconnect ()
        {
            retry_pending = false;
            ClientWebSocket client;
            lock (socket_lock) {
                client = socket;
                socket = null;
            }
            SetState (PubSubState.Disconnected);
            if (client != null) {
                client.Abort ();
            }
        }

        /// <summary>
        /// Frames are dropped while disconnected; the subscribers subscribe again on Connected.
        /// </summary>
        void Send (JsonObject frame)
        {
            lock (socket_lock) {
                if (socket == null) {
                    Log.Info (TAG, "Not connected, dropping {0}", frame.GetValueOrDefault<string> ("type"));
                    return;
                }
                socket.SendAsync (new ArraySegment<byte> (Encoding.UTF8.GetBytes (frame.ToString ())),
                    WebSocketMessageType.Text, true, CancellationToken.None).Wait ();
            }
        }
    }
}
