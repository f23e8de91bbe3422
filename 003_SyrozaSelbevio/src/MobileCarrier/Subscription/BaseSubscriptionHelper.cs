/*
 * Presents subscription upsells and runs the subscribe flow, choosing between billing through
 * Telus and opening a subscription web page. CheckSubscription leads to ShowSubscribeDialog, whose
 * positive button runs the caller's action. Subscribe branches on the carrier type that
 * MobileCarrierHelper reports: Telus users get a confirmation dialog, then PerformTelusSubscribe,
 * while other users get a URL from WebService. Derived classes supply ShouldReferUserToWebsite and
 * can override the Telus hooks, which do nothing here.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.OS;
using Syroza.Selbevio;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Data;
using static Syroza.Selbevio.SelbevioServices;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.MobileCarrier;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Hyena.Json;
using Syroza.Selbevio.Util;
using Vernacular;

namespace MobileCarrier.Subscription
{
	public abstract class BaseSubscriptionHelper
	{
		public abstract bool ShouldReferUserToWebsite { get; }

		public void CheckSubscription(Action OnSubscriptionButtonActivated)
		{
			if (SubscriptionHelper.ShouldNagUser(Session.CurrentUser))
				ShowSubscribeDialog (OnSubscriptionButtonActivated);
		}


		void ShowSubscribeDialog(Action OnSubscriptionButtonActivated)
		{
			User user = Session.CurrentUser;
			if (user == null)
				return;

			// The upsell is built from the user and from ShouldReferUserToWebsite, and it alone
			// decides whether the dialog appears.
			SubscriptionUpsell upsell = SubscriptionUpsell.GetUpsellForUser(user, ShouldReferUserToWebsite);
			if (!upsell.ShouldShowDialogToUser ())
				return;

			var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>(1);
			var positiveButton = new DialogButtonAttributes();
			positiveButton.Title = upsell.Action;
			positiveButton.Activated = (o, e) =>
			{
				OnSubscriptionButtonActivated ();
			};
			buttons[DialogButtonType.Positive] = positiveButton;
			var closeButton = new DialogButtonAttributes();
			closeButton.Title = Catalog.GetString("Dismiss");
			// The Dismiss button has no Activated handler, so it only closes the dialog and the
			// caller's action does not run.
			buttons[DialogButtonType.Negative] = closeButton;

			DialogManager.Show(upsell.Title, upsell.Message, buttons, true);
		}

		public virtual void Subscribe(Action<bool> callback, ProductPricing product)
		{
			if (MobileCarrierHelper.MobileCarrierType == Syroza.Selbevio.MobileCarrier.MobileCarrierType.Telus) {
				// Wraps the caller's callback so that a successful Telus opt-in is recorded in
				// metrics before the caller is told.
				Action<bool> telusSubscribeCompletedCallback = (result) => {
					if (result)
						Session.Metrics.Subscribed();

					if (callback != null)
						callback (result);
				};
				ConfirmTelusSubscribe (telusSubscribeCompletedCallback);
			} else {
				// The product name is lower-cased for the request, so "Plus" becomes "plus", and
				// an empty or null name falls back to "unlimited"; success is true only when a URL
				// is returned and opened.
				WebService.GetSubscriptionUrl(result => 
					{
						var success = false;
						if (result != null && result.Result != null)
						{
							success = true;
							NavigationManager.NavigateToExternalUri (result.Result);
						}

						if (callback != null)
							callback (success);
					}, String.IsNullOrEmpty(product.Name) ? "unlimited" : product.Name.ToLowerInvariant() );
			}
		}

		public virtual void SetTelusCarrierSubscription(SelbevioResultCallback<JsonObject> callback, SubscriptionOperation operation)
		{
			// Derived class should handle this method.
		}

		public virtual void ShowTelusGiftCardDialog()
		{
			// Derived class should handle this method.
		}

		void ConfirmTelusSubscribe(Action<bool> callback)
		{
			var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>(2);
			var positiveButton = new DialogButtonAttributes();
			positiveButton.Title = Catalog.GetString("OK");
			positiveButton.Activated = (s, e) =>
			{
				PerformTelusSubscribe(callback);
			};
			var negativeButton = new DialogButtonAttributes();
			// Cancel has no handler, so choosing it never invokes the callback.
			negativeButton.Title = Catalog.GetString("Cancel");
			buttons[DialogButtonType.Positive] = positiveButton;
			buttons[DialogButtonType.Negative] = negativeButton;

			DialogManager.Show (Catalog.GetString("Subscription Confirmation"), Catalog.GetString("Do you want to subscribe to [product_name] Unlimited? This subscription will automatically be billed to your Telus account each month."), buttons, false);
		}

		void PerformTelusSubscribe(Action<bool> callback)
		{
			// Nag events stay suppressed until the user taps OK on the result dialog.
			Session.SubscriptionMonitor.SuppressNagEvents = true;

			// Calls go through SubscriptionHelper's static wrapper, which forwards to its
			// registered implementation.
			SubscriptionHelper.SetTelusCarrierSubscription (result => {

				JsonObject json = result.Result;

				bool success = false;
				string message = null;
				string title = null;

				var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes> (1);
				buttons [DialogButtonType.Positive] = new DialogButtonAttributes () {
					Title = SelbevioCatalog.Ok,
					Activated = (o, args) => 
					{
						Session.SubscriptionMonitor.SuppressNagEvents = false;
					}
				};

				// With no JSON at all, a generic error is shown and success stays false.
				if (json == null)
				{
					title = SelbevioCatalog.ErrorString;
					message = SelbevioCatalog.GenericError;
				}
				else
				{
					json.TryGetValue ("success", out success);
					json.TryGetValue ("message", out message);

					if (success)
					{
						title = SelbevioCatalog.ThankYouExclamation;
						message = SelbevioCatalog.YouAreNowSubscribed;
					}
					else
					{
						// On failure, the message from the server's JSON is kept as the dialog
						// body.
						title = SelbevioCatalog.ErrorString;
					}
				}

				DialogManager.Show(title, message, buttons, true);

				// The callback runs right after the result dialog is shown, without waiting for
				// the user to tap OK.
				if (callback != null)
					callback (success);
			}, SubscriptionOperation.OptIn);
		}
	}
}
