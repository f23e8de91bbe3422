// Stand-in of the Android platform: android.text.TextPaint, the paint text is drawn with.
using Android.Graphics;
using Android.Runtime;

namespace Android.Text {

	[Register ("android/text/TextPaint", DoNotGenerateAcw=true)]
	public class TextPaint : Paint {
	}
}
