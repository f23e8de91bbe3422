// Stand-in of the Android platform: android.content.res.AssetFileDescriptor, a part of an open file
// (a length of -1 runs to the end of it).
using System.IO;
using Android.OS;
using Android.Runtime;

namespace Android.Content.Res {

	[Register ("android/content/res/AssetFileDescriptor", DoNotGenerateAcw=true)]
	public class AssetFileDescriptor : Java.Lang.Object {

		readonly ParcelFileDescriptor fd;
		readonly long start;
		readonly long length;

		public AssetFileDescriptor (ParcelFileDescriptor fd, long startOffset, long length)
		{
			this.fd = fd;
			start = startOffset;
			this.length = length;
		}

		public Stream CreateInputStream ()
		{
			Stream stream = fd.Stream;
			stream.Seek (start, SeekOrigin.Begin);
			if (length < 0)
				return stream;
			var part = new byte [length];
			stream.ReadExactly (part, 0, part.Length);
			stream.Dispose ();
			return new MemoryStream (part, false);
		}
	}
}
