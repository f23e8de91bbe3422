// Stand-in of the Android platform: android.content.res.ColorStateList, the colors of a view's states
// (only the default one is kept: states are drawn by the device).
using Android.Runtime;

namespace Android.Content.Res {

	[Register ("android/content/res/ColorStateList", DoNotGenerateAcw=true)]
	public class ColorStateList : Java.Lang.Object {

		ColorStateList (int color)
		{
			DefaultColor = color;
		}

		public int DefaultColor { get; private set; }

		public static ColorStateList ValueOf (int color)
		{
			return new ColorStateList (color);
		}
	}
}
