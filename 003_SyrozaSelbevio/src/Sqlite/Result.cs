/*
 * Result codes with the same values as SQLite's: primary codes 0 to 26, Row and Done from
 * stepping, and extended codes that keep their primary code in the low byte.
 */
namespace Sqlite
{
    using System;

    public enum Result
    {
        /// <summary>
        /// Ok is zero, so a default Result reads as success.
        /// </summary>
        Ok         =  0,
        Error      =  1,
        Internal   =  2,
        Perm       =  3,
        Abort      =  4,
        Busy       =  5,
        Locked     =  6,
        NoMem      =  7,
        ReadOnly   =  8,
        Interrupt  =  9,
        IoErr      = 10,
        Corrupt    = 11,
        NotFound   = 12,
        Full       = 13,
        CantOpen   = 14,
        Protocol   = 15,
        Empty      = 16,
        Schema     = 17,
        TooBig     = 18,
        Constraint = 19,
        Mismatch   = 20,
        Misuse     = 21,
        Nolfs      = 22,
        Auth       = 23,
        Format     = 24,
        Range      = 25,
        NotaDb     = 26,

        /// <summary>
        /// Step returns Row while a result row is ready and Done once the statement has finished.
        /// Neither of these is an error.
        /// </summary>
        Row        = 100,
        Done       = 101,

        /// <summary>
        /// Each extended code adds a sub-code shifted left 8 bits to its primary code. For example,
        /// IoErrRead is 10 + (1 &lt;&lt; 8) = 266, and 266 &amp; 0xFF gives back IoErr. A check
        /// against IoErr must therefore mask the low byte first, since IoErrRead != IoErr.
        /// </summary>
        IoErrRead           = (IoErr +  (  1 <<  8)),
        IoErrShortRead      = (IoErr +  (  2 <<  8)),
        IoErrWrite          = (IoErr +  (  3 <<  8)),
        IoErrFsync          = (IoErr +  (  4 <<  8)),
        IoErrDirFsync       = (IoErr +  (  5 <<  8)),
        IoErrTruncate       = (IoErr +  (  6 <<  8)),
        IoErrFstat          = (IoErr +  (  7 <<  8)),
        IoErrUnlock         = (IoErr +  (  8 <<  8)),
        IoErrRdlock         = (IoErr +  (  9 <<  8)),
        IoErrDelete         = (IoErr +  ( 10 <<  8)),
        IoErrBlocked        = (IoErr +  ( 11 <<  8)),
        IoErrNoMem          = (IoErr +  ( 12 <<  8)),
        IoErrAccess         = (IoErr +  ( 13 <<  8)),
        IoErrCheckReservedLock = (IoErr + (14 << 8)),
        IoErrLock           = (IoErr +  ( 15 <<  8)),
        IoErrClose          = (IoErr +  ( 16 <<  8)),
        IoErrDirClose       = (IoErr +  ( 17 <<  8)),
        IoErrShmOpen        = (IoErr +  ( 18 <<  8)),
        IoErrShmSize        = (IoErr +  ( 19 <<  8)),
        IoErrShmLock        = (IoErr +  ( 20 <<  8)),
        IoErrShmMap         = (IoErr +  ( 21 <<  8)),
        IoErrSeek           = (IoErr +  ( 22 <<  8)),

        /// <summary>
        /// Same pattern for the other primary codes: LockedSharedCache is 6 + 256 = 262.
        /// </summary>
        LockedSharedCache   = (Locked + (  1 <<  8)),

        BusyRecovery        = (Busy   + (  1 <<  8)),

        CantOpenNotEmpDir   = (CantOpen + (1 << 8)),
        CantOpenIsDir       = (CantOpen + (2 << 8)),

        CorruptVtab         = (Corrupt + (1 << 8)),

        ReadOnlyRecovery    = (ReadOnly + (1 << 8)),
        ReadOnlyCantLock    = (ReadOnly + (2 << 8)),

        /// <summary>
        /// Uses sub-code 2 with no sub-code 1 listed, so AbortRollback is 4 + 512 = 516.
        /// </summary>
        AbortRollback       = (Abort + (2 << 8))
    }
}
