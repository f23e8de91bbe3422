// Stand-in of the Android platform: android.view.ContextMenu.
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/ContextMenu", "", "")]
	public interface IContextMenu : IMenu {
		IContextMenu SetHeaderIcon (Drawable icon);
		IContextMenu SetHeaderTitle (Java.Lang.ICharSequence title);
	}
}
