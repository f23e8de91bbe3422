// Stand-in of the Android platform: android.text.Editable, text whose content can be changed.
namespace Android.Text {

	public interface IEditable : ISpannable {
	}
}
