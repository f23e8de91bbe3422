// Stand-in of the Android platform: java.lang.IndexOutOfBoundsException.
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/IndexOutOfBoundsException", DoNotGenerateAcw=true)]
	public class IndexOutOfBoundsException : RuntimeException {

		public IndexOutOfBoundsException ()
		{
		}

		public IndexOutOfBoundsException (string message)
			: base (message)
		{
		}
	}
}
