/*
 * Opens, closes and queries SQLite connections through P/Invoke. Open checks both the open result
 * and the switch to extended result codes, so callers get Result values that may carry extended
 * codes.
 */
using System;
using System.Runtime.InteropServices;

namespace Sqlite
{
	public class DllImportConnection : IConnection
	{
		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern IntPtr sqlite3_errmsg(IntPtr sqlite3);

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_extended_result_codes(IntPtr sqlite3, int onoff);

		/// <summary>
		/// On Amazon devices the native helper decodes the message; elsewhere it is read as an ANSI
		/// string.
		/// </summary>
		public string ErrorMessage(IntPtr sqlite3)
		{
			if (AmazonVerifier.IsAmazon)
				return Platform.Native.Marshal.PtrToString(sqlite3_errmsg(sqlite3));
			return Marshal.PtrToStringAnsi(sqlite3_errmsg(sqlite3));
		}



		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_open_v2(IntPtr filename, out IntPtr db, OpenFlags flags, IntPtr zVfs);

		public IntPtr Open(string filename, OpenFlags flags)
		{
			IntPtr handle, filenameHandle = IntPtr.Zero;
			try
			{
				filenameHandle = Platform.Native.Marshal.StringToHeap(filename);

				var r = sqlite3_open_v2(filenameHandle, out handle, flags, IntPtr.Zero);

				Platform.Native.AssertOk(r);

				// With extended codes on, later results can carry more than the base code;
				// ToBaseResult reduces them.
				Platform.Native.AssertOk(sqlite3_extended_result_codes(handle, 1));

				return handle;
			}
			finally
			{
				if (filenameHandle != IntPtr.Zero)
					Platform.FreeHeap(filenameHandle);
			}
		}

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_close(IntPtr handle);

		public void Close(IntPtr sqliteHandle)
		{
			var r = sqlite3_close(sqliteHandle);
			Platform.Native.AssertOk(sqliteHandle, r);
		}

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern int sqlite3_changes(IntPtr sqlite3);

		public int Changes(IntPtr sqlite3) {
			return sqlite3_changes(sqlite3);
		}

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_busy_timeout(IntPtr sqlite3, int ms);

		public void SetBusyTimeout(IntPtr sqlite3, TimeSpan timeout) {
			// The timeout is truncated to whole milliseconds, so 1.5 seconds becomes 1500.
			var r = sqlite3_busy_timeout(sqlite3, (int)timeout.TotalMilliseconds);
			Platform.Native.AssertOk(r);
		}


	}
}
