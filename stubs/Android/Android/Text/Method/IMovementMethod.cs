// Stand-in of the Android platform: android.text.method.MovementMethod, how a text view moves
// its cursor and handles taps on its text.
using Android.Runtime;

namespace Android.Text.Method {

	public interface IMovementMethod : IJavaObject {
	}
}
