// Stand-in of the Android support library v7 (mediarouter): android.support.v7.media.MediaRouteSelector,
// the control categories a route must offer; made with its Builder.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Support.V7.Media {

	[Register ("android/support/v7/media/MediaRouteSelector", DoNotGenerateAcw=true)]
	public sealed class MediaRouteSelector : Java.Lang.Object {

		readonly List<string> control_categories;

		MediaRouteSelector (List<string> controlCategories)
		{
			control_categories = controlCategories;
		}

		public IList<string> ControlCategories {
			get { return control_categories.AsReadOnly (); }
		}

		[Register ("android/support/v7/media/MediaRouteSelector$Builder", DoNotGenerateAcw=true)]
		public sealed class Builder : Java.Lang.Object {

			readonly List<string> control_categories = new List<string> ();

			public Builder AddControlCategory (string category)
			{
				// A null category is kept here; the library throws IllegalArgumentException for
				// it.
				if (!control_categories.Contains (category))
					control_categories.Add (category);
				return this;
			}

			public MediaRouteSelector Build ()
			{
				return new MediaRouteSelector (new List<string> (control_categories));
			}
		}
	}
}
