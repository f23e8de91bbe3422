using Android.Content;
using Android.Views;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// Grid cell of a recently played track on the live radio screen: artwork, title and artist.
    /// </summary>
    public class RecentlyPlayedTracksContentListItemView : GridListItemView
    {
        public RecentlyPlayedTracksContentListItemView (Context context, View.IOnClickListener activatedListener, View.IOnClickListener actionActivatedListener)
            : base (context, activatedListener, actionActivatedListener)
        {
        }

        public void SetItem (KeyedListItem item)
        {
            SetText (item.PrimaryText, item.SecondaryText, item.TertiaryText);
            SetImageUri (item.IconUri);
        }
    }
}
