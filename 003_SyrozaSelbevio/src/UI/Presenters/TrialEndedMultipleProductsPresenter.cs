/*
 * Full-screen trial-expired upsell that offers two products, Select and Unlimited. Closing the
 * screen and choosing Free Stations share one handler, which records a metric and closes. Upgrade
 * starts a subscription for the chosen product. Both paths first mark the modal and the user's
 * takeover as seen, so the screen is not offered again even if the subscription then fails. With
 * no signed-in user, the view closes at once and no handlers are attached.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public class TrialEndedMultipleProductsPresenter : Presenter<ITrialEndedMultipleProductsView>
    {
        public TrialEndedMultipleProductsPresenter (ITrialEndedMultipleProductsView view) : base (view)
        {
            if (Session.CurrentUser == null) {
                view.Close ();
                return;
            }
            view.SetHeadlineAndMessage (Session.CurrentUser.ExpiredTrialMessage, Session.CurrentUser.ExpiredTrialHeadline);
            view.CloseButtonActivated += view_CloseActivated;
            view.FreeStationsActivated += view_CloseActivated;
            view.UpgradeActivated += view_UpgradeActivated;

            var products_to_display = new List<ProductDescription> () {
                ProductDescription.SelectProduct,
                ProductDescription.UnlimitedProduct
            };
            view.SetUpgradeProducts (products_to_display);
        }

        public override void Dispose ()
        {
            View.CloseButtonActivated -= view_CloseActivated;
            View.FreeStationsActivated -= view_CloseActivated;
            View.UpgradeActivated -= view_UpgradeActivated;

            base.Dispose ();
        }

        /// <summary>
        /// The handler detaches itself so that repeated taps cannot start overlapping subscriptions
        /// while one is pending. After a failure it is reattached if the screen is still open, and
        /// the error toast is shown even if the screen has gone.
        /// </summary>
        void view_UpgradeActivated (object sender, UpgradedActivatedEventArgs e)
        {
            View.UpgradeActivated -= view_UpgradeActivated;
            
            StopModalFromShowingAgain ();
            
            SubscriptionHelper.Subscribe (success => {
                if (success) {
                    // The Subscribe metric is sent only after a successful subscription and names
                    // the product that was picked.
                    Session.Metrics.SendSegmentEvent (SegmentIOEventType.UpsellClicked, new Dictionary<string, object> {
                        { "upsellTypeName", "full screen" },
                        { "upsellProduct", e.Product.Title },
                        { "upsellReason", "Trial Ended" },
                        { "choice", "Subscribe" }
                    });
                    if (!Disposed) {
                        View.Close ();
                    }
                } else {
                    if (!Disposed) {
                        View.UpgradeActivated += view_UpgradeActivated;
                    }
                    DialogManager.ShowToast (ToastType.Error, "Unable to process subscription".Translate (), true);
                }
            }, e.Product.PricingInfo);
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
        /// Reads Session.CurrentUser without a check; the constructor returns before attaching any
        /// handlers when there is no user.
        /// </summary>
        void StopModalFromShowingAgain ()
        {
            Session.UpdateShowTrialExpiredModal (false);
            Session.UpdateTakeoversSeen (Session.CurrentUser.MobileTakeover);
        }
    }
}
