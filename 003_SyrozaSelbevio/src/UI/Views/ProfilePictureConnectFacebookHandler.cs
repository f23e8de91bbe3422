/*
 * Passes the token from a Facebook connection.
 */
namespace Syroza.Selbevio.UI.Views
{
    public delegate void ProfilePictureConnectFacebookHandler(string token);
}
