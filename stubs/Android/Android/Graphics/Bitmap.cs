// Stand-in of the Android platform: android.graphics.Bitmap. Nothing is drawn here; a bitmap
// keeps the encoded bytes it was decoded from.
namespace Android.Graphics {

	public sealed class Bitmap : Java.Lang.Object {

		internal Bitmap (byte [] data)
		{
			Data = data;
		}

		internal byte [] Data { get; private set; }
	}
}
