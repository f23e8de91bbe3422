// Stand-in of the Android platform: android.view.inputmethod.EditorInfo IME_ACTION_* constants.
namespace Android.Views.InputMethods {

	public enum ImeAction {
		Unspecified = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6
	}
}
