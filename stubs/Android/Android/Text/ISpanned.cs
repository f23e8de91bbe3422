// Stand-in of the Android platform: android.text.Spanned, text with markup objects over ranges.
using Java.Lang;

namespace Android.Text {

	public interface ISpanned : ICharSequence {
	}
}
