/*
 * Passes the token and secret pair from a Twitter connection.
 */
namespace Syroza.Selbevio.UI.Views
{
    public delegate void ProfilePictureConnectTwitterHandler(string token, string secret);
}
