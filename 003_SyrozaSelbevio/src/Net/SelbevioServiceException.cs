/*
 * Builds the exception message from the API method plus the best text available: the explicit
 * message, else the JSON reply's "message" field, else the inner exception's message, else
 * "request failed". Every shorter constructor chains to the four-argument one, which also keeps
 * the reply in Json.
 */
using System;

using Hyena.Json;

namespace Syroza.Selbevio.Net
{
    /// <summary>
    /// A failed web service call: the API method, and the server's JSON reply when there was one.
    /// </summary>
    public class SelbevioServiceException : Exception
    {
        public SelbevioServiceException (string method, string message, JsonObject json, Exception inner)
            : base (FormatMessage (method, message, json, inner), inner)
        {
            Json = json;
        }

        public SelbevioServiceException (string method, string message, JsonObject json) : this (method, message, json, null)
        {
        }

        public SelbevioServiceException (string method, JsonObject json, Exception inner) : this (method, null, json, inner)
        {
        }

        public SelbevioServiceException (string method, JsonObject json) : this (method, null, json, null)
        {
        }

        public SelbevioServiceException (string method, Exception inner) : this (method, null, null, inner)
        {
        }

        public JsonObject Json { get; private set; }

        /// <summary>
        /// The fallbacks are tried in turn, for example ("login", null, null, null) gives "login:
        /// request failed", and ("login", null, null, inner) gives "login: " followed by inner's
        /// message.
        /// </summary>
        static string FormatMessage (string method, string message, JsonObject json, Exception inner)
        {
            if (message == null && json != null) {
                message = json.GetValueOrDefault<string> ("message");
            }
            if (message == null && inner != null) {
                message = inner.Message;
            }
            return String.Format ("{0}: {1}", method, message ?? "request failed");
        }
    }
}
