// Stand-in of the Android support library v7 (mediarouter): android.support.v7.app.MediaRouteButton,
// the cast button. It keeps its route selector and dialog factory; tapped, it shows the device picker
// from its factory, or while a route of its selector is selected the route's controller.
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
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

		public override bool PerformClick ()
		{
			base.PerformClick ();
			// The activity the button's (possibly themed) context wraps.
			var context = Context;
			while (!(context is FragmentActivity) && context is ContextWrapper)
				context = ((ContextWrapper) context).BaseContext;
			var activity = context as FragmentActivity;
			if (activity == null || route_selector == null)
				return false;
			var route = MediaRouter.GetInstance (Context).SelectedRoute;
			if (route.IsDefault || !route.MatchesSelector (route_selector)) {
				var chooser = dialog_factory.OnCreateChooserDialogFragment ();
				chooser.RouteSelector = route_selector;
				chooser.Show (activity.SupportFragmentManager, "android.support.v7.mediarouter:MediaRouteChooserDialogFragment");
			} else {
				dialog_factory.OnCreateControllerDialogFragment ().Show (activity.SupportFragmentManager, "android.support.v7.mediarouter:MediaRouteControllerDialogFragment");
			}
			return true;
		}
	}
}
