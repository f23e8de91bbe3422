// Stand-in of the Android platform: java.nio.BufferUnderflowException.
using Android.Runtime;

namespace Java.Nio {

	[Register ("java/nio/BufferUnderflowException", DoNotGenerateAcw=true)]
	public class BufferUnderflowException : Java.Lang.RuntimeException {
	}
}
