/*
 * Bit flags for what a source can do and its current state. Values combine with bitwise OR; for
 * example, CanStream | IsExplicit is 1 + 8 = 9.
 */
namespace Syroza.Selbevio.Data
{
    using System;

    [Flags]
    public enum  SourceStatus
    {
        None            = 0,
        CanStream       = 1 << 0,
        CanSample       = 1 << 1,
        CanTether       = 1 << 2,
        IsExplicit      = 1 << 3,
        IsClean         = 1 << 4,
        IsSyncing       = 1 << 5,
        IsPlaying       = 1 << 6,
        IsInCollection  = 1 << 7,
        IsSetAvailableOffline = 1 << 8,
        IsOfflinePlayable = 1 << 9,
    }
}
