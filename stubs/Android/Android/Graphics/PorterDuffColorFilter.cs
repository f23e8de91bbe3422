// Stand-in of the Android platform: android.graphics.PorterDuffColorFilter, a colour blended in
// by a Porter-Duff mode.
using Android.Runtime;

namespace Android.Graphics {

	[Register ("android/graphics/PorterDuffColorFilter", DoNotGenerateAcw=true)]
	public class PorterDuffColorFilter : ColorFilter {

		public PorterDuffColorFilter (Color color, PorterDuff.Mode mode)
		{
			Color = color;
			Mode = mode;
		}

		internal Color Color { get; private set; }
		internal PorterDuff.Mode Mode { get; private set; }
	}
}
