/*
 * Master-taking message that asks for the queue item at the index held in IntArg1 to be loaded.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class SourceLoadFromQueueRequestMessage : TakeOverMasterMessage
    {        
        public SourceLoadFromQueueRequestMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.SourceLoadFromQueueRequest; } }
        
        public int ItemIndex {
            get { return IntArg1; }
            set { IntArg1 = value; }
        }
    }
}
