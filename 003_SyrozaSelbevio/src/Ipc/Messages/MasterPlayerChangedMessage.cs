/*
 * Message announcing a change of master player: MasterStatus goes in IntArg1 and service
 * accessibility in IntArg2 as 0 or 1.
 */
using System;

using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class MasterPlayerChangedMessage : Message
    {
        public MasterPlayerChangedMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.MasterPlayerChanged; } }
        
        public MasterStatus MasterStatus {
            get { return ( MasterStatus ) IntArg1; }
            set { IntArg1 = ( int ) value; }
        }
        
        public bool IsSelbevioServiceAccessible {
            // Any nonzero IntArg2 reads as true, so a value of 5 means accessible.
            get { return IntArg2 == 0 ? false : true; }
            set { IntArg2 = value ? 1 : 0; }
        }
    }
}
