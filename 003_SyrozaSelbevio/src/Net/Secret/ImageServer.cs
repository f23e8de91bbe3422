/*
 * Rewrites an image address to request a given width and height. An address with a query has its w
 * and h values replaced. Otherwise the address is moved onto the image server, with the original
 * path carried in the m parameter.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Syroza.Selbevio.Net.Secret
{
    public static class ImageServer
    {
        public static string SMALL_RES_FILENAME = "square-200.jpg";
        public static string LARGE_RES_FILENAME = "square-600.jpg";
        public static string XLARGE_RES_FILENAME = "square-1200.jpg";

        private static string IMAGE_SERVER_HOST = "images.example";
        private static string IMAGE_SERVER_PATH = "/_is/";
        private static string IMAGE_SERVER_SCHEME = "http://";

        private static Regex WIDTH_HEIGHT_REGEX = new Regex("&[wh]=\\d+", RegexOptions.Compiled);

        public static Uri GetImageUri(Uri uri, int width, int height)
        {
            var builder = new UriBuilder(uri);
            var hasExistingQuery = !String.IsNullOrEmpty(builder.Query);

            if (!uri.AbsolutePath.Contains("/artist/")) {

                // Larger requests pick a bigger file: 300x400 stays within 600 and uses
                // square-600, while 800x300 uses square-1200. The rename applies only to addresses
                // without a query, and only if the path contains the 200 name.
                if (width > 200 || height > 200) {
                    var filename = new [] { width, height, 600 }.Max () == 600 ? 
                        LARGE_RES_FILENAME : XLARGE_RES_FILENAME;

                    if (!hasExistingQuery) {
                        builder.Path = builder.Path.Replace (SMALL_RES_FILENAME, filename);
                    }
                }
            }
            
            if (hasExistingQuery) {
                // The leading '?' is dropped and any existing &w= and &h= pairs are removed before
                // the new ones are appended.
                builder.Query = String.Format("{0}&w={1}&h={2}", 
                    WIDTH_HEIGHT_REGEX.Replace (builder.Query.Substring (1), String.Empty), width, height);
            } else {
                builder.Scheme = IMAGE_SERVER_SCHEME;
                builder.Host = IMAGE_SERVER_HOST;
                builder.Query = String.Format ("m={0}&w={1}&h={2}", builder.Path, width, height);
                builder.Path = IMAGE_SERVER_PATH;
            }
            
            // An address moved to the image server follows the developer server when one is chosen.
            return hasExistingQuery ? builder.Uri : SelbevioOAuth2Service.ServerUri (builder.Uri);
        }
    }
}
