/*
 * Feeds a product's feature list into rows of UpsellInformationView, one per ProductFeature. Each
 * row shows a check or a cross next to the feature title.
 */
using Android.Content;
using Android.Graphics;
using Android.Media;
using Selbevio.Android.UI.Adapters;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Android.Views;
using Android.Widget;


namespace Selbevio.Android.UI {
    public class UpsellAdapter : BaseListAdapter<ProductFeature, UpsellInformationView> {
        private readonly ProductDescription product_description;

        public UpsellAdapter(Context context, ProductDescription description) : base(context) {
            this.product_description = description;
        }

        /// <summary>
        /// Count and the indexer read the description's Features list directly on every call rather
        /// than keeping a copy.
        /// </summary>
        public override int Count {
            get {
                return product_description.Features.Count;
            }
        }

        public override ProductFeature this[int index] {
            get {
                return this.product_description.Features[index];
            }
        }

        protected override UpsellInformationView CreateView(int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener) {
            return new UpsellInformationView (this.Context);
        }

        /// <summary>
        /// The feature's Available flag drives both the icon and the label's opacity.
        /// </summary>
        protected override void PopulateView(ProductFeature model, UpsellInformationView view) {
            view.SetCheckImage (model.Available);
            view.SetDescriptionLabel (model.Available, model.Title);
        }
    }
}
