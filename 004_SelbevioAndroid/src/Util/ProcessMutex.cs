/*
 * Provides a mutex shared across processes, backed by an exclusive lock on the file mutexes/<name>
 * under the app's files directory. Lock waits for the lock, while TryLock returns at once with
 * whether it got it. Release unlocks and closes the channel, and must follow a successful Lock or
 * TryLock. A monitor serialises calls on one instance, and each instance holds at most one lock at
 * a time.
 */
using System;
using Android.Content;
using Hyena;
using JavaIO = Java.IO;
using Java.Nio;
using Java.Nio.Channels;

namespace Selbevio.Android.Util
{
    internal class ProcessMutex
    {
        const string TAG = "ProcessMutex";
        FileChannel channel;
        FileLock current_lock;
        JavaIO.File parent;
        string name;
        object monitor = new object ();

        public ProcessMutex (Context context, string name)
        {
            this.name = name;
            parent = new JavaIO.File (context.FilesDir, "mutexes");
            // Creates the directory if it is missing, and the result is not checked.
            parent.Mkdirs ();
        }

        public void Lock ()
        {
            lock (monitor) {
                if (current_lock != null) {
                    // The lock is not reentrant, so a second Lock on the same instance throws
                    // instead of waiting.
                    throw new InvalidOperationException ("A file lock is already present");
                }
                var f = new JavaIO.File (parent, name);
                // Mode "rw" creates the lock file when it does not exist.
                var file = new JavaIO.RandomAccessFile (f, "rw");
                channel = file.Channel;
                // Waits until the whole-file lock is free while still holding the monitor, so
                // other threads using this instance, including IsValid, wait too.
                current_lock = channel.Lock ();
            }
        }

        public bool TryLock ()
        {
            lock (monitor) {
                if (current_lock != null) {
                    return false;
                }
                var f = new JavaIO.File (parent, name);
                var file = new JavaIO.RandomAccessFile (f, "rw");
                channel = file.Channel;
                current_lock = channel.TryLock ();
                // A null lock means another holder has it, and the channel is closed so that no
                // open file is left behind.
                if (current_lock == null) {
                    channel.Close ();
                    channel = null;
                }
                return current_lock != null;
            }
        }

        public void Release ()
        {
            lock (monitor) {
                if (current_lock == null) {
                    throw new InvalidOperationException ("A file lock is not present");
                }
                // The lock is released before the channel is closed, and both fields are reset so
                // that Lock and TryLock can succeed again.
                current_lock.Release ();
                current_lock = null;
                channel.Close ();
                channel = null;
            }
        }

        public bool IsValid {
            get {
                lock (monitor) {
                    // Reports false when no lock is held, and otherwise the lock's own validity.
                    return current_lock != null ? current_lock.IsValid : false;
                }
            }
        }
    }
}
