/*
 * Removes a global layout listener using the JellyBean method name where available and the older,
 * differently spelled method on earlier API levels.
 */
using Android.Views;

using Selbevio.Android.Util;

namespace Selbevio.Android.Extensions
{
    public static class ViewTreeObserverExtensions
    {
        public static void SafeRemoveOnGlobalLayoutListener (this ViewTreeObserver viewTree, ViewTreeObserver.IOnGlobalLayoutListener victim)
        {
            if (DeviceHelper.IsJellyBeanOrHigher) {
                viewTree.RemoveOnGlobalLayoutListener (victim);
            } else {
                viewTree.RemoveGlobalOnLayoutListener (victim);
            }
        }
    }
}
