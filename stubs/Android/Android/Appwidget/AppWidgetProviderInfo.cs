// Stand-in of the Android platform: android.appwidget.AppWidgetProviderInfo, what a widget declares.
using Android.Runtime;

namespace Android.Appwidget {

	[Register ("android/appwidget/AppWidgetProviderInfo", DoNotGenerateAcw=true)]
	public class AppWidgetProviderInfo : Java.Lang.Object {

		public int InitialLayout { get; set; }
		public int MinHeight { get; set; }
	}
}
