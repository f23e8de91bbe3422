using System;

using Hyena.Json;

namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// The new settings are a JSON object under "Settings"; receivers parse JsonString for it.
    /// </summary>
    public class ClientDefaultSettingsChangedMessage : Message
    {
        public ClientDefaultSettingsChangedMessage (string sender) : base (sender) {}

        public override int Type { get { return ( int ) MessageType.ClientDefaultSettingsChangedMessage; } }

        public JsonObject Settings {
            get { return GetJsonData <JsonObject> ("Settings"); }
            set { SetJsonData ("Settings", value); }
        }
    }
}
