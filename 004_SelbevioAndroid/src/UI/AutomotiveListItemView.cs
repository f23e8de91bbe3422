/*
 * Specializes ListItemView for automotive screens. Constructors built in code pass an automotive
 * layout and the automotive flag to the base, while the attribute-set constructors forward their
 * arguments without that flag. It overrides the header layout and padding hooks with automotive
 * resources, and a single-line option restyles text and icon after base construction.
 */
using Android.Content;
using Android.Util;
using Android.Views;

namespace Selbevio.Android.UI
{
    public class AutomotiveListItemView: ListItemView
    {
        public AutomotiveListItemView(Context context,
                                      View.IOnClickListener activated_listener = null,
                                      View.IOnClickListener action_activated_listener = null,
                                      bool singleLine = false)
            : base(context, Resource.Layout.automotive_list_item,
                   activated_listener, action_activated_listener,
                   automotive: true)
        {
            // Runs after the base constructor, overriding the text appearance and station icon the
            // layout supplied.
            if (singleLine)
            {
                this.primary_textview.SetTextAppearance(context, Resource.Style.AutomotiveSingleLineTextStyle);
                this.station_icon_view.SetImageResource(Resource.Drawable.automotive_station_icon_large);
            }
        }

        /// <summary>
        /// Lets callers pick their own layout while still passing the automotive flag.
        /// </summary>
        public
        AutomotiveListItemView(Context context,
                               int layout_res_id,
                               View.IOnClickListener activated_listener = null,
                               View.IOnClickListener action_activated_listener = null)
            : base(context, layout_res_id, activated_listener, action_activated_listener,
                   automotive: true)
        {
        }

        public AutomotiveListItemView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public AutomotiveListItemView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        protected override int HeaderLayoutId
        {
            get
            {
                // Replaces the base header layout with the automotive one.
                return Resource.Layout.automotive_list_header;
            }
        }

        protected override void UpdatePadding()
        {
            int size = this.Resources.GetDimensionPixelSize(Resource.Dimension.automotive_list_item_padding);
            // One dimension is applied to all four sides, giving uniform padding.
            this.SetPadding(size, size, size, size);
        }
    }
}
