/*
 * Mirrors SQLite's fundamental column datatype codes, with None as zero for no type.
 */
namespace Sqlite
{
    public enum ColumnType
    {
        None    = 0,
        Integer = 1,
        Float   = 2,
        Text    = 3,
        Blob    = 4,
        Null    = 5
    }
}
