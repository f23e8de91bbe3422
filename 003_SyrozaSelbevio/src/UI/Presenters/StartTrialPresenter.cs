/*
 * Shows a full-screen trial upsell. The constructor hooks the view's close and start-trial events
 * and fills the headline and message from the current user's trial information, if there is any.
 * It then records an impression metric. A start-trial tap records a click metric with the same
 * upsell reason, asks SubscriptionUpsell to start the trial and closes the view at once, so the
 * outcome later appears only as a toast. Dispose removes both handlers before the base cleanup.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public class StartTrialPresenter : Presenter<IStartTrialView>
    {
        /// <summary>
        /// Set once in the constructor and reused by the click metric, so the impression and the
        /// click carry the same reason.
        /// </summary>
        private string upsell_reason;
        public StartTrialPresenter(IStartTrialView view, IDictionary<string, string> extras) : base(view)
        {
            view.CloseButtonActivated += view_CloseActivated;
            view.StartTrialActivated += view_StartTrialActivated;

            // This is null when there is no signed-in user or no timeline; the view then keeps its
            // own headline and message.
            EligibleTrialInformation trialInfo = GetTrialInformation();
            if (trialInfo != null) {
                view.SetHeadlineAndMessage(trialInfo.StartTrialHeadline, trialInfo.StartTrialMessage);
            }
            view.SetTrialButtonText(Vernacular.Catalog.GetString("Start trial"));

            // A caller that passes no reason gets the fixed value below in both metrics.
            if (extras.ContainsKey("upsellReason"))
            {
                upsell_reason = extras["upsellReason"];
            }
            else
            {
                upsell_reason = "Start Trial";
            }

            Session.Metrics.SendSegmentEvent(SegmentIOEventType.UpsellImpression, new Dictionary<string, object>() {
              {"upsellTypeName", "full screen"},
              {"upsellProduct", "48 hour trial"},
              {"upsellReason", upsell_reason}
            });
        }

        private EligibleTrialInformation GetTrialInformation()
        {
            if (Session.CurrentUser != null) {
                FutureSubscriptionTimeline timeline = Session.CurrentUser.FutureSubscriptionTimeline;
                if (timeline != null) {
                    return timeline.GetMobileTrialInformation();
                }
            }
            return null;
        }

        private void view_CloseActivated (object sender, EventArgs e)
        {
            View.Close();
        }

        private void view_StartTrialActivated (object sender, EventArgs e)
        {
            Session.Metrics.SendSegmentEvent(SegmentIOEventType.UpsellClicked, new Dictionary<string, object>() {
                {"upsellTypeName", "full screen"},
                {"upsellProduct", "48 hour trial"},
                {"upsellReason", upsell_reason}
            });

            // The callback may run after View.Close below, so it reports through a toast rather
            // than the view. An empty message becomes a generic localized success or error word.
            SubscriptionUpsell.HandleStartMobileTrial(Session.CurrentUser, (success, message) => {
                if (string.IsNullOrEmpty(message)) {
                    message = success ? Vernacular.Catalog.GetString("Success") : Vernacular.Catalog.GetString("Error");
                }
                DialogManager.ShowToast(success ? ToastType.Success : ToastType.Error, message, false);

            });

            View.Close();
        }

        public override void Dispose()
        {
            View.CloseButtonActivated -= view_CloseActivated;
            View.StartTrialActivated -= view_StartTrialActivated;
            base.Dispose();
        }
    }
}
