// Stand-in of the Android platform: java.util.concurrent.atomic.AtomicBoolean.
using System.Threading;

namespace Java.Util.Concurrent.Atomic {

	public class AtomicBoolean : Java.Lang.Object {

		int value;

		public AtomicBoolean (bool initialValue)
		{
			value = initialValue ? 1 : 0;
		}

		public bool Get ()
		{
			return Volatile.Read (ref value) != 0;
		}

		public bool CompareAndSet (bool expectedValue, bool newValue)
		{
			int expected = expectedValue ? 1 : 0;
			return Interlocked.CompareExchange (ref value, newValue ? 1 : 0, expected) == expected;
		}
	}
}
