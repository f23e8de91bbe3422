// Stand-in of the Android platform: android.view.ContextMenu.ContextMenuInfo, what a context menu is for.
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/ContextMenu$ContextMenuInfo", "", "")]
	public interface IContextMenuContextMenuInfo : IJavaObject {
	}
}
