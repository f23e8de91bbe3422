/*
 * Contract for a message bus: Send and SendIfRunning take one or more messages, and incoming
 * batches arrive through MessagesAvailable.
 */
using System;
using Syroza.Selbevio.Ipc.Messages;

namespace Syroza.Selbevio.Ipc
{
    public interface IMessageBus
    {
        event EventHandler<MessagesAvailableEventArgs> MessagesAvailable;

        void Send (params Message [] messages);
        void SendIfRunning (params Message [] messages);
        bool IsConnected { get; set; }
    }
}
