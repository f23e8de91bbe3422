// Stand-in of the Android platform: java.nio.BufferOverflowException.
using Android.Runtime;

namespace Java.Nio {

	[Register ("java/nio/BufferOverflowException", DoNotGenerateAcw=true)]
	public class BufferOverflowException : Java.Lang.RuntimeException {
	}
}
