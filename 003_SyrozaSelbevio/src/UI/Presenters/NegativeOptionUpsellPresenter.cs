/*
 * Shows a full-screen upsell for a trial offer and records its impression and clicks. The
 * constructor hooks close and upgrade, shows the trial headline and message when the user's future
 * subscription timeline offers one, and sends the impression metric. The product and reason chosen
 * at that point are kept in fields and reused by the click metric. Upgrade acts only when pricing
 * has an unlimited entry, and it unhooks itself until the subscribe callback reports a failure.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;
using Syroza.Selbevio.MobileCarrier.Subscription;

namespace Syroza.Selbevio.UI.Presenters
{
    public class NegativeOptionUpsellPresenter : Presenter<INegativeOptionUpsellView>
    {
        /// <summary>
        /// Both fields are set once by SendMetrics and reused unchanged in the UpsellClicked event.
        /// </summary>
        private string upsell_reason;
        private string upsell_product;

        public NegativeOptionUpsellPresenter(INegativeOptionUpsellView view, IDictionary<string, string> extras)
            : base(view)
        {
            view.CloseButtonActivated += view_CloseActivated;
            view.UpgradeButtonActivated += view_UpgradeButtonActivated;

            EligibleTrialInformation eligible_trial = GetTrialInformation();

            if(eligible_trial != null)
            {
                view.SetTrialInfo(eligible_trial.StartTrialHeadline, eligible_trial.StartTrialMessage);
            }

            SendMetrics(eligible_trial, extras);
        }

        /// <summary>
        /// Null when there is no signed-in user or no timeline; otherwise whatever the timeline
        /// returns, which may itself be null.
        /// </summary>
        private EligibleTrialInformation GetTrialInformation()
        {
            if(Session.CurrentUser != null)
            {
                FutureSubscriptionTimeline timeline = Session.CurrentUser.FutureSubscriptionTimeline;
                
                if(timeline != null)
                {
                    return timeline.GetNegativeOptionTrialInformation();
                }
            }
            return null;
        }

        private void SendMetrics(EligibleTrialInformation trialInformation, IDictionary<string, string> extras)
        {
            // With no trial information, upsell_product stays null and is sent that way. Any trial
            // type other than the two named ones is reported as unlimited.
            if(trialInformation != null)
            {
                switch(trialInformation.TrialType)
                {
                case EligibleTrialType.NegativeOption30DayTrial:

                    upsell_product = "30 day negative option";
                    break;

                case EligibleTrialType.Mobile48HourTrial:

                    upsell_product = "48 hour trial";
                    break;

                default:

                    upsell_product = "unlimited";
                    break;
                }
            }

            // Example: extras holding upsellReason=X report X; without that key the reason is
            // Negative Option. extras must not be null, because ContainsKey is called on it
            // directly.
            if(extras.ContainsKey("upsellReason"))
            {
                upsell_reason = extras["upsellReason"];
            }
            else
            {
                upsell_reason = "Negative Option";
            }

            Session.Metrics.SendSegmentEvent(SegmentIOEventType.UpsellImpression, new Dictionary<string, object>()
            {
                { "upsellTypeName", "full screen" },
                { "upsellProduct", upsell_product },
                { "upsellReason", upsell_reason }
            });
        }

        private void view_CloseActivated(object sender, EventArgs e)
        {
            View.Close();
        }

        private void view_UpgradeButtonActivated(object sender, EventArgs e)
        {
            // Unhooked first so that repeated taps cannot start a second subscribe while one is
            // running.
            View.UpgradeButtonActivated -= view_UpgradeButtonActivated;
            if(Session.PricingInfo != null && Session.PricingInfo.ContainsKey("unlimited"))
            {
                SubscriptionHelper.Subscribe(subscribeSuccess =>
                {
                    // Success closes the view if it is still open. Failure rehooks the button if
                    // the presenter is not disposed, and shows the error toast in either case.
                    if(subscribeSuccess)
                    {
                        if(!Disposed)
                        {
                            View.Close();
                        }
                    }
                    else
                    {
                        if(!Disposed)
                        {
                            View.UpgradeButtonActivated += view_UpgradeButtonActivated;
                        }
                        DialogManager.ShowToast(ToastType.Error,
                            Vernacular.Catalog.GetString("Unable to process subscription"),
                            true);
                    }
                }, Session.PricingInfo["unlimited"]);

                // The click metric is sent right after the subscribe call starts, before its
                // outcome is known.
                Session.Metrics.SendSegmentEvent(SegmentIOEventType.UpsellClicked, new Dictionary<string, object>()
                {
                    { "upsellTypeName", "full screen" },
                    { "upsellProduct", upsell_product },
                    { "upsellReason", upsell_reason }
                });
            }
        }

        public override void Dispose()
        {
            View.CloseButtonActivated -= view_CloseActivated;
            // Removing a handler that is not attached has no effect in C#, so this line also works
            // while an upgrade is pending.
            View.UpgradeButtonActivated -= view_UpgradeButtonActivated;
            base.Dispose();
        }
    }
}
