using System;

using Hyena.Json;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// The ad travels as its JSON form; each read builds a new Ad, or null when none was set.
    /// </summary>
    public sealed class AdPlayerAdChangedMessage : Message
    {
        public AdPlayerAdChangedMessage (string sender) : base (sender) {}

        public override int Type { get { return ( int ) MessageType.AdPlayerAdChangedMessage; } }

        public Ad CurrentAd {
            get { return ( Ad ) GetJsonData <JsonObject> ("CurrentAd"); }
            set { SetJsonData ("CurrentAd", ( JsonObject ) value); }
        }
    }
}
