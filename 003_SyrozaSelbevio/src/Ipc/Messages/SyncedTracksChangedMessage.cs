/*
 * Message with no payload, identified only by the SyncedTracksChanged type id and its sender.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class SyncedTracksChangedMessage : Message
    {
        public SyncedTracksChangedMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.SyncedTracksChanged; } }
    }
}
