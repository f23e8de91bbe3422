// Stand-in of the Android platform: android.graphics.PixelFormat values as Xamarin names them.
namespace Android.Graphics {

	public enum Format {
		Opaque = -1,
		Transparent = -2,
		Translucent = -3
	}
}
