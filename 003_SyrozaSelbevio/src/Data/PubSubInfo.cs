/*
 * Wraps pub-sub connection details received as JSON: server list, user topic and token, read once
 * in the constructor. Equality compares the ToString output of the wrapped JSON objects, so two
 * Empty values, whose JSON is null, are equal to each other. A JsonObject converts implicitly into
 * this struct and back only explicitly.
 */
using System;
using Hyena.Json;

namespace Syroza.Selbevio.Data {
    public struct PubSubInfo {
        #region Public Static Members

        /// <summary>
        /// The default struct: every field is null and its hash code is 0.
        /// </summary>
        public static readonly PubSubInfo Empty = new PubSubInfo ();

        #endregion

        #region Public Members - Initialization

        /// <summary>
        /// Keys missing from the JSON leave the matching value at whatever GetValueOrDefault
        /// returns for them.
        /// </summary>
        public PubSubInfo (JsonObject jsonObject) {
            json_object       = jsonObject;
            server_list       = json_object.GetValueOrDefault<JsonArray> ("servers");
            user_topic        = json_object.GetValueOrDefault<string> ("topic");
            token             = json_object.GetValueOrDefault<string> ("token");
        }

        #endregion

        #region Public Members

        public string Token {
            get { return token; }
        }

        public string UserTopic {
            get { return user_topic; }
        }

        public JsonArray ServerList {
            get { return server_list; }
        }

        #endregion

        private readonly JsonObject  json_object;

        #region Eviler Members That Are Evil
        // These shouldn't be used for others reasons
        // do not pass PubSubInfo to anywhere that it can be saved and retreieved later
        // only use it for network connecting
        private string token;
        private string user_topic;
        private JsonArray server_list;

        public override int GetHashCode ()
        {
            // do not use
            return json_object == null ? 0 : json_object.GetHashCode ();
        }

        public override bool Equals (object obj)
        {
            // do not use
            if (obj is PubSubInfo) {
                var info = (PubSubInfo)obj;
                var info_str = info.json_object != null ? info.json_object.ToString () : null;

                var json_str = json_object != null ? json_object.ToString () : null;

                return json_str == info_str;
            }

            return false;
        }

        public static bool operator == (PubSubInfo a, PubSubInfo b)
        {
            return a.Equals (b);
        }

        public static bool operator != (PubSubInfo a, PubSubInfo b)
        {
            return !a.Equals (b);
        }

        /// <summary>
        /// Returns the wrapped object itself, which is null for Empty.
        /// </summary>
        public static explicit operator JsonObject (PubSubInfo info)
        {
            return info.json_object;
        }

        /// <summary>
        /// Runs the constructor, so the three values are read out at conversion time.
        /// </summary>
        public static implicit operator PubSubInfo (JsonObject json)
        {
            return new PubSubInfo (json);
        }

        #endregion
    }
}
