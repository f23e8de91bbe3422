/*
 * Lock modes for beginning a transaction; Deferred is zero, so it is the default.
 */
namespace Sqlite
{
    public enum TransactionType
    {
        Deferred = 0,
        Immediate,
        Exclusive
    }
}
