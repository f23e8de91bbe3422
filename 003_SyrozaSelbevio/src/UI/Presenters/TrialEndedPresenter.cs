/*
 * Full-screen trial-expired upsell for the single Unlimited product. It records an impression as
 * it opens, and sets the headline, the message and whether the user is on free radio. Close and
 * Free Stations share one handler that records a metric and closes. Subscribe starts a purchase
 * using the session's "unlimited" pricing. With no signed-in user, the view closes at once, before
 * any handler or metric.
 */
using System;
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public class TrialEndedPresenter : Presenter<ITrialEndedView>
    {
        public TrialEndedPresenter (ITrialEndedView view) : base (view)
        {
            if (Session.CurrentUser == null) {
                view.Close ();
                return;
            }

            view.CloseButtonActivated += view_CloseActivated;
            view.FreeStationsActivated += view_CloseActivated;
            view.SubscribeActivated += view_SubscribeActivated;
            
            view.SetHeadlineAndMessage (Session.CurrentUser.ExpiredTrialHeadline, Session.CurrentUser.ExpiredTrialMessage);
            Session.Metrics.SendSegmentEvent (SegmentIOEventType.UpsellImpression, new Dictionary<string, object> {
                { "upsellTypeName", "full screen" },
                { "upsellProduct", "unlimited" },
                { "upsellReason", "Trial Ended" }
            });
            view.SetFreeStationMessage (Session.CurrentUser.IsFreeRadio);
        }
        
        public override void Dispose ()
        {
            View.CloseButtonActivated -= view_CloseActivated;
            View.FreeStationsActivated -= view_CloseActivated;
            View.SubscribeActivated -= view_SubscribeActivated;
            
            base.Dispose ();
        }

        void view_CloseActivated (object sender, EventArgs e)
        {
            StopModalFromShowingAgain ();
            
            Session.Metrics.SendSegmentEvent (SegmentIOEventType.UpsellClicked, new Dictionary<string, object> {
                { "upsellTypeName", "full screen" },
                { "upsellProduct", "unlimited" },
                { "upsellReason", "Trial Ended" },
                { "choice", "Free Stations" }
            });
            View.Close ();
        }

        /// <summary>
        /// Detaches itself to block repeated taps while a purchase is pending, and marks the modal
        /// as not to be shown again before trying. Without an "unlimited" pricing entry nothing
        /// else happens and the handler stays detached. After a failed purchase it is reattached if
        /// the screen is still open, and an error toast is shown either way.
        /// </summary>
        void view_SubscribeActivated (object sende, EventArgs e)
        {
            View.SubscribeActivated -= view_SubscribeActivated;
            
            StopModalFromShowingAgain ();
            if (Session.PricingInfo != null && Session.PricingInfo.ContainsKey ("unlimited")) {
                SubscriptionHelper.Subscribe(success => {
                    if(success) {
                        Session.Metrics.SendSegmentEvent (SegmentIOEventType.UpsellClicked, new Dictionary<string, object> {
                            { "upsellTypeName", "full screen" },
                            { "upsellProduct", "unlimited" },
                            { "upsellReason", "Trial Ended" },
                            { "choice", "Subscribe" }
                        });
                        if(!Disposed) {
                            View.Close();
                        }
                    } else {
                        if(!Disposed) {
                            View.SubscribeActivated += view_SubscribeActivated;
                        }
                        DialogManager.ShowToast(ToastType.Error, "Unable to process subscription".Translate(), true);
                    }
                }, Session.PricingInfo["unlimited"]);
            }
        }
        
        /// <summary>
        /// Unlike the multi-product screen, this clears only the show-modal flag and does not
        /// record a takeover as seen.
        /// </summary>
        void StopModalFromShowingAgain ()
        {
            Session.UpdateShowTrialExpiredModal (false);
        }
    }
}
