/*
 * Returns the native SQLite version number and version string, decoding the string with the
 * platform helper on Amazon devices and as ANSI elsewhere.
 */
using System;
using System.Runtime.InteropServices;

namespace Sqlite
{
	public class DllImportCore : ICore
	{
		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern int sqlite3_libversion_number();

		[DllImport(Platform.SqliteLib, CallingConvention=Platform.CallConvention)]
		static extern IntPtr sqlite3_libversion();

		public int VersionNumber {
			get { return sqlite3_libversion_number(); }
		}

		public string Version {
			get {
				if (AmazonVerifier.IsAmazon)
					return Platform.Native.Marshal.PtrToString(sqlite3_libversion());
				return Marshal.PtrToStringAnsi(sqlite3_libversion());
			}
		}
	}
}
