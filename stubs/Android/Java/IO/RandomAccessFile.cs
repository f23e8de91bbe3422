// Stand-in of the Android platform: java.io.RandomAccessFile, an open host file.
using System.IO;
using Android.Runtime;
using Java.Nio.Channels;

namespace Java.IO {

	[Register ("java/io/RandomAccessFile", DoNotGenerateAcw=true)]
	public class RandomAccessFile : Java.Lang.Object {

		readonly FileChannel channel;

		// Mode "r" reads; "rw" (and the "rws"/"rwd" forms) also writes, making the file if needed.
		public RandomAccessFile (File file, string mode)
		{
			FileStream stream;
			try {
				stream = mode == "r"
					? new FileStream (file.ToString (), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
					: new FileStream (file.ToString (), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
			} catch (System.Exception e) when (e is IOException || e is System.UnauthorizedAccessException) {
				throw new FileNotFoundException (file + ": " + e.Message);
			}
			channel = new FileChannel (stream);
		}

		public FileChannel Channel {
			get { return channel; }
		}
	}
}
