// Stand-in of the Android platform: android.text.style.ClickableSpan, text that acts on a tap.
using Android.Runtime;
using Android.Views;

namespace Android.Text.Style {

	[Register ("android/text/style/ClickableSpan", DoNotGenerateAcw=true)]
	public abstract class ClickableSpan : CharacterStyle {

		public abstract void OnClick (View widget);

		// Links are drawn underlined.
		public override void UpdateDrawState (TextPaint ds)
		{
			ds.UnderlineText = true;
		}
	}
}
