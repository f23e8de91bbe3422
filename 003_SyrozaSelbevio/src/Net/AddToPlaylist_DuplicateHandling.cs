/*
 * How adding to a playlist handles duplicates; Ignore is 0 and the default.
 */
namespace Syroza.Selbevio.Net {
    public enum AddToPlaylist_DuplicateHandling {
        Ignore,
        Allow,
        Error
    }
}
