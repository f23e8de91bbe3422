/*
 * Reuses the trial-ended products fragment with a different layout, an
 * UpgradeMultipleProductsPresenter and a visible close button.
 */
using Android.OS;
using Android.Views;

using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Data;

using Android.Widget;

namespace Selbevio.Android.Fragments {
    public class UpgradeMultipleProductsFragment : TrialEndedMultipleProductsFragment, IUpgradeMultipleProductsView {
        public override int Layout {
            get { return Resource.Layout.fragment_upgrade_products; }
        }

        protected override void CreatePresenters (Bundle savedInstanceState) {
            AddPresenter (() => new UpgradeMultipleProductsPresenter (this));
        }

        /// <summary>
        /// Makes the base CreateView show the wrapper's close button instead of hiding it.
        /// </summary>
        public override bool ShowCloseButton {
            get { return true; }
        }
    }
}
