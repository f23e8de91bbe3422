/*
 * Message that reports changed player state: the state version in IntArg1, the queue version in
 * IntArg2, and the state itself as a JSON object under "PlayerState".
 */
using System;

using Hyena.Json;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class PlayerStateDataChangedMessage : Message
    {
        public PlayerStateDataChangedMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.PlayerStateDataChanged; } }

        public int Version {
            get { return IntArg1; }
            set { IntArg1 = value; }
        }
        
        public int QueueVersion {
            get { return IntArg2; }
            set { IntArg2 = value; }
        }
        
        /// <summary>
        /// The JsonObject is placed into the message as given, not serialized separately.
        /// </summary>
        public JsonObject PlayerState {
            get { return GetJsonData <JsonObject> ("PlayerState"); }
            set { SetJsonData ("PlayerState", value); }
        }
    }
}
