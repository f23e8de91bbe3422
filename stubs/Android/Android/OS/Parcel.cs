// Stand-in of the Android platform: android.os.Parcel, the values of one call or reply, read back in
// the order they were written.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/Parcel", DoNotGenerateAcw=true)]
	public sealed class Parcel : Java.Lang.Object {

		readonly List<object> values = new List<object> ();
		int position;

		Parcel ()
		{
		}

		public static Parcel Obtain ()
		{
			return new Parcel ();
		}

		public void Recycle ()
		{
			values.Clear ();
			position = 0;
		}

		public void SetDataPosition (int pos)
		{
			position = pos;
		}

		void Write (object value)
		{
			if (position < values.Count)
				values [position] = value;
			else
				values.Add (value);
			position++;
		}

		T Read<T> ()
		{
			if (position >= values.Count)
				return default (T);
			return (T) values [position++];
		}

		public void WriteInt (int val)
		{
			Write (val);
		}

		public int ReadInt ()
		{
			return Read<int> ();
		}

		public void WriteString (string val)
		{
			Write (val);
		}

		public string ReadString ()
		{
			return Read<string> ();
		}

		public void WriteInterfaceToken (string interfaceName)
		{
			WriteString (interfaceName);
		}

		public void EnforceInterface (string interfaceName)
		{
			if (ReadString () != interfaceName)
				throw new Java.Lang.SecurityException ("Binder invocation to an incorrect interface");
		}

		public void WriteNoException ()
		{
			WriteInt (0);
		}

		// A reply that carries an exception holds its code and message.
		public void ReadException ()
		{
			int code = ReadInt ();
			if (code != 0)
				throw new Java.Lang.RuntimeException (ReadString ());
		}
	}
}
