/*
 * Opens and closes native database handles. Changes, ErrorMessage and SetBusyTimeout each act on
 * an open handle.
 */
namespace Sqlite
{
    using System;

    public interface IConnection
    {
        string ErrorMessage(IntPtr dbHandle);

        IntPtr Open(string filename, OpenFlags flags);
        void Close(IntPtr dbHandle);
        int Changes(IntPtr dbHandle);

        void SetBusyTimeout(IntPtr dbHandle, TimeSpan timeout);
    }
}
