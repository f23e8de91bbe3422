using System;
using System.Threading;

namespace Syroza.Selbevio.Ipc.Messages
{
    /// <summary>
    /// Base of the bus's own messages; their type ids start at INTERNAL_TYPE_OFFSET, above every
    /// id a caller may register. Id travels in IntArg1.
    /// </summary>
    public abstract class InternalMessage : Message
    {
        public const int INTERNAL_TYPE_OFFSET = 1000;

        static int last_id;

        public InternalMessage (string sender) : base (sender) {}

        public int Id {
            get { return IntArg1; }
            protected set { IntArg1 = value; }
        }

        protected static int GenerateId ()
        {
            return Interlocked.Increment (ref last_id);
        }
    }
}
