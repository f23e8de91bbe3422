/*
 * Init pairs a destination and a source database into a backup handle, Step copies nPage pages at
 * a time, and Finish ends the backup.
 */
namespace Sqlite
{
    using System;

    public interface IBackup
    {
        IntPtr Init(IntPtr destinationDbHandle, string destName, IntPtr sourceDbHandle, string srcName);
        Result Step(IntPtr dbHandle, int nPage);
        Result Finish(IntPtr dbHandle);
    }
}
