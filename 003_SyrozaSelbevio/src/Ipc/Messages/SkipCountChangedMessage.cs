/*
 * Message that carries a skip count in IntArg1; IntArg2 and the JSON hold nothing extra.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class SkipCountChangedMessage : Message
    {
        public SkipCountChangedMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.SkipCountChanged; } }
        
        public int SkipCount {
            get { return IntArg1; }
            set { IntArg1 = value; }
        }
    }
}
