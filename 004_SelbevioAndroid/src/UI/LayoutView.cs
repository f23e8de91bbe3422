/*
 * Abstract RelativeLayout base class. Only the constructor that takes a layout resource inflates
 * anything, attaching the layout's views directly to this view; the other constructors build an
 * empty layout.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Selbevio.Android.UI
{
    public abstract class LayoutView : RelativeLayout
    {
        public LayoutView (Context context, int resource) : base (context)
        {
            LayoutInflater inflater = LayoutInflater.FromContext (context);
            // attachToRoot is true, so the inflated top-level views become children of this view.
            inflater.Inflate (resource, this, true);
        }

        public LayoutView (Context context) : base (context)
        {
        }

        public LayoutView (Context context, IAttributeSet attrs) : base (context, attrs)
        {
        }

        public LayoutView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
        }
    }
}
