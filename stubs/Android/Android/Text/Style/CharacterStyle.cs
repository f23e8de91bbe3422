// Stand-in of the Android platform: android.text.style.CharacterStyle, a span that changes how
// characters are drawn.
using Android.Runtime;

namespace Android.Text.Style {

	[Register ("android/text/style/CharacterStyle", DoNotGenerateAcw=true)]
	public abstract class CharacterStyle : Java.Lang.Object {

		public abstract void UpdateDrawState (TextPaint tp);
	}
}
