// Stand-in of the Android platform: android.graphics.BitmapFactory. Decoding keeps the bytes;
// no bytes (or no file) gives null, as a failed decode does on a device.
using System;
using System.IO;

namespace Android.Graphics {

	public class BitmapFactory : Java.Lang.Object {

		public static Bitmap DecodeByteArray (byte [] data, int offset, int length)
		{
			if (data == null || length <= 0)
				return null;
			var copy = new byte [length];
			Array.Copy (data, offset, copy, 0, length);
			return new Bitmap (copy);
		}

		public static Bitmap DecodeFile (string pathName)
		{
			if (pathName == null || !File.Exists (pathName))
				return null;
			var data = File.ReadAllBytes (pathName);
			return DecodeByteArray (data, 0, data.Length);
		}
	}
}
