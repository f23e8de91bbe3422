using Android.Graphics;
using Syroza.Android.UI.Drawables;

namespace Syroza.Selbevio.Local
{
    /// <summary>
    /// The image cache as the app sees it: bitmaps decoded off the main thread, handed out as
    /// self-disposing drawables.
    /// </summary>
    public interface IImages : IImagesBase<ImagesBase<Bitmap, SelfDisposingBitmapDrawable>.ImageStoreCallback,
        ImagesBase<Bitmap, SelfDisposingBitmapDrawable>.ImagePathCallback>
    {
    }
}
