/*
 * Presents one purchasable product as a button with its title, a price label and a list of
 * features. Every constructor inflates the layout and finds the child views before anything else.
 * Setting Product then fills those views through SetupText. The button's click is hooked only
 * while the view is attached to a window, and each click becomes an Upsold call carrying the
 * product.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data;
using Selbevio.Android.UI;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.UI {
    public class UpsellView : LinearLayout {
        ProductDescription product;
        Button upsell_button;
        TextView price_label;
        ListView feature_list;

        public UpsellView(Context context) : base(context) {
            LayoutInflater.From(context).Inflate(Resource.Layout.view_upsell_button, this, true);
            this.SetupResources();
        }

        public UpsellView(Context context, IAttributeSet attrs) : base(context, attrs) {
            LayoutInflater.From(context).Inflate(Resource.Layout.view_upsell_button, this, true);
            this.SetupResources();
        }

        public UpsellView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            LayoutInflater.From (context).Inflate (Resource.Layout.view_upsell_button, this, true);
            this.SetupResources ();
        }

        public ProductDescription Product {
            get { return product; }
            // Each assignment refreshes the texts and builds a new UpsellAdapter for the feature
            // list.
            set {
                this.product = value;
                this.SetupText ();
            }
        }

        /// <summary>
        /// A plain delegate property, not an event: assigning it replaces any previous handler.
        /// </summary>
        public System.EventHandler<UpgradedActivatedEventArgs> Upsold { get; set; }

        private void SetupResources () {
            this.Orientation = global::Android.Widget.Orientation.Vertical;
            upsell_button = FindViewById<Button> (Resource.Id.upgrade_product_button);
            price_label = FindViewById<TextView> (Resource.Id.price_label);
            feature_list = FindViewById<ListView>(Resource.Id.upsell_feature_list);
        }

        private void SetupText () {
            upsell_button.Text = Product.Title;
            price_label.Text = Product.Price;
            this.feature_list.Adapter = new Selbevio.Android.UI.UpsellAdapter (this.Context, Product);
        }

        void view_HandleUpsold (object sender, System.EventArgs e)
        {
            // Upsold is read at click time, so a value assigned after construction still takes
            // effect. The sender passed on is the button.
            var upsold_handler = Upsold;
            if (upsold_handler != null) {
                upsold_handler(sender, new UpgradedActivatedEventArgs (Product));
            }
        }

        /// <summary>
        /// Subscribing on attach and unsubscribing on detach keeps exactly one handler on the
        /// button across repeated attach and detach cycles.
        /// </summary>
        protected override void OnAttachedToWindow () {
            base.OnAttachedToWindow ();

            this.upsell_button.Click += this.view_HandleUpsold;
        }

        protected override void OnDetachedFromWindow () {
            base.OnDetachedFromWindow ();

            this.upsell_button.Click -= this.view_HandleUpsold;
        }
    }
}
