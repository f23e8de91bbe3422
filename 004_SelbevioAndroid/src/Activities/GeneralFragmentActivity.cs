using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Syroza.Selbevio;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Fragments;
using Selbevio.Android.UI;

namespace Selbevio.Android.Activities
{
	/// <summary>
	/// The host of the app's screens. It shows the view type named by the intent extra
	/// <see cref="AndroidNavigationManager.ADD_FRAGMENT_KEY"/> (the initial view when none is
	/// named) through the navigation manager, with the intent's other extras.
	/// </summary>
	[Activity (Label = "@string/app_name", ConfigurationChanges = BaseFragmentActivity.ScreenConfigChanges)]
	public class GeneralFragmentActivity : BaseFragmentActivity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// On recreation the fragment manager restores the shown fragments itself.
			if (savedInstanceState != null)
				return;

			if (ShouldHaveSlidingMenu) {
				navigation_fragment = new NavigationFragment { Arguments = GetFragmentArguments () };
				SupportFragmentManager.BeginTransaction ()
					.Replace (Resource.Id.sliding_menu_nav_list_container, navigation_fragment, "NavigationFragment")
					.Commit ();
			}

			NavigateToIntentDestination ();
		}

		protected override void OnNewIntent (Intent intent)
		{
			base.OnNewIntent (intent);
			NavigateToIntentDestination ();
		}

		protected virtual Type GetIntentDestination (IDictionary<string, string> extras)
		{
			var type_name = Intent == null ? null : Intent.GetStringExtra (AndroidNavigationManager.ADD_FRAGMENT_KEY);
			if (type_name != null)
				return AndroidNavigationManager.GetTypeFromString (type_name);

			// The intro is the signed-out host's first screen: a top view, so Back leaves the app.
			if (!Session.IsAuthenticated) {
				extras [NavigationManager.EXTRAS_TOP_VIEW] = bool.TrueString;
				return typeof (IIntroView);
			}

			var initial_extras = NavigationManager.GetInitialNavigationExtras ();
			if (initial_extras != null) {
				foreach (var pair in initial_extras)
					extras [pair.Key] = pair.Value;
			}
			return NavigationManager.GetInitialNavigationViewType ();
		}

		void NavigateToIntentDestination ()
		{
			var extras = new Dictionary<string, string> ();
			var bundle = GetFragmentArguments ();
			if (bundle != null) {
				foreach (var key in bundle.KeySet ()) {
					var value = bundle.GetString (key);
					if (key != AndroidNavigationManager.ADD_FRAGMENT_KEY && value != null)
						extras [key] = value;
				}
			}

			var destination = GetIntentDestination (extras);
			if (destination != null)
				NavigationManager.Navigate (destination, null, extras);
		}
	}
}
