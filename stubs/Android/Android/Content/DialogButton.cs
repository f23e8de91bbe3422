// Stand-in of the Android platform: the DialogInterface.BUTTON_* numbers of an alert dialog's buttons.
namespace Android.Content {

	public enum DialogButton {
		Positive = -1,
		Negative = -2,
		Neutral = -3
	}
}
