using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// Internal type 2 above the offset; a bus sends it when its monitor stops.
    /// </summary>
    public sealed class GoodbyeMessage : InternalMessage
    {
        internal static readonly int InternalType = InternalMessage.INTERNAL_TYPE_OFFSET + 2;

        public GoodbyeMessage (string sender) : base (sender) {}

        public override int Type { get { return InternalType; } }
    }
}
