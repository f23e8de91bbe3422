// Stand-in of the Android support library v7 (mediarouter): android.support.v7.app.MediaRouteButton,
// the cast button. It keeps its route selector and dialog factory; with no cast devices on the
// host it finds no route to offer.
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Media;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.App {

	[Register ("android/support/v7/app/MediaRouteButton", DoNotGenerateAcw=true)]
	public class MediaRouteButton : View {

		MediaRouteSelector route_selector;
		MediaRouteDialogFactory dialog_factory = new MediaRouteDialogFactory ();

		public MediaRouteButton (Context context)
			: base (context)
		{
		}

		public MediaRouteButton (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public MediaRouteSelector RouteSelector {
			get { return route_selector; }
			set {
				if (value == null)
					throw new ArgumentException ("selector must not be null");
				route_selector = value;
			}
		}

		public MediaRouteDialogFactory DialogFactory {
			get { return dialog_factory; }
			set {
				if (value == null)
					throw new ArgumentException ("factory must not be null");
				dialog_factory = value;
			}
		}
	}
}
