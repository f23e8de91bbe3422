// Stand-in of the Android platform: java.io.FileNotFoundException.
using Android.Runtime;

namespace Java.IO {

	[Register ("java/io/FileNotFoundException", DoNotGenerateAcw=true)]
	public class FileNotFoundException : IOException {

		public FileNotFoundException ()
		{
		}

		public FileNotFoundException (string message)
			: base (message)
		{
		}
	}
}
