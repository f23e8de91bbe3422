/*
 * Internal message with type INTERNAL_TYPE_OFFSET + 5. It gets a fresh Id and carries a submission
 * Guid stored as a string.
 */
using System;

namespace Syroza.Selbevio.Ipc.Messages
{
    public class SubmitLogMessage : InternalMessage
    {
        internal static readonly int InternalType = InternalMessage.INTERNAL_TYPE_OFFSET + 5;
        
        public SubmitLogMessage (string sender) : base (sender)
        {
            Id = GenerateId ();
            // Writing Guid.Empty up front means the getter always finds a string; new Guid would
            // throw on a missing value.
            SubmissionId = Guid.Empty;
        }
        
        public override int Type { get { return InternalType; } }
        
        public Guid SubmissionId {
            get { return new Guid (GetJsonData <string> ("SubmissionId")); }
            set { SetJsonData ("SubmissionId", value.ToString ()); }
        }
    }
}
