/*
 * Message with no payload, identified only by the RefreshPlayerState type id and its sender.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class RefreshPlayerStateMessage : Message
    {
        public RefreshPlayerStateMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.RefreshPlayerState; } }
    }
}
