/*
 * Packs two player flags into the base message's integer slots, so the status travels without any
 * JSON.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// IsPlaying in IntArg1 and IsAdPlaying in IntArg2, each 0 or 1.
    /// </summary>
    public sealed class AdPlayerStatusMessage : Message
    {
        public AdPlayerStatusMessage (string sender) : base (sender) {}

        public override int Type { get { return ( int ) MessageType.AdPlayerStatusMessage; } }

        public bool IsPlaying {
            // Any nonzero IntArg1 reads as true, though the setter writes only 0 or 1.
            get { return IntArg1 != 0; }
            set { IntArg1 = value ? 1 : 0; }
        }

        public bool IsAdPlaying {
            get { return IntArg2 != 0; }
            set { IntArg2 = value ? 1 : 0; }
        }
    }
}
