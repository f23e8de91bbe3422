/*
 * SQLite journal modes; Delete is zero, so it is the default value of this enum.
 */
namespace Sqlite
{
    using System;

    public enum JournalMode
    {
        Delete   = 0,
        Truncate = 1,
        Persist  = 2,
        Memory   = 3,
        Wal      = 4,
        Off      = 5
    }
}
