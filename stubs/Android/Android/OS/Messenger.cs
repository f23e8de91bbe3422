// Stand-in of the Android platform: android.os.Messenger, a handler reachable through a binder.
// Everything runs in one process here, so Send hands the message to the binder's handler directly.
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/Messenger", DoNotGenerateAcw=true)]
	public sealed class Messenger : Java.Lang.Object {

		readonly IBinder binder;

		public Messenger (Handler target)
		{
			binder = new MessengerBinder (target);
		}

		public Messenger (IBinder target)
		{
			binder = target;
		}

		public IBinder Binder {
			get { return binder; }
		}

		public void Send (Message message)
		{
			var messenger_binder = binder as MessengerBinder;
			if (messenger_binder == null)
				throw new Java.Lang.RuntimeException ("not a Messenger binder");
			messenger_binder.Target.SendMessage (message);
		}

		sealed class MessengerBinder : Binder {
			public readonly Handler Target;

			public MessengerBinder (Handler target)
			{
				Target = target;
			}
		}
	}
}
