/*
 * Saves an HTTP download into a FileStorage entry as the data arrives instead of holding it all in
 * memory. The output stream is opened on the first buffer update, in append or read-write mode,
 * and each buffer is written to it. When the download finishes, the stream is closed and
 * FileStoreFinished is raised. If no buffer ever arrived, no stream is opened and the event is not
 * raised.
 */
using System;
using System.IO;
using System.Threading;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net.Selbevio.Local;
using Syroza.Data;
using Hyena;
using Hyena.Downloader;

namespace Syroza.Selbevio.Net.Selbevio.Local
{
    class HttpFileStoreDownloader : HttpDownloader
    {
        private const string TAG = "HttpFileStoreDownloader";
        private Stream output_stream;

        public FileStorage Store { get; set; }
        public string StoreKey { get; set; }
        public bool Append { get; set; }

        public event Action<HttpFileStoreDownloader> FileStoreFinished;

        Stream GetOutputStream ()
        {
            if (Store == null || !Store.IsAvailable) {
                throw new ArgumentException ("Available FileStore required");
            }

            if (StoreKey == null) {
                throw new ArgumentException ("FinalKey expected");
            }

            Stream new_stream = null;
            // GetStream runs the callback before it returns, so this event is already set by the
            // time WaitOne is reached; waiting ensures new_stream has been assigned.
            var wait = new ManualResetEvent (false);
            var set_new_stream = new Action<object, Stream> ((key, stream) => {
                new_stream = stream;
                wait.Set ();
            });

            if (Append) {
                Store.GetAppendStream (StoreKey, set_new_stream);
            } else {
                Store.GetReadWriteStream (StoreKey, set_new_stream);
            }

            wait.WaitOne ();
            return new_stream;
        }

        protected override void OnBufferUpdated ()
        {
            if (output_stream == null) {
                output_stream = GetOutputStream ();
            }

            output_stream.Write (State.Buffer.Data, 0, State.Buffer.Length);
            base.OnBufferUpdated ();
        }

        protected override void OnFinished ()
        {
            if (output_stream != null) {
                try {
                    // Closing releases the store's file lock for other waiters. An exception here
                    // is logged and FileStoreFinished is not raised.
                    output_stream.Close ();
                    output_stream = null;

                    OnFileStoreFinished ();

                } catch (Exception e) {
                    Log.Error (TAG, e, "Error onfinished for {0}", Uri);
                }
            }

            base.OnFinished ();
        }

        protected virtual void OnFileStoreFinished ()
        {
            if (FileStoreFinished != null) {
                FileStoreFinished (this);
            }
        }
    }
}
