/*
 * Reports that an audio effect's settings changed. The effect's type code goes in the integer slot
 * and its settings travel as a JSON object, so a receiver needs both parts to apply the change.
 */
using System;

using Hyena.Json;
using Syroza.Selbevio.Player.AudioFx;

namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// Effect type in IntArg1; its settings are a JSON object under "FxCapabilities".
    /// </summary>
    public class AudioFxSettingsChangedMessage : Message
    {
        public AudioFxSettingsChangedMessage (string sender) : base (sender) {}

        public override int Type { get { return ( int ) MessageType.AudioFxSettingsChangedMessage; } }

        public AudioFxType FxType {
            get { return ( AudioFxType ) IntArg1; }
            set { IntArg1 = ( int ) value; }
        }

        public JsonObject FxCapabilities {
            // A whole object cannot fit an integer slot, so it is kept under the named JSON key
            // instead.
            get { return GetJsonData <JsonObject> ("FxCapabilities"); }
            set { SetJsonData ("FxCapabilities", value); }
        }
    }
}
