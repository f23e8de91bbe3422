// Stand-in of the Android platform: android.text.style.TextAppearanceSpan, text drawn in a
// style resource's appearance; the style only matters to a device's drawing.
using Android.Content;
using Android.Runtime;

namespace Android.Text.Style {

	[Register ("android/text/style/TextAppearanceSpan", DoNotGenerateAcw=true)]
	public class TextAppearanceSpan : MetricAffectingSpan {

		public TextAppearanceSpan (Context context, int appearance)
		{
			Appearance = appearance;
		}

		internal int Appearance { get; private set; }

		public override void UpdateDrawState (TextPaint ds)
		{
		}
	}
}
