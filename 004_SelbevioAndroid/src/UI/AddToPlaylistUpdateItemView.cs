/*
 * Adds nothing to UpdateWithSourcesItemView; the single constructor just forwards context and
 * resource to it.
 */
using Android.Content;
using Android.Util;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.UI
{
    public class AddToPlaylistUpdateItemView: UpdateWithSourcesItemView
    {
        public AddToPlaylistUpdateItemView(Context context, int resource) : base(context, resource)
        {
        }
        
    }
}
