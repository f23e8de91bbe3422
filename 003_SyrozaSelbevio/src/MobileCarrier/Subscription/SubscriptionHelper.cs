using System;
using Hyena.Json;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using System.Collections.Generic;
using System.Linq;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.MobileCarrier.Subscription
{
	/// <summary>
	/// Static front door that forwards each call to the registered ISubscriptionHelper
	/// implementation.
	/// </summary>
	public class SubscriptionHelper : ImplementationContainer<ISubscriptionHelper>
	{
		public static bool ShouldReferUserToWebsite { get { return Implementation.ShouldReferUserToWebsite; } }

		/// <summary>
		/// Determines if a Subscription Nag dialog should be shown for the given user account.
		/// </summary>
		/// <returns><c>true</c>, if the user should see subscription ads, <c>false</c> otherwise.</returns>
		/// <param name="user">User Object.</param>
		public new static bool ShouldNagUser(User user)
		{
			return !user.IsUpcomingFreeRadio && !user.IsUpcomingSubscriber && 
				!user.IsUpcomingCompedUnlimited && !user.IsCompedUnlimited && !user.IsSubscriber && !user.IsFreeRadio && !user.IsPlusSubscriber;
		}

		/// <summary>
		/// Sets the telus carrier subscription.
		/// </summary>
		/// <param name="callback">Callback.</param>
		/// <param name="operation">Operation (SubscriptionOperation.OptIn | SubscriptionOperation.OptOut).</param>
		public static void SetTelusCarrierSubscription(SelbevioResultCallback<JsonObject> callback, SubscriptionOperation operation)
		{
			Implementation.SetTelusCarrierSubscription (callback, operation);
		}

		public static void ShowTelusGiftCardDialog()
        {
			Implementation.ShowTelusGiftCardDialog ();
		}

        public static void CheckSubscription(Action OnSubscriptionButtonActivated)
        {
			Implementation.CheckSubscription (OnSubscriptionButtonActivated);
        }

        /// <summary>
		/// Helper method to trigger the mobile app's unlimited subscription process.
		/// </summary>
		/// <param name='callback'> optional. If provided, the callback will be called once the subscription process is opened. </param>
		/// <param name='product'> the product to subscribe to. </param>
		public static void Subscribe(Action<bool> callback, ProductPricing product)
		{
			Implementation.Subscribe (callback, product);
		}

		/// <summary>
		/// True only when extras hold a non-null "upsellReason" that is one of the given reasons;
		/// null extras or a missing key give false.
		/// </summary>
		private static bool IsAnyReason(string[] reasons, IDictionary<string, string> extras)
		{
			if (extras != null && extras.ContainsKey ("upsellReason"))
			{
                var upsellReason = extras ["upsellReason"];

				if (upsellReason != null)
					return reasons.Contains(upsellReason);
			}

			return false;
		}

		private static bool IsUnlimitedUpsellReason(IDictionary<string, string> extras)
		{
			return IsAnyReason (new string[]{ "replay_song", "disabled_preset", "play_playlist", "tune_artist_only", "attempt to download non-sponsored playlist" }, extras);
                // attempt to navigate to downloads should no longer be unlimited, because limited subscribers should be able to download
		}

		private static bool IsAttemptedDownloadReason(IDictionary<string, string> extras)
		{
			return IsAnyReason (new string[]{ "attempt to navigate to downloads" }, extras);
		}

		/// <summary>
		/// The multi-product screen is shown only when client settings exist and Plus is available.
		/// </summary>
		public static void ShowTrialEndedUpsell()
		{
			if (Session.ClientDefaultSettings != null && Session.ClientDefaultSettings.IsPlusAvailable) {
				NavigationManager.Navigate (typeof(UI.Views.ITrialEndedMultipleProductsView));
			} else {
				NavigationManager.Navigate (typeof(UI.Views.ITrialEndedView));
			}
		}

		/// <summary>
		/// A signed-in user gets the first screen that fits: the mobile trial (unless skipTrial),
		/// the negative option trial, the Unlimited upsell for what only Unlimited allows, the
		/// choice of products where Plus is sold (skipTrial or a download attempt), else the web
		/// page. Otherwise the unlimited plan is subscribed only when pricing has an "unlimited"
		/// entry, else nothing happens.
		/// </summary>
		public static void ShowStartTrialOrSubscribe(Action<bool> callback, IDictionary<string, string> extras, bool skipTrial = false)
		{
			var user = Session.CurrentUser;
			bool plus_available = Session.ClientDefaultSettings != null && Session.ClientDefaultSettings.IsPlusAvailable;
			if (user != null && user.CanGetMobileTrial && !skipTrial)
			{
				NavigationManager.Navigate (typeof(UI.Views.IStartTrialView), extras);
			}
			else if (user != null && user.CanGetNegativeOptionTrial)
			{
				NavigationManager.Navigate (typeof(UI.Views.INegativeOptionUpsellView), extras);
			}
			else if (user != null && IsUnlimitedUpsellReason (extras))
			{
				NavigationManager.Navigate (typeof(UI.Views.IUnlimitedUpsellView), extras);
			}
			else if (user != null && plus_available && (skipTrial || IsAttemptedDownloadReason (extras)))
			{
				NavigationManager.Navigate (typeof(UI.Views.IUpgradeMultipleProductsView), extras);
			}
			else if (user != null)
			{
				NavigationManager.NavigateToExternalUri (new Uri ("https://www.streaming.example/account/subscribe/"));
			}
			else
			{
				if (Session.PricingInfo != null && Session.PricingInfo.ContainsKey ("unlimited"))
					Implementation.Subscribe (callback, Session.PricingInfo ["unlimited"]);
			}
		}


		/// <summary>
		/// The impression is logged when the notification is shown; the click is logged separately
		/// in TrackedSubscribe.
		/// </summary>
		public static void ShowTrackedNotification(string primaryText, string secondaryText, string upsellReason)
		{
			DialogManager.ShowNotification (primaryText, secondaryText, (o, e) => TrackedSubscribe (o, e, upsellReason), null);

			Session.Metrics.SendSegmentEvent (SegmentIOEventType.UpsellImpression, new Dictionary<string, object> {
				{ "upsellTypeName", "blue shelf" },
				{ "upsellProduct", "unlimited" },
				{ "upsellReason", upsellReason }
			}, null);
		}
			
		/// <summary>
		/// Logs the click with the same properties as the impression, then starts the subscribe
		/// flow with a no-op callback.
		/// </summary>
		public static void TrackedSubscribe(object sender, EventArgs args, string upsellReason, bool skipTrial = false)
		{
			Session.Metrics.SendSegmentEvent (SegmentIOEventType.UpsellClicked, new Dictionary<string, object> {
				{ "upsellTypeName", "blue shelf" },
				{ "upsellProduct", "unlimited" },
				{ "upsellReason", upsellReason }
			}, null);
			ShowStartTrialOrSubscribe (success => {}, new Dictionary<string, string> { { "upsellReason", upsellReason } }, skipTrial);
		}
	}
}
