/*
 * Flings a captured view with ViewDragHelper, falling back to a smooth slide to the maximum
 * position on Gingerbread or lower devices.
 */
using Selbevio.Android.Util;

using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;

namespace Selbevio.Android.Extensions
{
    public static class ViewDragHelperExtensions
    {
        public static void CompatibleFlingView (this ViewDragHelper dragHelper, View view, int minLeft, int minTop, int maxLeft, int maxTop)
        {
            if (DeviceHelper.IsGingerbreadOrLower) {
                // The fallback ignores the minimum bounds and always ends at maxLeft and maxTop.
                dragHelper.SmoothSlideViewTo (view, maxLeft, maxTop);
            } else {
                dragHelper.FlingCapturedView (minLeft, minTop, maxLeft, maxTop);
            }
        }
    }
}
