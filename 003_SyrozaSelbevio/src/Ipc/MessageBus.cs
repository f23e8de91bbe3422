/*
 * Runs a peer-aware message bus on top of an IsolatedStorageMessageQueue named after the bus.
 * Subclasses supply the monitor through OnStartBusMonitor, OnStopBusMonitor and
 * OnSignalBusMonitor, and drive it with the protected hooks. BusMonitorStarted must come before
 * BusMonitorPreIterationLoop, because that method sends Hello and Ping and Send throws unless the
 * bus is running. Each BusMonitorLoopIteration drains the queue, answers pings, tracks peers and
 * raises MessagesAvailable, and BusMonitorStopped disposes the queue. Peers are other senders seen
 * recently, and whether any exist decides both the poll interval and whether non-Hello messages
 * are written.
 */
using System;
using System.Collections.Generic;

using Syroza.Selbevio.Ipc.Messages;

namespace Syroza.Selbevio.Ipc {
    public abstract class MessageBus : IMessageBus, IDisposable {

        const string TAG = "MessageBus";

        #region Configuration

        /// <summary>
        /// Pings repeat only while peers exist and at least this long after the previous one. A
        /// peer that sends nothing, not even a pong, for PEER_EXPIRATION_TIME is dropped, so three
        /// ping intervals fit in one expiry window.
        /// </summary>
        static readonly TimeSpan PING_TIMEOUT              = TimeSpan.FromSeconds (5);
        static readonly TimeSpan PEER_EXPIRATION_TIME      = TimeSpan.FromSeconds (15);
        /// <summary>
        /// BusMonitorSleepTime switches between these two: slow polling when no peer is known, fast
        /// polling once any peer is.
        /// </summary>
        static readonly TimeSpan NO_PEERS_POLL_TIMEOUT     = TimeSpan.FromSeconds (2);
        static readonly TimeSpan ACTIVE_PEERS_POLL_TIMEOUT = TimeSpan.FromMilliseconds (100);

        #endregion
        #region State

        /// <summary>
        /// Serializes Start, Stop, SignalBusMonitor and the error shutdown, so run-state changes
        /// happen one at a time.
        /// </summary>
        readonly object entrypoint_lock = new object ();
        StreamMessageFactory message_factory;
        IsolatedStorageMessageQueue message_queue;
        bool is_disposed;

        /// <summary>
        /// Maps each foreign sender name to the UTC time its last message was dequeued. A new map
        /// is created on every Start, and the field is nulled when resources are disposed.
        /// </summary>
        Dictionary<string, DateTime> peer_bus_monitors;
        /// <summary>
        /// Starts at DateTime's default value, so the first iteration that has a peer pings at
        /// once.
        /// </summary>
        DateTime last_ping_time;

        protected TimeSpan BusMonitorSleepTime { get; private set; }

        #endregion
        #region Public Interface
        public string BusName { get; private set; }
        public string Sender { get; private set; }
        /// <summary>
        /// When false and no peer is known, only HelloMessages are written and everything else is
        /// discarded.
        /// </summary>
        public bool AlwaysSendMessages { get; set; }
        public bool ClearOnStart { get; set; }
        public bool IsConnected { get; set; }

        bool is_running;
        public bool IsRunning {
            get {
                return is_running;
            }
            // RunStatusChanged fires only on an actual change, so repeated BusMonitorStarted calls
            // raise it once.
            private set {
                if (is_running != value) {
                    is_running = value;
                    OnRunStatusChanged ();
                }
            }
        }

        public MessageBus (StreamMessageFactory messageFactory, string busName, string sender)
        {
            if (messageFactory == null)
                throw new ArgumentNullException ("messageFactory");
            if (String.IsNullOrEmpty (busName))
                throw new ArgumentNullException ("busName");
            if (String.IsNullOrEmpty (sender))
                throw new ArgumentNullException ("sender");

            message_factory = messageFactory;

            BusName = busName;
            Sender = sender;
        }
        
        #region Connect/Disconnect

        ~MessageBus ()
        {
            Dispose (false);
        }
        
        public void Dispose ()
        {
            Dispose (true);
            GC.SuppressFinalize (this);
        }
        
        /// <summary>
        /// The finalizer path does nothing, so resources are released only by an explicit Dispose,
        /// which stops the monitor first. Stop runs before is_disposed is set because Stop itself
        /// checks for disposal.
        /// </summary>
        void Dispose (bool disposing)
        {
            if (is_disposed || !disposing) {
                return;
            }
            
            Stop ();
            is_disposed = true;
        }

        protected virtual void DisposeResources ()
        {
            peer_bus_monitors = null;
            
            if (message_queue != null) {
                message_queue.Dispose ();
                message_queue = null;
            }
        }

        protected void CheckDisposed ()
        {
            if (is_disposed) {
                throw new ObjectDisposedException ("this");
            }
        }

        #endregion
        #region Monitoring

        public void Start ()
        {
            lock (entrypoint_lock) {
                CheckDisposed ();

                if (IsRunning)
                    return;
                
                // Start only prepares state and asks the subclass to launch the monitor. IsRunning
                // stays false until the subclass calls BusMonitorStarted.
                BusMonitorSleepTime = NO_PEERS_POLL_TIMEOUT;
                peer_bus_monitors = new Dictionary<string, DateTime> ();
                OnStartBusMonitor ();
            }
        }

        public void SignalBusMonitor ()
        {
            lock (entrypoint_lock) {
                OnSignalBusMonitor ();
            }
        }

        protected void BusMonitorStarted ()
        {
            IsRunning = true;
        }
        
        /// <summary>
        /// Disposes the queue and forgets all peers before reporting the bus as stopped.
        /// </summary>
        protected void BusMonitorStopped ()
        {
            DisposeResources ();
            IsRunning = false;
        }
        
        public void Stop ()
        {
            lock (entrypoint_lock) {
                CheckDisposed ();

                if (!IsRunning) {
                    return;
                }
                
                OnStopBusMonitor ();
            }
        }

        protected abstract void OnStartBusMonitor ();
        protected abstract void OnStopBusMonitor ();
        protected abstract void OnSignalBusMonitor ();

        #endregion
        #region Events

        protected virtual void OnRunStatusChanged ()
        {
            var handler = RunStatusChanged;
            if (handler != null) {
                handler (this, System.EventArgs.Empty);
            }
        }
        
        public event EventHandler RunStatusChanged;
        
        /// <summary>
        /// Exceptions from subscribers are logged and swallowed, so a throwing handler does not
        /// abort the loop iteration that raised the event.
        /// </summary>
        protected virtual void OnMessagesAvailable (List<Syroza.Selbevio.Ipc.Messages.Message> messages)
        {
            try {
                var handler = MessagesAvailable;
                if (handler != null) {
                    handler (this, new MessagesAvailableEventArgs (messages));
                }
            } catch (Exception e) {
                Hyena.Log.Error (TAG, e, "Unhandled exception in handler for MessagesAvailable event");
            }
        }
        
        public event EventHandler<MessagesAvailableEventArgs> MessagesAvailable;

        #endregion
        #region Commmuication

        /// <summary>
        /// Unlike Send, this does nothing when the bus is stopped instead of throwing.
        /// </summary>
        public void SendIfRunning (params Message [] messages)
        {
            if (IsRunning) {
                Send (messages);
            }
        }
        
        public virtual void Send (params Message [] messages)
        {
            CommitMessageToBus (messages);
        }

        protected void CommitMessageToBus (IEnumerable<Syroza.Selbevio.Ipc.Messages.Message> messages)
        {
            CheckDisposed ();
            if (!IsRunning)
                throw new InvalidOperationException ("MessageBus is not running");

            // Sends from the monitor and from other threads both take a lock on the queue object
            // before writing.
            if (AlwaysSendMessages || peer_bus_monitors.Count > 0) {
                lock (message_queue) {
                    message_queue.Enqueue (messages);
                }
            } else {
                foreach (var message in messages) {
                    // HACK so we can wake up the bus monitor
                    if (message is HelloMessage) {
                        lock (message_queue) {
                            message_queue.Enqueue (message);
                        }
                    }
                }
            }
        }

        public void PingAll ()
        {
            Send (new PingMessage (Sender));
        }

        #endregion

        /// <summary>
        /// Used when the monitor loop fails. It logs, then tears down under the entry lock so it
        /// does not overlap Start or Stop.
        /// </summary>
        protected void BusMonitorException (Exception e)
        {
            Hyena.Log.Error (TAG, e, "{0}: BusMonitorException: stopping", Sender);
            lock (entrypoint_lock) {
                DisposeResources ();
                IsRunning = false;
            }
        }

        protected void BusMonitorPreIterationLoop ()
        {
            // The queue file is named after BusName, so every bus with that name in any process
            // shares it. ClearOnStart also wipes other senders' pending messages.
            message_queue = new IsolatedStorageMessageQueue (message_factory, BusName, Sender);
            
            if (ClearOnStart) {
                message_queue.Clear ();
            }

            // No peer is known yet, so the Hello passes the no-peer filter but the ping is dropped
            // unless AlwaysSendMessages is set.
            Send (new HelloMessage (Sender));
            PingAll ();
        }
        
        protected void BusMonitorPostIterationLoop ()
        {
            Send (new GoodbyeMessage (Sender));
        }

        #region Implementation of the bus monitor loop

        protected void BusMonitorLoopIteration (bool alwaysRaiseMessagesAvailable)
        {
            // Captured before handling so CheckPeers can tell whether this batch, or expiry,
            // changed the peer count.
            int previous_peer_count = peer_bus_monitors.Count;

            List<Message> messages;

            lock (message_queue) {
                messages = message_queue.DequeueAll ();
            }

            // DequeueAll gives null for an empty file and an empty list when every record was this
            // sender's own, and both count as no messages here. Hello and Goodbye reach
            // subscribers as well as updating peers, while Ping and Pong are consumed.
            if (messages != null && messages.Count > 0) {
                var unhandled = new List<Message> ();
                foreach (var message in messages) {
                    if (!HandleMessage (message))
                        unhandled.Add (message);
                }

                OnMessagesAvailable (unhandled);
            } else if (alwaysRaiseMessagesAvailable) {
                OnMessagesAvailable (new List<Message> ());
            }

            CheckPeers (previous_peer_count);

            // Example: with one peer and the last ping 6 s ago, 6 > 5 triggers a ping. The peer's
            // pong then refreshes its timestamp on a later iteration.
            if (peer_bus_monitors.Count > 0 && DateTime.UtcNow - last_ping_time > PING_TIMEOUT) {
                last_ping_time = DateTime.UtcNow;
                PingAll ();
            }
        }
        
        /// <summary>
        /// Uses two passes because entries cannot be removed while the dictionary is being
        /// enumerated. The sleep time is rewritten only when the count changed. For example, going
        /// from 0 peers to 1 sets 100 ms, and going from 2 to 0 sets 2 s.
        /// </summary>
        private void CheckPeers (int previousPeerCount)
        {
            var expired_queue = new Queue<string> ();
            var now = DateTime.UtcNow;
            foreach (var peer in peer_bus_monitors) {
                if (now - peer.Value > PEER_EXPIRATION_TIME) {
                    expired_queue.Enqueue (peer.Key);
                }
            }
            
            while (expired_queue.Count > 0) {
                string peer_name = expired_queue.Dequeue ();
                peer_bus_monitors.Remove (peer_name);
            }
            
            if (peer_bus_monitors.Count == previousPeerCount) {
                return;
            }

            if (peer_bus_monitors.Count == 0) {
                BusMonitorSleepTime = NO_PEERS_POLL_TIMEOUT;
            } else {
                BusMonitorSleepTime = ACTIVE_PEERS_POLL_TIMEOUT;
            }
        }

        private bool HandleMessage (Message message)
        {
            // Every dequeued message refreshes its sender's last-seen time, including a Goodbye,
            // whose entry is then removed just after.
            peer_bus_monitors[message.Sender] = DateTime.UtcNow;
            if (message is HelloMessage) {
                HandleHelloMessage (message);
                return false;
            } else if (message is GoodbyeMessage) {
                HandleGoodbyeMessage (message);
                return false;
            } else if (message is PingMessage) {
                HandlePingMessage ((PingMessage) message);
            } else if (message is PongMessage) {
                HandlePongMessage ((PongMessage) message);
            } else {
                return false;
            }
            
            return true;
        }

        private void HandleHelloMessage (Message message)
        {
        }

        private void HandleGoodbyeMessage (Message message)
        {
            peer_bus_monitors.Remove (message.Sender);
        }

        private void HandlePongMessage (PongMessage message)
        {
        }

        /// <summary>
        /// The ping's sender was just recorded as a peer, so this pong passes the peer check in
        /// CommitMessageToBus and is queued.
        /// </summary>
        private void HandlePingMessage (PingMessage message)
        {
            Send (new PongMessage (Sender, message));
        }

        #endregion

        #endregion
    }
}
