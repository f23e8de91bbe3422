/*
 * Renders one feature row: inflates view_upsell_information and shows a check or cross icon beside
 * a description that is dimmed when the feature is unavailable.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;



namespace Selbevio.Android.UI {
    public class UpsellInformationView : LinearLayout {
        ImageView check_image;
        TextView description_textview;

        public UpsellInformationView (Context context) : base(context) {
            LayoutInflater.From(context).Inflate(Resource.Layout.view_upsell_information, this,true);

            check_image = FindViewById<ImageView>(Resource.Id.list_upsell_image);
            description_textview = FindViewById<TextView>(Resource.Id.list_upsell_description);
        }

        public void SetCheckImage (bool hasFeature) {
            if (hasFeature) {
                this.check_image.SetImageResource(Resource.Drawable.icon_check);
            } else {
                this.check_image.SetImageResource(Resource.Drawable.icon_cross);
            }
        }

        public void SetDescriptionLabel (bool hasFeature, string featureDescription) {
            description_textview.Text = featureDescription;
            // Unavailable features render at half opacity (0.5); available ones are fully opaque
            // (1).
            this.description_textview.Alpha = hasFeature ? 1f : 0.5f;
        }


    }
}
