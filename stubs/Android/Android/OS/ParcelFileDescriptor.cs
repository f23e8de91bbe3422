// Stand-in of the Android platform: android.os.ParcelFileDescriptor, an open file that can be handed on.
using System.IO;
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/ParcelFileDescriptor", DoNotGenerateAcw=true)]
	public class ParcelFileDescriptor : Java.Lang.Object {

		readonly FileStream stream;

		ParcelFileDescriptor (FileStream stream)
		{
			this.stream = stream;
		}

		internal FileStream Stream {
			get { return stream; }
		}

		public static ParcelFileDescriptor Open (Java.IO.File file, ParcelFileMode mode)
		{
			string path = file.AbsolutePath;
			// A missing file throws whatever the mode, so no mode creates one, unlike Android's
			// MODE_CREATE.
			if (!System.IO.File.Exists (path))
				throw new Java.IO.FileNotFoundException (path);
			FileAccess access = mode == ParcelFileMode.ReadOnly ? FileAccess.Read : FileAccess.ReadWrite;
			return new ParcelFileDescriptor (new FileStream (path, FileMode.Open, access, FileShare.ReadWrite));
		}
	}
}
