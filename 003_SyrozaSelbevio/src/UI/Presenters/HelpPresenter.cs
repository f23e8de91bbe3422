/*
 * Runs the help screen: buttons for contacting support and the help center, a note about sending
 * the app log, and an optional free radio toggle. The two link buttons open addresses from the
 * client's default settings. The toggle flips a session override and reports the matching
 * subscription change.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
	public class HelpPresenter : Presenter<IHelpView>
	{
		/// <summary>
		/// Only when this is true does SetUpFreeRadioTest show the toggle and attach its handler.
		/// </summary>
		bool free_radio_mode_test = false;

		public HelpPresenter (IHelpView view) : base (view, null)
		{
			view.ContactSupportActivated += view_ContactSupportActivated;
			view.VisitHelpCenterActivated += view_VisitHelpCenterActivated;

			view.SetContactSupportButtonText (Vernacular.Catalog.GetString ("Contact Support"));

			view.SetVisitHelpCenterButtonText (Vernacular.Catalog.GetString ("Visit the [product_name] Help Center"));

			var send_log_description = Vernacular.Catalog.GetString ("Only submit your [product_name] app log for analysis when requested by our support team.");

			view.SetSendLogDescriptionText (send_log_description);

			view.HeaderView.Title = Vernacular.Catalog.GetString ("Help");

			SetUpFreeRadioTest ();
		}

		public override void Dispose ()
		{
			View.ContactSupportActivated -= view_ContactSupportActivated;
			View.VisitHelpCenterActivated -= view_VisitHelpCenterActivated;
			View.FreeRadioToggleActivated -= view_FreeRadioToggleActivated;
			base.Dispose ();
		}

		void SetUpFreeRadioTest ()
		{
			if (free_radio_mode_test) {
				View.SetFreeRadioToggleVisible (true);
				View.FreeRadioToggleActivated += view_FreeRadioToggleActivated;
				var toggle_text = Session.OverrideToFreeRadio ? "on" : "off";
				View.SetFreeRadioToggleText ("Dakota override " + toggle_text);
			} else {
				View.SetFreeRadioToggleVisible (false);
			}
		}

		void view_FreeRadioToggleActivated (object sender, EventArgs e)
		{
			// Turning the override on maps to SubscriptionType.None, and turning it off maps to
			// Unlimited.
			bool override_to_free_radio = !Session.OverrideToFreeRadio;
			Session.OverrideToFreeRadio = override_to_free_radio;
			var toggle_text = override_to_free_radio ? "on" : "off";
			View.SetFreeRadioToggleText ("Dakota override " + toggle_text);

			SubscriptionType new_subscription_type = override_to_free_radio ? SubscriptionType.None : SubscriptionType.Unlimited;
			// The monitor is told before the user's type changes, so it still receives the old
			// type from the user as the first argument.
			Session.SubscriptionMonitor.OnSubscriptionChanged (Session.CurrentUser.SubscriptionType, new_subscription_type, Session.CurrentUser);
			Session.CurrentUser.SubscriptionType = new_subscription_type;
		}

		void view_VisitHelpCenterActivated (object sender, EventArgs e)
		{
			// Does nothing when the settings or the address are missing. The contact support
			// handler follows the same rule.
			if (Session.ClientDefaultSettings != null && !string.IsNullOrEmpty (Session.ClientDefaultSettings.HelpURL)) {
				var help_uri = Session.ClientDefaultSettings.HelpURL;
				NavigationManager.NavigateToExternalUri (new Uri (help_uri));
			}
		}

		void view_ContactSupportActivated (object sender, EventArgs e)
		{
			if (Session.ClientDefaultSettings != null && !string.IsNullOrEmpty (Session.ClientDefaultSettings.ContactSupportURL)) {
				var contact_support_uri = Session.ClientDefaultSettings.ContactSupportURL;
				NavigationManager.NavigateToExternalUri (new Uri (contact_support_uri));
			}
		}
	}
}
