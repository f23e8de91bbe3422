/*
 * Holds one collection entry: the key of the object it refers to, when it was added, an optional
 * sort position, a version number and a readable ToString.
 */
using System;
using Syroza.Data;

namespace Syroza.Selbevio.Local
{
    public struct CollectionEntry
    {
        public ObjectKey ObjectKey { get; set; }
        public DateTime  DateTimeAdded { get; set; }
        public int? SortId { get; set; }
        public int Version { get; set; }

        public override string ToString ()
        {
            return String.Format ("[CollectionEntry: ObjectKey={0}, DateTimeAdded={1}, SortId={2}, Version={3}]", ObjectKey, DateTimeAdded, SortId, Version);
        }
    }
}
