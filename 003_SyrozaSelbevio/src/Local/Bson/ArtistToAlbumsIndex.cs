/*
 * An index that updates only for Album models. It maps the key returned by the filter to an
 * IndexEntry.
 */
using System;
using System.Collections.Generic;

using Hyena;
using Syroza.Data;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.Local.Bson
{
    public class ArtistToAlbumsIndex : MetadataIndex<Source>
    {
        /// <summary>
        /// Passes null dependencies to the base.
        /// </summary>
        public ArtistToAlbumsIndex (string name, Func<Source, IndexEntry> filter)
            : this(name, null, filter) {}

        public ArtistToAlbumsIndex (string name, IEnumerable<MetadataIndex> dependencies, Func<Source, IndexEntry> filter)
            : base(name, dependencies, filter) {}

        public override void Update (ObjectModel model)
        {
            if (model is Album) {
                IndexEntry indexEntry = filter (model);

                // An entry with no mapped entries removes its key and returns without raising
                // OnChanged.
                if (indexEntry.MappedEntries == null || indexEntry.MappedEntries.Count == 0) {
                    RemoveKey (indexEntry.Key);
                    return;
                } else if (indexEntry.Equals (IndexEntry.Empty)) {
                    // An entry equal to IndexEntry.Empty must carry a non-empty Key, otherwise an
                    // exception is thrown. Its old value is removed before being stored again.
                    if (indexEntry.Key == ObjectKey.Empty) {
                        throw new Exception ("ArtistToAlbumIndex requires filter to return an entry.Key");
                    }
                    RemoveKey (indexEntry.Key);
                }
                // Stores or replaces the entry and then notifies listeners.
                this[indexEntry.Key] = indexEntry;
                OnChanged ();
            }
        }
    }
}
