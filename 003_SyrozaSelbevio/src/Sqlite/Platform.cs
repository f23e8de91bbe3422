/*
 * Holds the shared P/Invoke settings (native library name and calling convention), a lazily
 * created Android native helper, and the heap free routine that the bind and open wrappers use for
 * native copies.
 */
using System;
using System.Runtime.InteropServices;

namespace Sqlite
{
	static class Platform
	{
		public const string SqliteLib = "libsqlite3.so.0";

		public const CallingConvention CallConvention = CallingConvention.StdCall;

		/// <summary>
		/// Lazy defers creating the helper until first use and makes the creation thread-safe by
		/// default.
		/// </summary>
		static Lazy<INative> native = new Lazy<INative>(GetNative);

		public static INative Native {
		    get { return native.Value; }
		}

	    static INative GetNative()
	    {
            return new SqliteNativeAndroid();
	    }

        public static void FreeHeap(IntPtr memory) {
            Marshal.FreeHGlobal(memory);
        }        
	}
}
