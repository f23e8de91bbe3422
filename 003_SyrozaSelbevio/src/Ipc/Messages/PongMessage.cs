/*
 * Internal message with type INTERNAL_TYPE_OFFSET + 4 that answers a PingMessage by carrying the
 * same Id.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class PongMessage : InternalMessage
    {   
        internal static readonly int InternalType = InternalMessage.INTERNAL_TYPE_OFFSET + 4;
        
        public PongMessage (string sender) : base (sender) {}
        
        /// <summary>
        /// Copying the ping's Id lets the receiver match this reply to its ping.
        /// </summary>
        public PongMessage (string sender, PingMessage message) : base (sender)
        {
            Id = message.Id;
        }
        
        public override int Type { get { return InternalType; } }
    }
}
