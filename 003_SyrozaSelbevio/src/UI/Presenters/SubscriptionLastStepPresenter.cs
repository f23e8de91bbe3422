/*
 * Shows a closing screen after a subscription step. The headline and message are set only when a
 * user is signed in, while the button text is always set. The close button closes the view, and
 * Dispose removes that single handler.
 */
using System;

using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
	public class SubscriptionLastStepPresenter : Presenter<ISubscriptionLastStepView>
	{
		public SubscriptionLastStepPresenter(ISubscriptionLastStepView view) : base(view)
		{
			view.CloseButtonActivated += view_CloseActivated;

			if (Session.CurrentUser != null) {
				view.SetHeadlineAndMessage(
					Vernacular.Catalog.GetString("One last step..."),
					Vernacular.Catalog.GetString(
						"To ensure you only pay for one subscription, tap Manage to visit the iTunes Store and turn off Auto-Renewal on your old [product_name] [plus_upsell_name] subscription."));
			}

			view.SetTrialButtonText(Vernacular.Catalog.GetString("Manage"));
		}

		public override void Dispose()
		{
			View.CloseButtonActivated -= view_CloseActivated;

			base.Dispose();
		}

		void view_CloseActivated(object sender, EventArgs e)
		{
			View.Close();
		}
	} // SubscriptionLastStepPresenter
} // Syroza.Selbevio.UI.Presenters
