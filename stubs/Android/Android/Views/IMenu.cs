// Stand-in of the Android platform: android.view.Menu.
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/Menu", "", "")]
	public interface IMenu : IJavaObject {
		IMenuItem Add (Java.Lang.ICharSequence title);
		IMenuItem Add (int groupId, int itemId, int order, Java.Lang.ICharSequence title);
		IMenuItem FindItem (int id);
		IMenuItem GetItem (int index);
		void SetGroupCheckable (int group, bool checkable, bool exclusive);
	}
}
