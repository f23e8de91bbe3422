/*
 * JsonObject helpers that read a string value and turn it into a Uri or an ObjectKey, resolving
 * relative paths against the service base URIs and mapping absent values to null, ObjectKey.Empty
 * or a caller-given fallback.
 */
using System;
using Hyena.Json;
using Syroza.Selbevio.Net;
using Syroza.Data;

namespace Syroza.Selbevio.Data {
    static class SelbevioJsonExtensions {
        public static Uri GetUri (this JsonObject o, string key)
        {
            return GetUri (o, key, false);
        }

        public static Uri GetUri (this JsonObject o, string key, bool isMedia)
        {
            var uri = o.GetValueOrDefault<string> (key);
            if (uri == null) {
                return null;
            }

            return uri.StartsWith ("http://") ? new Uri (uri) : new Uri (isMedia ? SelbevioService.MediaBaseUri : SelbevioService.WebBaseUri, uri);
        }

        /// <summary>
        /// A missing or empty value gives ObjectKey.Empty; any other string goes through the
        /// implicit string-to-key conversion.
        /// </summary>
        public static ObjectKey GetKey (this JsonObject o, string key)
        {
            var uri_value = o.GetValueOrDefault<string> (key);
            if (String.IsNullOrEmpty (uri_value)) {
                return ObjectKey.Empty;
            }

            return uri_value;
        }

        /// <summary>
        /// A missing, null or empty value returns fallbackKey unchanged.
        /// </summary>
        public static ObjectKey GetKey (this JsonObject o, ObjectKey fallbackKey, string key)
        {
            string uri_value;
            if (o.TryGetValue<string> (key, out uri_value) && !(String.IsNullOrEmpty (uri_value))) {
                return uri_value;
            }

            return fallbackKey;
        }
    }
}
