// Stand-in of the Android platform: android.os.Bundle, a map of keyed values. A typed read of a
// missing key, or of a value of another type, gives the default (a device logs the mismatch).
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/Bundle", DoNotGenerateAcw=true)]
	public sealed class Bundle : Java.Lang.Object {

		readonly Dictionary<string, object> map;

		public Bundle ()
		{
			map = new Dictionary<string, object> ();
		}

		public Bundle (Bundle b)
		{
			map = new Dictionary<string, object> (b.map);
		}

		public bool ContainsKey (string key)
		{
			return map.ContainsKey (key);
		}

		public ICollection<string> KeySet ()
		{
			// A copy, so removing from it leaves the bundle unchanged, unlike Android's keySet,
			// which is a view of the bundle.
			return new List<string> (map.Keys);
		}

		public Java.Lang.Object Get (string key)
		{
			object value;
			map.TryGetValue (key, out value);
			// A value put as a primitive, a string or an array is kept unboxed here, so Get gives
			// null for it, where the bindings return it as a Java object.
			return value as Java.Lang.Object;
		}

		T Get<T> (string key, T defaultValue)
		{
			object value;
			return map.TryGetValue (key, out value) && value is T ? (T) value : defaultValue;
		}

		// The value as it is kept, for a parcel to another process.
		internal object GetValue (string key)
		{
			object value;
			map.TryGetValue (key, out value);
			return value;
		}

		internal void Put (string key, object value)
		{
			map [key] = value;
		}

		public bool GetBoolean (string key)
		{
			return Get (key, false);
		}

		public bool GetBoolean (string key, bool defaultValue)
		{
			return Get (key, defaultValue);
		}

		public int GetInt (string key)
		{
			return Get (key, 0);
		}

		public int GetInt (string key, int defaultValue)
		{
			return Get (key, defaultValue);
		}

		public long GetLong (string key)
		{
			return Get (key, 0L);
		}

		public string GetString (string key)
		{
			return Get<string> (key, null);
		}

		public int[] GetIntArray (string key)
		{
			return Get<int[]> (key, null);
		}

		public byte[] GetByteArray (string key)
		{
			return Get<byte[]> (key, null);
		}

		public void PutIntArray (string key, int[] value)
		{
			map [key] = value;
		}

		public void PutByteArray (string key, byte[] value)
		{
			map [key] = value;
		}

		public void PutBoolean (string key, bool value)
		{
			map [key] = value;
		}

		public void PutInt (string key, int value)
		{
			map [key] = value;
		}

		public void PutLong (string key, long value)
		{
			map [key] = value;
		}

		public void PutDouble (string key, double value)
		{
			map [key] = value;
		}

		public void PutString (string key, string value)
		{
			map [key] = value;
		}

		public void PutBundle (string key, Bundle value)
		{
			map [key] = value;
		}
	}
}
