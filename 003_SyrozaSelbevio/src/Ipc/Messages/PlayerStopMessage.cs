/*
 * Message with no payload that carries only its sender and the PlayerStop type id.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class PlayerStopMessage : Message
    {
        public PlayerStopMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.PlayerStop; } }
    }
}
