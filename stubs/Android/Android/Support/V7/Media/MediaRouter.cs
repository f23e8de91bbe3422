// Stand-in of the Android support library v7 (mediarouter): android.support.v7.media.MediaRouter, the
// routes media can play to. There is one router per process. Besides the phone's own default route,
// the routes are those the host's route providers publish (AddProviderRoute, as the cast devices found
// on the network); selecting a route unselects the last one, and the callbacks hear of it on the
// main thread.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Support.V7.Media {

	[Register ("android/support/v7/media/MediaRouter", DoNotGenerateAcw=true)]
	public sealed class MediaRouter : Java.Lang.Object {

		public const int CallbackFlagPerformActiveScan = 1;
		public const int CallbackFlagUnfilteredEvents = 2;
		public const int CallbackFlagRequestDiscovery = 4;

		static readonly object sync = new object ();
		static readonly MediaRouter instance = new MediaRouter ();
		readonly List<RouteInfo> routes = new List<RouteInfo> ();
		readonly List<KeyValuePair<MediaRouteSelector, Callback>> callbacks = new List<KeyValuePair<MediaRouteSelector, Callback>> ();
		readonly RouteInfo default_route;
		RouteInfo selected_route;

		MediaRouter ()
		{
			default_route = new RouteInfo ("DEFAULT_ROUTE", "Phone", new string [0], new Bundle ());
			routes.Add (default_route);
			selected_route = default_route;
		}

		public static MediaRouter GetInstance (Context context)
		{
			return instance;
		}

		public IList<RouteInfo> Routes {
			get { lock (sync) return routes.ToList (); }
		}

		public RouteInfo DefaultRoute {
			get { return default_route; }
		}

		public RouteInfo SelectedRoute {
			get { lock (sync) return selected_route; }
		}

		public void AddCallback (MediaRouteSelector selector, Callback callback, int flags)
		{
			lock (sync) {
				callbacks.RemoveAll (c => c.Value == callback);
				callbacks.Add (new KeyValuePair<MediaRouteSelector, Callback> (selector, callback));
			}
		}

		public void RemoveCallback (Callback callback)
		{
			lock (sync)
				callbacks.RemoveAll (c => c.Value == callback);
		}

		public bool IsRouteAvailable (MediaRouteSelector selector, int flags)
		{
			lock (sync)
				return routes.Any (r => r != default_route && r.MatchesSelector (selector));
		}

		public void SelectRoute (RouteInfo route)
		{
			RouteInfo old;
			lock (sync) {
				if (route == selected_route || !routes.Contains (route))
					return;
				old = selected_route;
				selected_route = route;
			}
			Tell (old, (c, r) => c.OnRouteUnselected (this, r));
			Tell (route, (c, r) => c.OnRouteSelected (this, r));
		}

		// A route provider of the host publishes a route it found.
		public static void AddProviderRoute (RouteInfo route)
		{
			lock (sync)
				instance.routes.Add (route);
			instance.Tell (route, (c, r) => c.OnRouteAdded (instance, r));
		}

		// A route provider of the host withdraws a route; a selected one is unselected first.
		public static void RemoveProviderRoute (RouteInfo route)
		{
			if (instance.SelectedRoute == route)
				instance.SelectRoute (instance.default_route);
			lock (sync) {
				if (!instance.routes.Remove (route))
					return;
			}
			instance.Tell (route, (c, r) => c.OnRouteRemoved (instance, r));
		}

		// The callbacks whose selector the route matches hear of it on the main thread.
		void Tell (RouteInfo route, System.Action<Callback, RouteInfo> call)
		{
			List<Callback> told;
			lock (sync)
				told = callbacks.Where (c => route == default_route || route.MatchesSelector (c.Key)).Select (c => c.Value).ToList ();
			if (told.Count == 0)
				return;
			new Handler (Looper.MainLooper).Post (() => {
				foreach (var callback in told)
					call (callback, route);
			});
		}

		[Register ("android/support/v7/media/MediaRouter$RouteInfo", DoNotGenerateAcw=true)]
		public sealed class RouteInfo : Java.Lang.Object {

			readonly List<string> control_categories;

			// As a route provider describes the route.
			public RouteInfo (string id, string name, IList<string> controlCategories, Bundle extras)
			{
				Id = id;
				Name = name;
				control_categories = new List<string> (controlCategories);
				Extras = extras;
			}

			public string Id { get; private set; }
			public string Name { get; private set; }
			public Bundle Extras { get; private set; }

			public bool IsDefault {
				get { return this == instance.default_route; }
			}

			public bool IsSelected {
				get { return this == instance.SelectedRoute; }
			}

			public bool MatchesSelector (MediaRouteSelector selector)
			{
				return selector != null && selector.ControlCategories.Any (control_categories.Contains);
			}

			public void Select ()
			{
				instance.SelectRoute (this);
			}

			public override string ToString ()
			{
				return Name;
			}
		}

		[Register ("android/support/v7/media/MediaRouter$Callback", DoNotGenerateAcw=true)]
		public abstract class Callback : Java.Lang.Object {

			public virtual void OnRouteAdded (MediaRouter router, RouteInfo route)
			{
			}

			public virtual void OnRouteRemoved (MediaRouter router, RouteInfo route)
			{
			}

			public virtual void OnRouteSelected (MediaRouter router, RouteInfo route)
			{
			}

			public virtual void OnRouteUnselected (MediaRouter router, RouteInfo route)
			{
			}
		}
	}
}
