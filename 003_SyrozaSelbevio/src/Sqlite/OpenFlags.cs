/*
 * Bit flags for opening a database, with the same values as SQLite's open flags. They combine with
 * bitwise OR, for example ReadWrite | Create gives 0x6.
 */
namespace Sqlite
{
    using System;

    [Flags()]
    public enum OpenFlags
    {
        None = 0,

        ReadOnly  = 0x00000001,
        ReadWrite = 0x00000002,
        Create    = 0x00000004,

        Uri = 0x00000040,

        NoMutex   = 0x00008000,
        FullMutex = 0x00010000,

        SharedCache  = 0x00020000,
        PrivateCache = 0x00040000
    }
}
