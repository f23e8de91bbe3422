/*
 * Row view for the tablet recommendations list. It inflates tablet_recommendation_row into itself
 * and exposes the reason label, the non-seed label, the seed item and the recommendations grid as
 * properties for the adapter to fill.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI.Adapters;
using ListView = Android.Widget.ListView;

namespace Selbevio.Android.UI
{
    public class TabletRecommendationRowView : RelativeLayout
    {
        public TabletRecommendationRowView(Context context) : base(context)
        {
            // Only this constructor inflates the layout. Rows created through the attribute
            // constructors leave all four properties null.
            LoadLayout(context);
        }

        public TabletRecommendationRowView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public TabletRecommendationRowView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }
        
        public TextView NonSeedLabel { get; private set; }
        public TextView ReasonLabel { get; private set; }
        public SeedGridListItemView SeedSourceView { get; private set; }
        public GridView RecommendationsGrid { get; private set; }

        private void LoadLayout(Context context)
        {
            // Passing this with attachToRoot true places the inflated children under this
            // RelativeLayout, so the FindViewById calls below find them by searching this view.
            LayoutInflater.From(context).Inflate(Resource.Layout.tablet_recommendation_row, this, true);

            NonSeedLabel = FindViewById<TextView>(Resource.Id.tablet_row_nonseed_title);
            ReasonLabel = FindViewById<TextView>(Resource.Id.tablet_reason);
            SeedSourceView = FindViewById<SeedGridListItemView>(Resource.Id.tablet_seed_source);
            RecommendationsGrid = FindViewById<GridView>(Resource.Id.tablet_recommendations_row);
        }
    }    
}
