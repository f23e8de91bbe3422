/*
 * Reports a player status change, with the previous status in IntArg1 and the current status in
 * IntArg2, both stored as integers.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class PlayerStatusMessage : Message
    {
        public PlayerStatusMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.PlayerStatus; } }
        
        public Player.PlayerStatus CurrentStatus {
            get { return ( Player.PlayerStatus ) IntArg2; }
            set { IntArg2 = ( int ) value; }
        }

        public Player.PlayerStatus PreviousStatus {
            get { return ( Player.PlayerStatus ) IntArg1; }
            set { IntArg1 = ( int ) value; }
        }
    }
}
