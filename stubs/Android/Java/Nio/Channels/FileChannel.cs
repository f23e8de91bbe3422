// Stand-in of the Android platform: java.nio.channels.FileChannel over a host file. Locks are
// the host's advisory locks on the whole file, so they hold between processes.
using System.IO;
using System.Threading;
using Android.Runtime;
using Java.Nio.Channels.Spi;

namespace Java.Nio.Channels {

	[Register ("java/nio/channels/FileChannel", DoNotGenerateAcw=true)]
	public class FileChannel : AbstractInterruptibleChannel {

		internal readonly FileStream Stream;

		internal FileChannel (FileStream stream)
		{
			Stream = stream;
		}

		// Waits until no other process holds a lock on the file.
		public FileLock Lock ()
		{
			FileLock l;
			while ((l = TryLock ()) == null)
				Thread.Sleep (50);
			return l;
		}

		// Null when another process holds a lock on the file.
		public FileLock TryLock ()
		{
			if (!IsOpen)
				throw new Java.Lang.IllegalStateException ("channel closed");
			try {
				Stream.Lock (0, long.MaxValue);
			} catch (IOException) {
				return null;
			}
			return new FileLock (this);
		}

		protected override void ImplCloseChannel ()
		{
			Stream.Dispose ();
		}
	}
}
