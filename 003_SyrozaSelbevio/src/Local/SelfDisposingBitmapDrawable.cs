using System;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Syroza.Android.UI.Drawables
{
    /// <summary>
    /// The drawable the image cache hands out for a decoded bitmap. It frees its bitmap once
    /// no view displays it and no cache holds it.
    /// </summary>
    public class SelfDisposingBitmapDrawable : BitmapDrawable
    {
        readonly object monitor = new object ();
        int display_count;

        public SelfDisposingBitmapDrawable (Resources resources, Bitmap bitmap) : base (resources, bitmap)
        {
        }

        /// <summary>The key of the cache that holds this drawable, if any.</summary>
        public Uri InCacheKey { get; private set; }

        public bool IsDisplayed {
            get { lock (monitor) { return display_count > 0; } }
        }

        public int SizeInBytes {
            get { return Bitmap == null || Bitmap.IsRecycled ? 0 : Bitmap.RowBytes * Bitmap.Height; }
        }

        public void SetIsDisplayed (bool isDisplayed)
        {
            lock (monitor) {
                display_count = isDisplayed ? display_count + 1 : Math.Max (0, display_count - 1);
                FreeIfUnused ();
            }
        }

        public void SetIsCached (Uri cacheKey)
        {
            lock (monitor) {
                InCacheKey = cacheKey;
                FreeIfUnused ();
            }
        }

        void FreeIfUnused ()
        {
            if (display_count == 0 && InCacheKey == null && Bitmap != null && !Bitmap.IsRecycled) {
                Bitmap.Recycle ();
            }
        }
    }

    public static class SelfDisposingBitmapDrawableExtensions
    {
        public static void TypeCheckedSetIsDisplayed (this BitmapDrawable drawable, bool isDisplayed)
        {
            var self_disposing = drawable as SelfDisposingBitmapDrawable;
            if (self_disposing != null) {
                self_disposing.SetIsDisplayed (isDisplayed);
            }
        }
    }
}
