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
            : base(context, 2130903077,
                   activated_listener, action_activated_listener,
                   automotive: true)
        {
            // Runs after the base constructor, so primary_textview and station_icon_view must
            // already be set; otherwise this throws.
            if (singleLine)
            {
                this.primary_textview.SetTextAppearance(context, 2131231051);
                this.station_icon_view.SetImageResource(2130837646);
            }
        }

        public
        AutomotiveListItemView(Context context,
                               int layout_res_id,
                               View.IOnClickListener activated_listener = null,
                               View.IOnClickListener action_activated_listener = null)
            : base(context, layout_res_id, activated_listener, action_activated_listener,
                   automotive: true)
        {
        }

        /// <summary>
        /// The inflation constructors pass no automotive flag, unlike the code-side constructors
        /// above.
        /// </summary>
        public AutomotiveListItemView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public AutomotiveListItemView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Car-specific header layout, replacing the base one.
        /// </summary>
        protected override int HeaderLayoutId
        {
            get
            {
                return 2130903076;
            }
        }

        protected override void UpdatePadding()
        {
            int size = this.Resources.GetDimensionPixelSize(2131427480);
            // One dimension applies to all four sides, so vertical and horizontal padding always
            // match.
            this.SetPadding(size, size, size, size);
        }
    }
}
