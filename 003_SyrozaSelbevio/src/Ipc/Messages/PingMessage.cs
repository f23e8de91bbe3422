/*
 * Internal message with type INTERNAL_TYPE_OFFSET + 3. It receives a fresh Id on construction, and
 * PongMessage copies that Id to answer it.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class PingMessage : InternalMessage
    {   
        internal static readonly int InternalType = InternalMessage.INTERNAL_TYPE_OFFSET + 3;
        
        public PingMessage (string sender) : base (sender)
        {
            Id = GenerateId ();
        }
        
        public override int Type { get { return InternalType; } }
    }
}
