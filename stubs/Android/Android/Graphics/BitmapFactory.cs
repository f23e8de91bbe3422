// Stand-in of the Android platform: android.graphics.BitmapFactory. Decoding keeps the bytes;
// no bytes (or no file) gives null, as a failed decode does on a device.
using System;
using System.IO;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Graphics {

	public class BitmapFactory : Java.Lang.Object {

		public static Bitmap DecodeByteArray (byte [] data, int offset, int length)
		{
			return DecodeByteArray (data, offset, length, null);
		}

		public static Bitmap DecodeByteArray (byte [] data, int offset, int length, Options opts)
		{
			if (data == null || length <= 0)
				return null;
			var copy = new byte [length];
			Array.Copy (data, offset, copy, 0, length);
			// Bytes that are no PNG, GIF or JPEG image decode to null, as on a device.
			int width, height;
			return ImageHeader.TryGetSize (copy, out width, out height) ? new Bitmap (copy, opts) : null;
		}

		public static Bitmap DecodeFile (string pathName)
		{
			if (pathName == null || !File.Exists (pathName))
				return null;
			var data = File.ReadAllBytes (pathName);
			return DecodeByteArray (data, 0, data.Length);
		}

		public static Bitmap DecodeResource (Resources res, int id)
		{
			return DecodeResource (res, id, null);
		}

		// The image of a drawable resource; null for a missing one or one that is no image.
		public static Bitmap DecodeResource (Resources res, int id, Options opts)
		{
			BitmapDrawable drawable;
			try {
				drawable = res.GetDrawable (id) as BitmapDrawable;
			} catch (Resources.NotFoundException) {
				return null;
			}
			Bitmap bitmap = drawable == null ? null : drawable.Bitmap;
			return bitmap == null || bitmap.Data == null ? null : DecodeByteArray (bitmap.Data, 0, bitmap.Data.Length, opts);
		}

		[Register ("android/graphics/BitmapFactory$Options", DoNotGenerateAcw=true)]
		public class Options : Java.Lang.Object {

			// Each side is divided by this, rounded down to a power of 2; 1 or less keeps the size.
			public int InSampleSize { get; set; }

			public bool InMutable { get; set; }
		}
	}
}
