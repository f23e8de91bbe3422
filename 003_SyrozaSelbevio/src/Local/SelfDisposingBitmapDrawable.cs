using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Syroza.Android.UI.Drawables
{
    /// <summary>
    /// The drawable the image cache hands out for a decoded bitmap.
    /// </summary>
    public class SelfDisposingBitmapDrawable : BitmapDrawable
    {
        public SelfDisposingBitmapDrawable (Resources resources, Bitmap bitmap) : base (resources, bitmap)
        {
        }
    }
}
