// Stand-in of the Android platform: the AppWidgetProviderInfo.WIDGET_CATEGORY_* values (real values).
using System;

namespace Android.Appwidget {

	[Flags]
	public enum AppWidgetCategory {
		Keyguard = 2
	}
}
