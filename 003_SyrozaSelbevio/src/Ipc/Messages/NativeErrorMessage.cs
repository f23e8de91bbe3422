/*
 * Error message identified by the NativeError type id; all of its data comes from ErrorMessage.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class NativeErrorMessage : ErrorMessage
    {
        public NativeErrorMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.NativeError; } }
    }
}
