// Stand-in of the Android platform: android.graphics.Paint. It keeps what is set on it; text is
// measured only by a device's fonts, so a measure is 0.
using Android.Runtime;

namespace Android.Graphics {

	[Register ("android/graphics/Paint", DoNotGenerateAcw=true)]
	public class Paint : Java.Lang.Object {

		Shader shader;
		ColorFilter color_filter;
		Style style;

		public Paint ()
			: this (0)
		{
		}

		public Paint (PaintFlags flags)
		{
			AntiAlias = (flags & PaintFlags.AntiAlias) != 0;
			Alpha = 255;
		}

		public virtual int Alpha { get; set; }
		public bool AntiAlias { get; set; }
		public virtual Color Color { get; set; }
		public bool FilterBitmap { get; set; }
		public virtual float StrokeWidth { get; set; }
		public bool UnderlineText { get; set; }

		public virtual float MeasureText (string text)
		{
			return 0;
		}

		public virtual Shader SetShader (Shader shader)
		{
			return this.shader = shader;
		}

		public virtual ColorFilter SetColorFilter (ColorFilter filter)
		{
			return color_filter = filter;
		}

		public virtual void SetStyle (Style style)
		{
			this.style = style;
		}

		[Register ("android/graphics/Paint$Style", DoNotGenerateAcw=true)]
		public sealed class Style : Java.Lang.Enum {

			public static Style Stroke { get; } = new Style ("STROKE");

			Style (string name)
				: base (name)
			{
			}
		}
	}
}
