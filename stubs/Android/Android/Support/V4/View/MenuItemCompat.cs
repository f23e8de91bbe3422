// Stand-in of the Android support library v4: android.support.v4.view.MenuItemCompat. Only the support
// library's own menu items carry a support action provider; the stand-in's menu items are platform
// ones, so none is found, as on a device for such an item.
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.View {

	[Register ("android/support/v4/view/MenuItemCompat", DoNotGenerateAcw=true)]
	public class MenuItemCompat : Java.Lang.Object {

		public static ActionProvider GetActionProvider (IMenuItem item)
		{
			return null;
		}
	}
}
