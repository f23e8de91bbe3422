// Stand-in of the Android platform: android.graphics.Color, a packed ARGB colour value.
namespace Android.Graphics {

	public struct Color {
	}
}
