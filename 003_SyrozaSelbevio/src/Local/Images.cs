/*
 * The Android side of the image cache. The base class calls the background hooks to decode a store
 * file or downloaded bytes into a Bitmap, and the main-thread hook to wrap that Bitmap in a
 * SelfDisposingBitmapDrawable. The memory cache passed in is reached through Cache.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Syroza.Android.UI.Drawables;

namespace Syroza.Selbevio.Local
{
    /// <summary>
    /// Android image cache: files of the "images" store and downloaded bytes are decoded to
    /// bitmaps, then wrapped in drawables on the main thread.
    /// </summary>
    public class Images : ImagesBase<Bitmap, SelfDisposingBitmapDrawable>, IImages
    {
        readonly Context context;

        public Images (Context context, IDictionary<Uri, SelfDisposingBitmapDrawable> memoryCache, int[] offlineStoreSizes)
            : base (memoryCache, offlineStoreSizes)
        {
            this.context = context;
        }

        public void AddToMemoryCache (Uri uri, SelfDisposingBitmapDrawable drawable)
        {
            // Replaces any drawable already stored under the same uri.
            Cache [uri] = drawable;
        }

        public SelfDisposingBitmapDrawable GetFromMemoryCache (Uri uri)
        {
            SelfDisposingBitmapDrawable drawable;
            return Cache.TryGetValue (uri, out drawable) ? drawable : null;
        }

        protected override SelfDisposingBitmapDrawable ProcessImageOnMainThreadImpl (Bitmap image)
        {
            // Passing the context's resources lets the drawable take the screen's density.
            return new SelfDisposingBitmapDrawable (context.Resources, image);
        }

        protected override Bitmap ProcessImageInBackgroundImpl (byte[] bytes)
        {
            return BitmapFactory.DecodeByteArray (bytes, 0, bytes.Length);
        }

        protected override Bitmap ProcessImageInBackgroundImpl (Uri uri)
        {
            // The store maps the uri to a local file path, and decoding reads that file from disk.
            return BitmapFactory.DecodeFile (Store.GetPath (uri));
        }
    }
}
