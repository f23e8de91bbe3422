// Stand-in of the Android platform: android.graphics.drawable.ColorDrawable, one colour.
using Android.Runtime;

namespace Android.Graphics.Drawables {

	[Register ("android/graphics/drawable/ColorDrawable", DoNotGenerateAcw=true)]
	public class ColorDrawable : Drawable {

		readonly int color;
		int alpha = 255;
		ColorFilter color_filter;

		public ColorDrawable (Color color)
		{
			this.color = color;
		}

		// The colour's alpha scaled by the one set: opaque only at 255, transparent at 0.
		public override int Opacity {
			get {
				int a = ((color >> 24) & 0xFF) * (alpha + (alpha >> 7)) >> 8;
				return (int) (a == 255 ? Format.Opaque : a == 0 ? Format.Transparent : Format.Translucent);
			}
		}

		public override void Draw (Canvas canvas)
		{
		}

		public override void SetAlpha (int alpha)
		{
			this.alpha = alpha;
		}

		public override void SetColorFilter (ColorFilter colorFilter)
		{
			color_filter = colorFilter;
		}
	}
}
