/*
 * Message with no payload, identified only by the PlayerWidgetRefresh type id and its sender.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public sealed class PlayerWidgetRefreshMessage : Message
    {
        public PlayerWidgetRefreshMessage (string sender) : base (sender) {}
        
        public override int Type { get { return ( int ) MessageType.PlayerWidgetRefresh; } }
    }
}
