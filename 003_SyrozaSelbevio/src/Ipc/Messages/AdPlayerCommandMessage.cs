using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// Command in IntArg1, for the ad player only.
    /// </summary>
    public sealed class AdPlayerCommandMessage : Message
    {
        public AdPlayerCommandMessage (string sender) : base (sender) {}

        public override int Type { get { return ( int ) MessageType.AdPlayerCommandMessage; } }

        public PlayerCommand Command {
            get { return ( PlayerCommand ) IntArg1; }
            set { IntArg1 = ( int ) value; }
        }
    }
}
