using Android.OS;
using Android.Views;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Thanks the user once the invalid-region e-mail has been submitted. It has nothing to present.
	/// </summary>
	public class InvalidRegionEmailSubmittedFragment : BaseFragment, IInvalidRegionEmailSubmittedView
	{
		public InvalidRegionEmailSubmittedFragment ()
		{
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate (Resource.Layout.invalid_region_email_submitted_fragment, container, false);
		}
	}
}
