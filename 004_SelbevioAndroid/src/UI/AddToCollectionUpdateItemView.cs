/*
 * Subclass of UpdateWithSourcesItemView adding no behaviour; its constructor passes context and
 * resource straight to the base.
 */
using Android.Content;
using Android.Util;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.UI
{
    public class AddToCollectionUpdateItemView: UpdateWithSourcesItemView
    {
        public AddToCollectionUpdateItemView(Context context, int resource) : base(context, resource)
        {
        }
        
    }
}
