/*
 * Wraps ViewFlipper so that an IllegalArgumentException thrown while detaching from the window is
 * logged at debug level instead of propagating.
 */
using Android.Content;
using Android.App;
using Android.Views.Animations;
using Android.Widget;
using Android.Util;
using Android.OS;
using Java.Lang;

using Selbevio.Android;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// View flipper that won't crash on detachment
    /// </summary>
    public class SafeViewFlipper : ViewFlipper
    {
        public SafeViewFlipper (Context context) : base (context) { }

        public SafeViewFlipper (Context context, IAttributeSet attrs) : base (context, attrs) { }

        protected override void OnDetachedFromWindow ()
        {
            try {
                base.OnDetachedFromWindow ();
            } catch (IllegalArgumentException e) {
                Log.Debug ("SafeViewFlipper", e, "Stopped a ViewFlipper crash");
                // Stops automatic flipping once the base detach has failed.
                StopFlipping ();
            }
        }
    }
}
