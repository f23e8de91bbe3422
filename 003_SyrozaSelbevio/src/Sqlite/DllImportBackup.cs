/*
 * Wraps SQLite's online backup calls (init, step, finish) through P/Invoke, copying both database
 * name strings to native heap memory only for the duration of the init call.
 */
using System;
using System.Runtime.InteropServices;

namespace Sqlite
{
	class DllImportBackup : IBackup
	{
		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern IntPtr sqlite3_backup_init (
					IntPtr destHandle, IntPtr destName,
					IntPtr srcHandle, IntPtr srcName);

		public IntPtr Init(IntPtr destHandle, string destName, IntPtr srcHandle, string srcName)
		{
			// Handles start at zero so the finally block frees only what was allocated; if the
			// second copy throws, only the first is released.
			var srcNameMemHandle = IntPtr.Zero;
			var destNameMemHandle = IntPtr.Zero;
			try
			{
				destNameMemHandle = Platform.Native.Marshal.StringToHeap(destName);
				srcNameMemHandle = Platform.Native.Marshal.StringToHeap(srcName);

				return sqlite3_backup_init(destHandle, destNameMemHandle, srcHandle, srcNameMemHandle);
			}
			finally {
				if (destNameMemHandle != IntPtr.Zero)
					Platform.FreeHeap(destNameMemHandle);
				if (srcNameMemHandle != IntPtr.Zero)
					Platform.FreeHeap(srcNameMemHandle);
			}
		}


		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_backup_step(IntPtr backup, int nPage);

		/// <summary>
		/// Copies up to nPage pages per call; in SQLite a negative count copies all remaining
		/// pages.
		/// </summary>
		public Result Step(IntPtr backup, int nPage)
		{
			return sqlite3_backup_step(backup, nPage);
		}


		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern Result sqlite3_backup_finish(IntPtr backup);

		public Result Finish(IntPtr backup)
		{
			return sqlite3_backup_finish(backup);
		}
	}
}
