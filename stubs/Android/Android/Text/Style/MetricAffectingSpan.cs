// Stand-in of the Android platform: android.text.style.MetricAffectingSpan, a span that also
// changes the size of characters.
using Android.Runtime;

namespace Android.Text.Style {

	[Register ("android/text/style/MetricAffectingSpan", DoNotGenerateAcw=true)]
	public abstract class MetricAffectingSpan : CharacterStyle {
	}
}
