/*
 * Master-taking message that carries a PlayerCommand in IntArg1 and an integer argument in
 * IntArg2.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class PlayerCommandMessage : TakeOverMasterMessage
    {   
        public PlayerCommandMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.PlayerCommand; } }
        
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
