using System;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// Takes up layout space but is never drawn and starts invisible.
    /// </summary>
    public class SpacerView : View
    {
        public SpacerView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
            // Only Visible is changed to Invisible, so Gone set in layout attributes is kept and
            // the view still takes space.
            if (Visibility == ViewStates.Visible) {
                Visibility = ViewStates.Invisible;
            }
        }

        public SpacerView (Context context, IAttributeSet attrs) : this (context, attrs, 0)
        {

        }

        public SpacerView (Context context) : this (context, null)
        {

        }

        protected SpacerView (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
        {

        }

        /// <summary>
        /// Drawing nothing at all also skips the background.
        /// </summary>
        public override void Draw (global::Android.Graphics.Canvas canvas)
        {
            // I am just a spacer view, I never want be drawn.
        }

        /// <summary>
        /// Like View.GetDefaultSize, except AtMost is capped at the smaller of size and specSize
        /// rather than taking specSize.
        /// </summary>
        static int GetDefaultSize2 (int size, int measureSpec)
        {
            int result = size;
            MeasureSpecMode specMode = MeasureSpec.GetMode (measureSpec);
            int specSize = MeasureSpec.GetSize (measureSpec);

            switch (specMode) {
                case MeasureSpecMode.Unspecified:
                    result = size;
                    break;
                case MeasureSpecMode.AtMost:
                    // Example: a minimum of 40 with AtMost 100 gives 40; AtMost 30 gives 30.
                    result = System.Math.Min (size, specSize);
                    break;
                case MeasureSpecMode.Exactly:
                    result = specSize;
                    break;
            }
            return result;
        }

        /*
         * OnMeasure()
         *  - determine how wide and tall this view will be
         *  - this is determined by the system and the parent views
         *  - there are three mode of measurement possible :
         *    1. EXACTLY, typically used for "match_parent":
         *       - use the suggested dimension
         *    2. AT_MOST, typically used for "wrap_content":
         *       - this is what we should base our desired dimension on
         *    3. UNSPECIFIED :
         *       - don't think anyone know when this is applicable
         */
        protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
        {
            // Sized from the suggested minimums, so wrap_content gives the minimum size and
            // match_parent fills the parent.
            SetMeasuredDimension (
                GetDefaultSize2 (SuggestedMinimumWidth, widthMeasureSpec),
                GetDefaultSize2 (SuggestedMinimumHeight, heightMeasureSpec));
        }
    }
}
