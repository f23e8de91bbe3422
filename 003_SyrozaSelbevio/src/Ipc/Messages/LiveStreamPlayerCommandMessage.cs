/*
 * Master-taking message that carries a PlayerCommand in IntArg1 and an integer argument in
 * IntArg2, the same layout as PlayerCommandMessage but with its own Type id.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class LiveStreamPlayerCommandMessage : TakeOverMasterMessage
    {
        public LiveStreamPlayerCommandMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.LiveStreamPlayerCommandMessage; } }

        public PlayerCommand Command {
            get { return ( PlayerCommand ) IntArg1; }
            set { IntArg1 = ( int ) value; }
        }
        
        public int Value {
            get { return IntArg2; }
            set { IntArg2 = value; }
        }
    }
}
