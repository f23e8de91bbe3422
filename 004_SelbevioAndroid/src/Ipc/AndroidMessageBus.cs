using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.OS;
using Hyena;
using Syroza.Selbevio.Ipc;

using IpcMessage = Syroza.Selbevio.Ipc.Messages.Message;

namespace Selbevio.Android.Ipc
{
    /// <summary>
    /// Carries the IPC messages between the UI process and the player service through Messengers:
    /// the UI binds PlayerService (ConnectionManager) and gets the service's InboundMessenger; the
    /// service, listening to connections, answers to the ReplyTo of the messages it gets.
    /// Messages sent while not connected wait until the connection is made; in the service's
    /// process its own handlers get them as well.
    /// </summary>
    public class AndroidMessageBus : IMessageBus
    {
        private const string TAG = "AndroidMessageBus";
        private const int MSG_IPC_MESSAGES = 1;
        private const string MessagesKey = "messages";

        private readonly StreamMessageFactory message_factory = new SelbevioStreamMessageFactory ();
        private readonly List<IpcMessage> pending_messages = new List<IpcMessage> ();
        private readonly Handler main_handler = new Handler (Looper.MainLooper);
        private Messenger outbound_messenger;
        private bool started;

        public AndroidMessageBus ()
        {
            InboundMessenger = new Messenger (new InboundHandler (this));
            ConnectionManager = new Connection (this);
            // The bus is made during the process's start; the looper's next turn comes after it.
            main_handler.Post (() => started = true);
        }

        public event EventHandler<MessagesAvailableEventArgs> MessagesAvailable;

        public bool ListenToConnections { get; set; }

        public Messenger InboundMessenger { get; private set; }

        public IServiceConnection ConnectionManager { get; private set; }

        public bool IsConnected { get; set; }

        public void SendIfRunning (params IpcMessage [] messages)
        {
            if (IsConnected) {
                Send (messages);
            }
        }

        public void Send (params IpcMessage [] messages)
        {
            // In the player service's process (the side that listens to connections) its own
            // handlers get what it sends too, on the main thread and at once from it, as on the
            // in-process bus: the live player there obeys the player backend's commands. What is
            // sent during the process's start waits for the main looper's next turn, so that no
            // handler runs in the middle of it (the player backend before its players exist).
            if (ListenToConnections && messages.Length > 0) {
                if (started) {
                    ThreadAssist.ProxyToMain (() => Deliver (Write (messages)));
                } else {
                    main_handler.Post (() => Deliver (Write (messages)));
                }
            }

            Messenger messenger;
            lock (pending_messages) {
                pending_messages.AddRange (messages);
                messenger = outbound_messenger;
                if (!IsConnected || messenger == null) {
                    return;
                }
                messages = pending_messages.ToArray ();
                pending_messages.Clear ();
            }
            if (messages.Length == 0) {
                return;
            }

            var message = global::Android.OS.Message.Obtain ();
            message.What = MSG_IPC_MESSAGES;
            message.ReplyTo = InboundMessenger;
            message.Data.PutByteArray (MessagesKey, Write (messages));
            try {
                messenger.Send (message);
            } catch (Exception e) {
                Log.Error (TAG, e, "Could not send messages");
                Disconnect ();
            }
        }

        private void Connect (Messenger messenger)
        {
            lock (pending_messages) {
                outbound_messenger = messenger;
                IsConnected = true;
            }
            // Sends what waited for the connection
            Send ();
        }

        private void Disconnect ()
        {
            lock (pending_messages) {
                outbound_messenger = null;
                IsConnected = false;
            }
        }

        private byte [] Write (IpcMessage [] messages)
        {
            using (var stream = new MemoryStream ())
            using (var writer = new BinaryWriter (stream)) {
                writer.Write (messages.Length);
                foreach (var message in messages) {
                    message_factory.Write (writer, message, message.Sender ?? TAG);
                }
                writer.Flush ();
                return stream.ToArray ();
            }
        }

        private List<IpcMessage> Read (byte [] data)
        {
            var messages = new List<IpcMessage> ();
            using (var reader = new BinaryReader (new MemoryStream (data))) {
                int count = reader.ReadInt32 ();
                for (int i = 0; i < count; i++) {
                    string sender;
                    messages.Add (message_factory.Read (reader, out sender));
                }
            }
            return messages;
        }

        private void OnInboundMessage (global::Android.OS.Message message)
        {
            if (message.What != MSG_IPC_MESSAGES) {
                return;
            }

            if (ListenToConnections && message.ReplyTo != null && message.ReplyTo != outbound_messenger) {
                Connect (message.ReplyTo);
            }

            var data = message.Data.GetByteArray (MessagesKey);
            if (data == null) {
                return;
            }

            Deliver (data);
        }

        private void Deliver (byte [] data)
        {
            try {
                var handler = MessagesAvailable;
                if (handler != null) {
                    handler (this, new MessagesAvailableEventArgs (Read (data)));
                }
            } catch (Exception e) {
                Log.Error (TAG, e, "Exception handling messages");
            }
        }

        private class InboundHandler : Handler
        {
            private readonly AndroidMessageBus bus;

            public InboundHandler (AndroidMessageBus bus) : base (Looper.MainLooper)
            {
                this.bus = bus;
            }

            public override void HandleMessage (global::Android.OS.Message msg)
            {
                bus.OnInboundMessage (msg);
            }
        }

        private class Connection : Java.Lang.Object, IServiceConnection
        {
            private readonly AndroidMessageBus bus;

            public Connection (AndroidMessageBus bus)
            {
                this.bus = bus;
            }

            public void OnServiceConnected (ComponentName name, IBinder service)
            {
                bus.Connect (new Messenger (service));
            }

            public void OnServiceDisconnected (ComponentName name)
            {
                bus.Disconnect ();
            }
        }
    }
}
