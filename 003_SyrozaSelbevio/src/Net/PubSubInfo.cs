/*
 * Built from the pubsubInfo reply by an explicit cast. PubSubConnection connects to the first
 * entry of ServerList and sends Token in its connect frame.
 */
using System.Collections.Generic;
using System.Linq;

using Hyena.Json;

namespace Syroza.Selbevio.Net
{
    /// <summary>
    /// Where and how to join the publish/subscribe channel: the reply of "pubsubInfo",
    /// {"servers":[...],"topic":...,"token":...}.
    /// </summary>
    public class PubSubInfo
    {
        public IList<string> ServerList { get; private set; }
        public string UserTopic { get; private set; }
        public string Token { get; private set; }

        public static explicit operator PubSubInfo (JsonObject json)
        {
            // Each server entry is turned into text with ToString, and a missing topic or token
            // reads as the default value.
            return new PubSubInfo {
                ServerList = json.GetValueOrDefault<JsonArray> ("servers").Select (server => server.ToString ()).ToList (),
                UserTopic = json.GetValueOrDefault<string> ("topic"),
                Token = json.GetValueOrDefault<string> ("token")
            };
        }
    }
}
