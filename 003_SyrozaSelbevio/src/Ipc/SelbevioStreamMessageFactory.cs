/*
 * A stream factory that passes itself to MessageTypes.Register when constructed.
 */
using Syroza.Selbevio.Ipc.Messages;

namespace Syroza.Selbevio.Ipc {
	public class SelbevioStreamMessageFactory : StreamMessageFactory {
		public SelbevioStreamMessageFactory ()
		{
			MessageTypes.Register (this);
		}
	}
}
