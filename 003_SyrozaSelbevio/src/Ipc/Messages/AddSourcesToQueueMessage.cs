namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// Only SourceKeys, inherited; the keys are appended to the queue.
    /// </summary>
    public class AddSourcesToQueueMessage : ModifyQueueMessage
    {
        public AddSourcesToQueueMessage (string sender) : base (sender) {}

        public override int Type { get { return ( int ) MessageType.AddSourcesToQueue; } }
    }
}
