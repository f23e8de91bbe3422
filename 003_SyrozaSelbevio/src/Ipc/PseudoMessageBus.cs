using System;

using Hyena;
using Syroza.Selbevio.Ipc.Messages;

namespace Syroza.Selbevio.Ipc {
	public class PseudoMessageBus : IMessageBus {
		private const string TAG = "PseudoMessageBus";

		public PseudoMessageBus ()
		{
		}

		public event EventHandler<MessagesAvailableEventArgs> MessagesAvailable;

		public bool IsConnected {
			get { return true; }
			// Assignments are ignored.
			set {}
		}

		public void SendIfRunning (params Message [] messages)
		{
			Send (messages);
		}

		public void Send (params Message [] messages)
		{
			// The handler is passed to ThreadAssist.ProxyToMainIfNotNull. Any exception it throws
			// is logged and not rethrown to the sender.
			ThreadAssist.ProxyToMainIfNotNull<EventHandler<MessagesAvailableEventArgs>> (MessagesAvailable, handler => {
				try {
					handler (this, new MessagesAvailableEventArgs (messages));
				} catch (Exception e) {
					Log.Error (TAG, e, "Exception sending message");
				}
			});
		}
	}
}
