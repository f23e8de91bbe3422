/*
 * Keeps a queue of serialized messages in one shared file in the application's per-user isolated
 * storage, so separate processes that use the same queue name exchange messages through that file.
 * A named mutex derived from the queue name guards every read and write of the stream. Writers
 * append records tagged with their sender. DequeueAll reads every record, returns those from other
 * senders, and rewrites the file with only the caller's own records.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Threading;

using Syroza.Selbevio.Ipc.Messages;

namespace Syroza.Selbevio.Ipc {
    public class IsolatedStorageMessageQueue : IDisposable {

        Mutex mutex;
        IsolatedStorageFileStream stream;
        bool is_disposed;
        StreamMessageFactory message_factory;

        public IsolatedStorageMessageQueue (StreamMessageFactory messageFactory, string queueName, string sender)
        {
            if (messageFactory == null)
                throw new ArgumentNullException ("messageFactory");
            if (String.IsNullOrEmpty (queueName))
                throw new ArgumentNullException ("queueName");
            if (String.IsNullOrEmpty (sender))
                throw new ArgumentNullException ("sender");

            message_factory = messageFactory;

            QueueName = queueName;
            Sender = sender;

            IsolatedStorageFile user_store = null;
            try {
                // The mutex name comes from the queue name, so every process on the same queue
                // contends for the same lock. For example, "player" gives
                // "SelbevioMessageQueue-player".
                mutex = new Mutex (false, "SelbevioMessageQueue-" + QueueName);
                user_store =  IsolatedStorageFile.GetUserStoreForApplication ();
                user_store.CreateDirectory ("/MessageQueues");
                // FileShare.ReadWrite lets several processes hold the file open at once, so
                // consistency depends on every access taking the mutex. OpenOrCreate keeps records
                // left by earlier writers.
                stream = user_store.OpenFile (Path.Combine ("/MessageQueues", QueueName), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            } catch {
                if (mutex != null) {
                    mutex.Dispose ();
                    mutex = null;
                }

                if (stream != null) {
                    stream.Dispose ();
                    stream = null;
                }

                if (user_store != null) {
                    user_store.Dispose ();
                }

                throw;
            }
        }

        public string QueueName { get; private set; }
        public string Sender { get; private set; }
    
        ~IsolatedStorageMessageQueue ()
        {
            Dispose (false);
        }
        
        public void Dispose ()
        {
            Dispose (true);
            GC.SuppressFinalize (this);
        }

        /// <summary>
        /// The is_disposed guard makes a second call a no-op. The finalizer path and the explicit
        /// path both release the mutex and the stream.
        /// </summary>
        protected virtual void Dispose (bool disposing)
        {
            if (is_disposed) {
                return;
            }

            is_disposed = true;

            if (mutex != null) {
                mutex.Dispose ();
                mutex = null;
            }

            if (stream != null) {
                stream.Dispose ();
                stream = null;
            }
        }

        void CheckDisposed ()
        {
            if (is_disposed) {
                throw new ObjectDisposedException ("this");
            }
        }

        /// <summary>
        /// True when the file holds any bytes at all. That counts pending records from every
        /// sender, including this queue's own.
        /// </summary>
        public bool AreMessagesAvailable {
            get {
                CheckDisposed ();
                try {
                    mutex.WaitOne ();
                    return stream.Length > 0;
                } finally {
                    mutex.ReleaseMutex ();
                }
            }
        }

        public void Clear ()
        {
            CheckDisposed ();
            try {
                mutex.WaitOne ();
                // Truncating to zero drops every pending message from every sender, not just this
                // one's.
                stream.Seek (0, SeekOrigin.Begin);
                stream.SetLength (0);
                stream.Flush ();
            } finally {
                mutex.ReleaseMutex ();
            }
        }

        public void Enqueue (Syroza.Selbevio.Ipc.Messages.Message message)
        {
            if (message == null)
                throw new ArgumentNullException ("message");
            Enqueue (null, message);
        }
        
        public void Enqueue (IEnumerable<Syroza.Selbevio.Ipc.Messages.Message> messages)
        {
            if (messages == null)
                throw new ArgumentNullException ("messages");
            Enqueue (messages, null);
        }
    
        /// <summary>
        /// Exactly one argument is non-null, and the public overloads choose which. Seeking to the
        /// end appends after records others have written. Flush pushes the bytes out before the
        /// mutex is released, so the next holder sees them.
        /// </summary>
        void Enqueue (IEnumerable<Syroza.Selbevio.Ipc.Messages.Message> multiple, Syroza.Selbevio.Ipc.Messages.Message single)
        {
            CheckDisposed ();
            try {
                mutex.WaitOne ();
                stream.Seek (0, SeekOrigin.End);

                BinaryWriter writer = new BinaryWriter (stream);
                if (single != null) {
                    message_factory.Write (writer, single, Sender);
                } else {
                    foreach (var m in multiple)
                        message_factory.Write (writer, m, Sender);
                }
                stream.Flush ();
            } finally {
                mutex.ReleaseMutex ();
            }
        }

        public List<Syroza.Selbevio.Ipc.Messages.Message> DequeueAll ()
        {
            CheckDisposed ();
            try {
                mutex.WaitOne ();
                // Returns null, not an empty list, when the file is empty.
                if (stream.Length <= 0) {
                    return null;
                }

                stream.Seek (0, SeekOrigin.Begin);
                var read = new List<Syroza.Selbevio.Ipc.Messages.Message> ();
                var foreign = new List<Syroza.Selbevio.Ipc.Messages.Message> ();

                BinaryReader reader = new BinaryReader (stream);
                // Each record yields its message and the sender stored with it. Records whose
                // sender equals this queue's Sender are set aside rather than returned.
                while (stream.Position < stream.Length) {
                    try {
                        string sender;
                        var message = message_factory.Read (reader, out sender);
                        if (sender == Sender) {
                            read.Add (message);
                        } else {
                            foreign.Add (message);
                        }
                    } catch (MessageFactory.TypeNotRegisteredException) {
                        throw;
                    } catch {
                        break;
                    }
                }

                // Truncates, then writes back only this sender's records, so the foreign ones are
                // consumed. For example, records A(self), B(other), C(self) leave A and C in the
                // file and return [B].
                stream.Seek (0, SeekOrigin.Begin);
                stream.SetLength (0);

                var writer = new BinaryWriter (stream);
                foreach (var m in read)
                    message_factory.Write (writer, m, Sender);

                stream.Flush ();

                return foreign;
            } finally {
                mutex.ReleaseMutex ();
            }
        }
    }
}
