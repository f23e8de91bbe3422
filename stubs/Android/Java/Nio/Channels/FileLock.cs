// Stand-in of the Android platform: java.nio.channels.FileLock, a lock on a whole file.
using Android.Runtime;

namespace Java.Nio.Channels {

	[Register ("java/nio/channels/FileLock", DoNotGenerateAcw=true)]
	public class FileLock : Java.Lang.Object {

		readonly FileChannel channel;
		bool released;

		internal FileLock (FileChannel channel)
		{
			this.channel = channel;
		}

		// Valid until released or until its channel is closed.
		public bool IsValid {
			get { return !released && channel.IsOpen; }
		}

		public void Release ()
		{
			if (!IsValid)
				return;
			released = true;
			channel.Stream.Unlock (0, long.MaxValue);
		}
	}
}
