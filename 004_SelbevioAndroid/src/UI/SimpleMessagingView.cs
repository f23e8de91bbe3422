/*
 * Provides a vertical two-line text view. Each constructor inflates view_simple_messaging into the
 * view itself and caches its primary and secondary labels, which SetText then fills.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI {
    public class SimpleMessagingView : LinearLayout {
        private TextView primary_text;
        private TextView secondary_text;

        /// <summary>
        /// Constructor
        /// </summary>
        public SimpleMessagingView (Context context) : base (context) {
            SetupResources (context);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SimpleMessagingView(Context context, IAttributeSet attrs) : base(context, attrs) {
            SetupResources(context);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SimpleMessagingView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            SetupResources(context);
        }

        /// <summary>
        /// Shared by all three constructors, so the view is set up the same way whether it is built
        /// in code or inflated from XML.
        /// </summary>
        private void SetupResources (Context context) {
            LayoutInflater.From (context).Inflate (Resource.Layout.view_simple_messaging, this, true);
            // Set after the base constructor has applied XML attributes, so any orientation given
            // in XML is overridden with vertical.
            Orientation = global::Android.Widget.Orientation.Vertical;
            primary_text = FindViewById<TextView> (Resource.Id.primary_label);
            secondary_text = FindViewById<TextView> (Resource.Id.secondary_label);
        }

        public void SetText (string primary, string secondary) {
            // Each label is null-checked, so a layout missing one of them simply skips that text.
            if (primary_text != null) {
                primary_text.Text = primary;
            }
            if (secondary_text != null) {
                secondary_text.Text = secondary;
            }
        }
    }
}
