using System;

using Syroza.Android.UI.Drawables;

namespace Syroza.Android.Collections
{
    /// <summary>
    /// The drawable cache of devices that decode into existing bitmaps: it also refuses single
    /// bitmaps larger than largeBitmapBytes.
    /// </summary>
    public class ReuseBitmapDrawableCache : BitmapDrawableCache
    {
        readonly long large_bitmap_bytes;

        public ReuseBitmapDrawableCache (long totalBytes, long modelBytes, long largeBitmapBytes, bool logEvictions)
            : base (totalBytes, modelBytes, logEvictions)
        {
            large_bitmap_bytes = largeBitmapBytes;
        }

        protected override bool CanHold (SelfDisposingBitmapDrawable drawable)
        {
            return drawable.SizeInBytes <= large_bitmap_bytes && base.CanHold (drawable);
        }
    }
}
