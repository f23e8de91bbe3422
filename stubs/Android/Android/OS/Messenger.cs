// Stand-in of the Android platform: android.os.Messenger, a handler reachable through a binder. A
// Messenger of this process hands the message to its handler; one whose binder is another process's
// (see ProcessChannel) sends it there, where that process's handler gets it on its looper.
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/Messenger", DoNotGenerateAcw=true)]
	public sealed class Messenger : Java.Lang.Object {

		readonly IBinder binder;

		public Messenger (Handler target)
		{
			binder = new MessengerBinder (target, this);
		}

		public Messenger (IBinder target)
		{
			binder = target;
		}

		public IBinder Binder {
			get { return binder; }
		}

		// The one Messenger of a binder, so that a ReplyTo that comes back is the same object.
		internal static Messenger For (IBinder binder)
		{
			var local = binder as MessengerBinder;
			if (local != null)
				return local.Owner;
			var remote = binder as ProcessChannel.RemoteBinder;
			if (remote == null)
				return binder == null ? null : new Messenger (binder);
			lock (remote)
				return remote.Messenger ?? (remote.Messenger = new Messenger (binder));
		}

		public void Send (Message message)
		{
			var remote = binder as ProcessChannel.RemoteBinder;
			if (remote != null) {
				remote.Channel.SendMessage (remote, message);
				return;
			}
			var messenger_binder = binder as MessengerBinder;
			if (messenger_binder == null)
				throw new Java.Lang.RuntimeException ("not a Messenger binder");
			messenger_binder.Target.SendMessage (message);
		}

		sealed class MessengerBinder : Binder {
			public readonly Handler Target;
			public readonly Messenger Owner;

			public MessengerBinder (Handler target, Messenger owner)
			{
				Target = target;
				Owner = owner;
			}
		}
	}
}
