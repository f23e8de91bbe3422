/*
 * Turns the three clicks of the help layout into presenter events. A HelpPresenter fills in the
 * button texts and the log description and decides whether the toggle is visible. Each click
 * handler raises its event only when something is subscribed. DestroyView detaches the same
 * handlers that CreateView attached, then drops the view references.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Help screen: a Help Center link, a contact-support button that sends the log, and a free
	/// radio toggle that the presenter shows only where it applies.
	/// </summary>
	public class HelpFragment : BaseFragment, IHelpView
	{
		Button visit_help_button;
		Button contact_support_button;
		TextView send_log_description;
		TextView free_radio_toggle;

		public HelpFragment ()
		{
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			AddPresenter (() => new HelpPresenter (this));
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.help_fragment, container, false);
			visit_help_button = view.FindViewById<Button> (Resource.Id.visit_help_button);
			contact_support_button = view.FindViewById<Button> (Resource.Id.submit_log_button);
			send_log_description = view.FindViewById<TextView> (Resource.Id.submit_log_description);
			free_radio_toggle = view.FindViewById<TextView> (Resource.Id.free_radio_toggle);
			visit_help_button.Click += OnVisitHelpCenterClick;
			contact_support_button.Click += OnContactSupportClick;
			free_radio_toggle.Click += OnFreeRadioToggleClick;
			return view;
		}

		protected override void DestroyView ()
		{
			// The same method groups are removed as were added, so each unsubscription matches its
			// handler. The presenter has already been disposed when this runs.
			visit_help_button.Click -= OnVisitHelpCenterClick;
			contact_support_button.Click -= OnContactSupportClick;
			free_radio_toggle.Click -= OnFreeRadioToggleClick;
			visit_help_button = contact_support_button = null;
			send_log_description = free_radio_toggle = null;
		}

		public event EventHandler VisitHelpCenterActivated;

		public event EventHandler ContactSupportActivated;

		public event EventHandler FreeRadioToggleActivated;

		public void SetContactSupportButtonText (string text)
		{
			// The setters dereference the fields directly, so they work only while the view
			// exists.
			contact_support_button.Text = text;
		}

		public void SetVisitHelpCenterButtonText (string text)
		{
			visit_help_button.Text = text;
		}

		public void SetSendLogDescriptionText (string text)
		{
			send_log_description.Text = text;
		}

		public void SetFreeRadioToggleText (string text)
		{
			free_radio_toggle.Text = text;
		}

		public void SetFreeRadioToggleVisible (bool show)
		{
			free_radio_toggle.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
		}

		void OnVisitHelpCenterClick (object sender, EventArgs args)
		{
			var handler = VisitHelpCenterActivated;
			// The event is copied to a local first, so a handler removed between the check and the
			// call cannot leave a null delegate to invoke.
			if (handler != null)
				handler (this, EventArgs.Empty);
		}

		void OnContactSupportClick (object sender, EventArgs args)
		{
			var handler = ContactSupportActivated;
			if (handler != null)
				handler (this, EventArgs.Empty);
		}

		void OnFreeRadioToggleClick (object sender, EventArgs args)
		{
			var handler = FreeRadioToggleActivated;
			if (handler != null)
				handler (this, EventArgs.Empty);
		}
	}
}
