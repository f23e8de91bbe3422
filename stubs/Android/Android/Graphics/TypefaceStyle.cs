// Stand-in of the Android platform: android.graphics.Typeface style values.
namespace Android.Graphics {

	public enum TypefaceStyle {
		Normal = 0
	}
}
