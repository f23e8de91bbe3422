// Stand-in of the Android platform: android.text.Spannable, text whose markup can be changed.
namespace Android.Text {

	public interface ISpannable : ISpanned {
		void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags);
	}
}
