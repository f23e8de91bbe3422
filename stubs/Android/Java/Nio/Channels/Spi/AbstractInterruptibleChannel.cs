// Stand-in of the Android platform: java.nio.channels.spi.AbstractInterruptibleChannel.
using Android.Runtime;

namespace Java.Nio.Channels.Spi {

	[Register ("java/nio/channels/spi/AbstractInterruptibleChannel", DoNotGenerateAcw=true)]
	public abstract class AbstractInterruptibleChannel : Java.Lang.Object {

		public bool IsOpen { get; private set; } = true;

		public void Close ()
		{
			// Java closes under a lock; this check takes none.
			if (!IsOpen)
				return;
			IsOpen = false;
			ImplCloseChannel ();
		}

		protected abstract void ImplCloseChannel ();
	}
}
