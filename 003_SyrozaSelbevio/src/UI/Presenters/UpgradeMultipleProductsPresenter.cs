/*
 * Reuses the trial-ended multiple-products presenter with upgrade wording. After the base
 * constructor runs, it closes the view when there is no current user. Otherwise it shows the
 * user's upgrade headline and message and passes false to SetFreeStationMessage.
 */
using Syroza.Selbevio.Data;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;
using Util;
using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
    public class UpgradeMultipleProductsPresenter : TrialEndedMultipleProductsPresenter
    {
        public UpgradeMultipleProductsPresenter(IUpgradeMultipleProductsView view)
            : base(view)
        {
            if (Session.CurrentUser == null)
            {
                view.Close();
                return;
            }

            view.SetHeadlineAndMessage(Session.CurrentUser.UpgradeHeadline, Session.CurrentUser.UpgradeMessage);
            view.SetFreeStationMessage(false);
        }
    }
}
