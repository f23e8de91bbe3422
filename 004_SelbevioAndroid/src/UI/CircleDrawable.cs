/*
 * Builds a rounded bitmap drawable whose corner radius is half the bitmap's larger side, so a
 * square bitmap draws as a full circle; border color, border width and margin pass straight to the
 * base.
 */
using Android.Graphics;
using Android.Runtime;

namespace Selbevio.Android.UI
{
    public class CircleDrawable : RoundedDrawable
    {
        public CircleDrawable (Bitmap bitmap, Color borderColor, int borderRadius = 0, int margin = 0) : base (bitmap, System.Math.Max (bitmap.Height, bitmap.Width) / 2, borderColor, borderRadius, margin)
        {
            // Empty
        }

        protected CircleDrawable (System.IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
        {
        }
    }
}
