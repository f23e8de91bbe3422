// Stand-in of the Android platform: android.os.Message, a parcel of data sent to a Handler.
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/Message", DoNotGenerateAcw=true)]
	public sealed class Message : Java.Lang.Object {

		Bundle data;

		public int What;
		public int Arg1;
		public int Arg2;
		public Messenger ReplyTo;

		public static Message Obtain ()
		{
			return new Message ();
		}

		public Bundle Data {
			get { return data ?? (data = new Bundle ()); }
			set { data = value; }
		}
	}
}
