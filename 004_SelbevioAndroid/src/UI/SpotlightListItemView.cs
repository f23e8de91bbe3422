using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.UI.Presenters;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// Card shell of one Spotlight story: a header (icon, title, subtitle) over a content area
    /// that subclasses fill. A card made with hideHeader shows only its content.
    /// </summary>
    public abstract class SpotlightListItemView : LayoutView
    {
        protected ImageView header_icon;
        protected TextView header_title;
        protected TextView header_subtitle;
        protected SpotlightListItem list_item;

        protected SpotlightListItemView (Context context, bool hideHeader)
            : base (context, Resource.Layout.spotlight_list_item)
        {
            header_icon = FindViewById<ImageView> (Resource.Id.header_icon);
            header_title = FindViewById<TextView> (Resource.Id.header_title);
            header_subtitle = FindViewById<TextView> (Resource.Id.header_subtitle);
            var header_container = FindViewById<View> (Resource.Id.header_container);
            header_container.SetBoolAsViewState (!hideHeader, ViewStates.Gone);
            header_container.Click += (sender, e) => {
                var handler = HeaderActivated;
                if (handler != null) {
                    handler (this, new SpotlightListItemEventArgs (list_item));
                }
            };
        }

        /// <summary>
        /// A tap on the card's header.
        /// </summary>
        public event EventHandler<SpotlightListItemEventArgs> HeaderActivated;

        /// <summary>
        /// Shows the item in the card's content; the adapter has shown it in the header first
        /// (SetHeader), since some cards override this without calling the base.
        /// </summary>
        public virtual void SetItem (SpotlightListItem item)
        {
        }

        /// <summary>
        /// Shows the item in the header. The adapter calls it before SetItem.
        /// </summary>
        public void SetHeader (SpotlightListItem item)
        {
            list_item = item;
            header_title.Text = item.Title;
            header_subtitle.Text = item.PrimaryText;
            header_subtitle.SetBoolAsViewState (!String.IsNullOrEmpty (item.PrimaryText), ViewStates.Gone);

            var async_icon = header_icon as AsyncImageView;
            if (async_icon != null && item.HeaderIconUri != null) {
                async_icon.LoadUriFromWeb (item.HeaderIconUri);
            }
        }

        protected void SetHeaderIconBackgroundResource (int resource)
        {
            header_icon.SetBackgroundResource (resource);
        }
    }
}
