using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// Internal type 1 above the offset; a bus sends it when its monitor starts.
    /// </summary>
    public sealed class HelloMessage : InternalMessage
    {
        internal static readonly int InternalType = InternalMessage.INTERNAL_TYPE_OFFSET + 1;

        public HelloMessage (string sender) : base (sender) {}

        public override int Type { get { return InternalType; } }
    }
}
