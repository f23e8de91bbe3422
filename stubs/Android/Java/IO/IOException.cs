// Stand-in of the Android platform: java.io.IOException.
using Android.Runtime;

namespace Java.IO {

	[Register ("java/io/IOException", DoNotGenerateAcw=true)]
	public class IOException : Java.Lang.Exception {

		public IOException ()
		{
		}

		public IOException (string message)
			: base (message)
		{
		}
	}
}
