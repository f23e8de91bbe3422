/*
 * Artist search suggestions adapter that differs from its base only in the row view it builds:
 * every row is a NoActionButtonCircleListItemView, whose GetBadgeDrawable returns null.
 */
using Android.App;
using Android.Content;

using Syroza.Selbevio.Data;
using Android.OS;

using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.UI.Adapters
{
    public class InitialArtistSearchSuggestionsAdapter : ArtistSearchSuggestionsAdapter
    {
        public InitialArtistSearchSuggestionsAdapter (Context context, Syroza.Selbevio.Data.Models.ListModel<ObjectModel> list)
            : base (context, list)
        {
        }

        protected override ListItemView CreateView (int position, global::Android.Views.View.IOnClickListener activatedListener, global::Android.Views.View.IOnClickListener actionActivatedListener)
        {
            return new NoActionButtonCircleListItemView (Context, activatedListener, actionActivatedListener);
        }
    }
}
