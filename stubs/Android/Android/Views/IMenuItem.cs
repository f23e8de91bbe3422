// Stand-in of the Android platform: android.view.MenuItem.
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/MenuItem", "", "")]
	public interface IMenuItem : IJavaObject {
		int GroupId { get; }
		int ItemId { get; }
		int Order { get; }
		IMenuItem SetChecked (bool @checked);
		IMenuItem SetEnabled (bool enabled);
		IMenuItem SetIcon (Drawable icon);
		IMenuItem SetIcon (int iconRes);
		IMenuItem SetTitle (Java.Lang.ICharSequence title);
	}
}
