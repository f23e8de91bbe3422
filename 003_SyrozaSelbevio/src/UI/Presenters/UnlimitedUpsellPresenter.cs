/*
 * Drives a full-screen upsell view for the "unlimited" product. The constructor hooks the close
 * and start-trial events, shows the current user's upgrade headline and message, reads an optional
 * "upsellReason" extra and at once sends an impression metrics event. Pressing the upgrade button
 * starts a subscription through SubscriptionHelper with the "unlimited" pricing entry. On success
 * it sends a click event, closes the view and, for an iOS IAP Plus subscriber, navigates to a
 * last-step view. A busy flag blocks overlapping attempts, and Dispose unhooks both handlers.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;
using Util;
using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
    public class UnlimitedUpsellPresenter : Presenter<IUnlimitedUpsellView>
    {
        /// <summary>
        /// Set while a Subscribe call is in flight, so repeated taps on the upgrade button are
        /// ignored until the callback clears it.
        /// </summary>
        private bool currently_subscribing;

        /// <summary>
        /// Stays null unless the extras carry "upsellReason"; its value goes into every metrics
        /// event, impression and click alike.
        /// </summary>
        private string upsell_reason = null;

        public UnlimitedUpsellPresenter (IUnlimitedUpsellView view, IDictionary<string, string> extras)
            : base(view)
        {
            view.CloseButtonActivated += view_CloseActivated;
            view.StartTrialActivated += view_UpgradeActivated;

            if (Session.CurrentUser != null)
            {
                view.SetHeadlineAndMessage(Session.CurrentUser.UnlimitedUpgradeHeadline, Session.CurrentUser.UnlimitedUpgradeMessage);
            }

            view.SetTrialButtonText(Catalog.GetString("Upgrade"));

            if (extras.ContainsKey("upsellReason"))
            {
                upsell_reason = extras["upsellReason"];
            }

            // Must come after upsell_reason is read, so the impression event carries the reason.
            SendSegmentEvent();

            currently_subscribing = false;
        }

        private string IapWarningPrompt
        {
            get
            {
                return Catalog.GetString("After upgrading, turn off Auto-Renewal on your [product_name] [plus_upsell_name] subscription, which is billed through iTunes. We'll remind you again after you finish.");
            }
        }

        /// <summary>
        /// Without extra parameters the event is an impression; with them (the choice) it is a
        /// click. Extra parameters are merged into the base set with Add, so a key that repeats
        /// "upsellTypeName", "upsellProduct" or "upsellReason" throws ArgumentException.
        /// </summary>
        private void SendSegmentEvent(Dictionary<string, object> eventParams = null)
        {
            var segmentParams = new Dictionary<string, object>() {
                        { "upsellTypeName", "full screen" },
                        { "upsellProduct", "unlimited" },
                        { "upsellReason", upsell_reason }
                    };

            if (eventParams != null)
            {
                foreach (string key in eventParams.Keys)
                {
                    segmentParams.Add(key, eventParams[key]);
                }
            }

            Session.Metrics.SendSegmentEvent(eventParams == null ? SegmentIOEventType.UpsellImpression : SegmentIOEventType.UpsellClicked,
                                               segmentParams);
        }


        public override void Dispose()
        {
            View.CloseButtonActivated -= view_CloseActivated;
            View.StartTrialActivated -= view_UpgradeActivated;

            base.Dispose();
        }

        private void view_CloseActivated(object sender, EventArgs e)
        {
            View.Close();
        }

        private void view_UpgradeActivated(object sender, EventArgs e)
        {
            // Returns without subscribing when busy, or when pricing data lacks an "unlimited"
            // entry, because that entry is passed to Subscribe below.
            if (currently_subscribing) return;
            if (Session.PricingInfo == null) return;
            if (!Session.PricingInfo.ContainsKey("unlimited")) return;

            currently_subscribing = true;

            // Captured before Subscribe runs, so the callback acts on the state the user had when
            // the upgrade started.
            bool was_iap_plus = false;

            if (Session.CurrentUser.IsIAP && Session.CurrentUser.IsPlusSubscriber)
            {
                was_iap_plus = true;
            }

            SubscriptionHelper.Subscribe(success =>
            {
                // If the presenter was disposed while the subscription was processing, nothing is
                // touched, and the busy flag is left as it is.
                if (Disposed)
                    return;

                if (success)
                {
                    SendSegmentEvent(new Dictionary<string, object>() { {"choice", "Subscribe"} });
                    View.Close();

                    if (was_iap_plus)
                    {
                        // Only iPad and iPhone users who were IAP Plus subscribers go on to the
                        // last-step view; on other devices closing the view ends the flow.
                        if (Session.DeviceType == SelbevioDeviceType.iPad ||
                            Session.DeviceType == SelbevioDeviceType.iPhone)
                        {
                            NavigationManager.Navigate(typeof(ISubscriptionLastStepView));
                        }
                    }
                }
                else
                {
                    DialogManager.ShowToast(ToastType.Error, Catalog.GetString("Unable to process subscription"), true);
                }

                // Cleared after success and after failure alike, so the button works again.
                currently_subscribing = false;

            }, Session.PricingInfo["unlimited"]);
        }
    }
}
