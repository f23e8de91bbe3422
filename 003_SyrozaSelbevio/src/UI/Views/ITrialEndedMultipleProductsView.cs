/*
 * Trial-ended upsell with several products. SetUpgradeProducts fills the choices, UpgradeActivated
 * reports the pick, and FreeStationsActivated reports the free option.
 */
using System.Collections.Generic;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.UI.Views
{
    using System;

    public interface ITrialEndedMultipleProductsView : IUpsellView
    {
        event EventHandler<UpgradedActivatedEventArgs> UpgradeActivated;
        event EventHandler FreeStationsActivated;

        void SetHeadlineAndMessage(string headline, string message);

        void SetFreeStationMessage(bool enabled);

        void SetUpgradeProducts(List<ProductDescription> products);
    }
}
