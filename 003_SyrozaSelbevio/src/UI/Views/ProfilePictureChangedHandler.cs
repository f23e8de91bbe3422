/*
 * Passes the image bytes of a new profile picture.
 */
namespace Syroza.Selbevio.UI.Views
{
    public delegate void ProfilePictureChangedHandler(byte[] imageData);
}
