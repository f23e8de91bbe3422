/*
 * Converts MediaType to and from the server's media type strings.
 */
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Player
{
    public static class MediaTypeExtensions
    {
        #region Private Constants

        const string MEDIA_TYPE_MP3 = "mp3";
        const string MEDIA_TYPE_AAC = "mp4";

        #endregion

        #region Public Methods

        public static string ToServerString(this MediaType mediaType)
        {
            // Every value other than AAC, not only MP3, becomes "mp3".
            return (mediaType == MediaType.AAC) ? MEDIA_TYPE_AAC : MEDIA_TYPE_MP3;
        }

        public static MediaType FromServerString(this string serverString)
        {
            // An exact, case-sensitive match: only "mp4" gives AAC; "MP4", null or anything else
            // gives MP3.
            return (MediaType)((serverString == MEDIA_TYPE_AAC) ? MediaType.AAC : MediaType.MP3);
        }

        #endregion
    }
}
