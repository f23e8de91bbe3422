/*
 * Shows a blurred takeover screen with a description and an upgrade title and subtitle, all filled
 * in by a FreeRadioTakeoverPresenter. The presenter is built with a key read from the fragment
 * arguments and drives the view only through the three setters and the UpgradeActivated event. The
 * setters are meant to run once CreateView has looked up the text views.
 */
using System;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.Animations;
using Android.Webkit;
using Android.Widget;
using Syroza.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
	public class FreeRadioTakeoverFragment : BlurredTakeoverFragment, IFreeRadioTakeoverView
	{


		View upgrade_container;
		TextView takeover_description;
		TextView upgrade_title;
		TextView upgrade_subtitle;

		public FreeRadioTakeoverFragment()
		{ }

		/// <summary>
		/// Subscribing hands the handler straight to the container's Click, so it only works after
		/// CreateView has set upgrade_container; before that, add and remove throw on a null field.
		/// </summary>
		public event EventHandler UpgradeActivated
		{
			add { upgrade_container.Click += value; }
			remove { upgrade_container.Click -= value; }
		}

		protected override int Layout
		{
			get { return Resource.Layout.free_radio_takeover; }
		}

		protected override void CreatePresenters(Bundle savedInstanceState)
		{
			base.CreatePresenters(savedInstanceState);
			// The key is null when the fragment was created without arguments, and the presenter
			// gets it as is.
			var key = Arguments == null ? null : Arguments.GetString(NavigationManager.EXTRAS_KEY);
			AddPresenter<FreeRadioTakeoverPresenter>(() => new FreeRadioTakeoverPresenter(this, key));
		}

		protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.CreateView(inflater, container, savedInstanceState);

			upgrade_container = root_view.FindViewById<View>(Resource.Id.upgrade_container);
			takeover_description = root_view.FindViewById<TextView>(Resource.Id.takeover_description);
			upgrade_title = root_view.FindViewById<TextView>(Resource.Id.upgrade_title);
			upgrade_subtitle = root_view.FindViewById<TextView>(Resource.Id.upgrade_subtitle);

			return root_view;
		}

		protected override void DestroyView()
		{
			takeover_description = null;
			upgrade_container = null;
			base.DestroyView();
		}


		void close_button_Click(object sender, EventArgs args)
		{
			// Dismisses only when the parent is a ModalFragmentWrapper; under any other parent the
			// click does nothing.
			if (ParentFragment is ModalFragmentWrapper)
			{
				(ParentFragment as ModalFragmentWrapper).Dismiss();
            }
		}

		public void SetTakeoverMessage(string message)
		{
			// A message set before CreateView or after DestroyView is dropped instead of throwing.
			if (takeover_description != null)
			{
				takeover_description.Text = message;	
			}
			
		}

		public void SetUpgradePrimaryMessage(string message)
		{
            if (upgrade_title != null)
			{
				upgrade_title.Text = message;
			}
		}

		public void SetUpgradeSecondaryMessage(string message)
		{
            if (upgrade_subtitle != null)
			{
				upgrade_subtitle.Text = message;
            }
		}
	}
}
