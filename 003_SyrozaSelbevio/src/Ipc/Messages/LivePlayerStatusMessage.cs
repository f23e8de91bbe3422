/*
 * Bus message that carries a player status, stored as an integer in IntArg2 and cast back to
 * PlayerStatus on read; IntArg1 is not used.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class LivePlayerStatusMessage : Message
    {
        public LivePlayerStatusMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.LivePlayerStatusMessage; } }
        
        public Syroza.Selbevio.Player.PlayerStatus CurrentStatus {
            get { return ( Syroza.Selbevio.Player.PlayerStatus ) IntArg2; }
            set { IntArg2 = ( int ) value; }
        }
    }
}
