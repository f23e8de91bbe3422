/*
 * Sorts artists into 28 observable buckets: one keyed by the null character for compilations, one
 * for '#', then one per letter a to z. BuildGroups creates the buckets in the order of the shared
 * labels list, so an index from either GetGroupIndex overload addresses that list directly. Each
 * bucket may carry a predicate that OnFilter applies.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Syroza.Selbevio.Data.Models {

    public class ArtistGroup : ObservableCollection<Artist> {

        const string TAG = "ArtistGroup";
        System.Predicate<Artist> filter;

        /// <summary>
        /// The order is fixed: index 0 is '\0', 1 is '#', and 2 to 27 are 'a' to 'z'; every index
        /// this class returns depends on it.
        /// </summary>
        static System.Collections.Generic.List<char> labels = System.Linq.Enumerable.ToList<char>(
            System.Linq.Enumerable.Concat(new char [] {
                '\0', '#'
            }, System.Linq.Enumerable.Select(System.Linq.Enumerable.Range ((int)'a', 26), delegate (int ch) { return (char) ch; })));

        public ArtistGroup (char letter, System.Predicate <Artist> filter = null)
        {
            Title = letter;
            this.filter = filter;
        }

        public char Title { get; set; }

        public string DisplayTitle {
            get { return Title.ToString ().ToUpperInvariant (); }
        }

        public bool HasItems { get { return Count > 0; } }

        public bool OnFilter (Artist artist)
        {
            // With no predicate, every artist passes.
            return filter == null || filter (artist);
        }

        public static System.Collections.Generic.List <ArtistGroup> BuildGroups (System.Predicate <Artist> filter = null)
        {
            return new System.Collections.Generic.List<ArtistGroup> (
                from label in labels
                select new ArtistGroup (label, filter));
        }

        public static int GetGroupIndex (Artist artist)
        {
            // An empty SortableName falls under '#' unless the artist is a compilation.
            // Letters are lowercased, so "Beck" maps to index 3.
            char l = string.IsNullOrEmpty (artist.SortableName) ? '\0' : System.Char.ToLowerInvariant (artist.SortableName [0]);

            if (artist.IsCompilationArtist) {
                return labels.IndexOf ((char) 0);
            } else if (string.IsNullOrEmpty (artist.ArtistName) || l < 'a' || l > 'z') {
                return labels.IndexOf ('#');
            } else {
                return labels.IndexOf (l);
            }
        }

        public static int GetGroupIndex (ArtistGroup group)
        {
            // A title outside labels gives -1, which is logged and returned for the caller to
            // skip.
            int ret = labels.IndexOf (group.Title);
            if (ret == -1) {
                Hyena.Log.Warning (TAG, "Illegal group title '{0}', skipping group.", group.Title);
            }
            return ret;
        }
    }
}
