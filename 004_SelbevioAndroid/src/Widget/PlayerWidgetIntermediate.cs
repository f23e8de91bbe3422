/*
 * Registers an app widget broadcast receiver for update broadcasts, with provider settings from an
 * XML resource, and takes all its behaviour from PlayerWidgetBase.
 */
using Android.App;
using Android.Content;

namespace Selbevio.Android.Widget
{
  [BroadcastReceiver (Name = "com.selbevio.android.ui.SelbevioAppWidgetProviderIntermediate", Label = "@string/widget_intermediate")]
    [IntentFilter (new string[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
        [MetaData ("android.appwidget.provider", Resource = "@xml/player_widget_intermediate")]
    public class PlayerWidgetIntermediate : PlayerWidgetBase
    {
    }
}
