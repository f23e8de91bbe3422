/*
 * A value type that ties one object key and an optional sort name to an ordered list of the index
 * entries it maps to. The static factories build the two shapes the indexes store: a single target
 * (MapToOne, MapToSelf) or a list of targets (MapToMany). Forms that take a model take the outer
 * key from the model's ObjectKey and the sort name from GetSortName. Forms that take a bare key
 * leave the outer sort name null. Mapped target entries normally carry only a key and sometimes a
 * sort name, with no list of their own.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Hyena;
using Hyena.Json;

using Syroza.Selbevio.Data;
using Syroza.Data;


namespace Syroza.Selbevio.Local.Bson {
	public struct IndexEntry {
		/// <summary>
		/// The all-default value. MetadataIndex.Update and ReadIndex compare results against it to
		/// mean there is nothing to store.
		/// </summary>
		public static readonly IndexEntry Empty = default (IndexEntry);

		ObjectKey key;
		public ObjectKey Key {
			get { return key; }
			set { key = value; }
		}

		string sort_name;
		public string SortName {
			get { return sort_name; }
			set { sort_name = value; }
		}

		public override string ToString ()
		{
			return "{IndexEntry key:" + (mapped_entries != null ? FirstMappedKey.ToString () : "null") + "}";
		}

		/// <summary>
		/// Null on Empty and on the target entries the factories create. Only the outer entry of a
		/// mapping owns a list.
		/// </summary>
		LinkedList<IndexEntry> mapped_entries;
		public LinkedList<IndexEntry> MappedEntries {
			get { return mapped_entries; }
			set { mapped_entries = value; }
		}

		/// <summary>
		/// Enumerable.First throws when MappedEntries is null or empty, so this needs at least one
		/// mapped entry.
		/// </summary>
		public IndexEntry FirstMappedEntry {
			get { return MappedEntries.First (); }
		}

		public ObjectKey FirstMappedKey {
			get { return FirstMappedEntry.Key; }
		}

		/// <summary>
		/// Sources sort by SortableName; every other model sorts by its plain Name.
		/// </summary>
		static string GetSortName (ObjectModel model)
		{
			if (model is Source) {
				return ((Source) model).SortableName;
			} else {
				return model.Name;
			}
		}

		public static IndexEntry MapToSelf (ObjectModel model)
		{
			return MapToOne (model, model.ObjectKey);
		}

		/// <summary>
		/// sortName belongs to the target entry; the outer entry still gets the model's own sort
		/// name.
		/// </summary>
		public static IndexEntry MapToOne (ObjectModel model, ObjectKey key, string sortName = null)
		{
			return MapToOne (model, new IndexEntry { Key = key, SortName = sortName });
		}

		public static IndexEntry MapToOne (ObjectModel model, IndexEntry mapTo)
		{
			var mapped_entries = new LinkedList<IndexEntry> ();
			mapped_entries.AddLast (mapTo);
			return new IndexEntry {
				Key = model.ObjectKey,
				SortName = GetSortName (model),
				MappedEntries = mapped_entries
			};
		}

		/// <summary>
		/// Unlike the model-based overloads, the outer entry gets no sort name here, only the
		/// target does.
		/// </summary>
		public static IndexEntry MapToOne (ObjectKey fromKey, ObjectKey toKey, string toSortName = null)
		{
			return MapToOne (fromKey, new IndexEntry { Key = toKey, SortName = toSortName });
		}

		public static IndexEntry MapToOne (ObjectKey fromKey, IndexEntry mapTo)
		{
			var mapped_entries = new LinkedList<IndexEntry> ();
			mapped_entries.AddLast (mapTo);
			return new IndexEntry {
				Key = fromKey,
				MappedEntries = mapped_entries
			};
		}

		public static IndexEntry MapToMany (ObjectModel model, IEnumerable<IndexEntry> mappedEntries)
		{
			return new IndexEntry {
				Key = model.ObjectKey,
				SortName = GetSortName (model),
				MappedEntries = new LinkedList<IndexEntry> (mappedEntries)
			};
		}

		/// <summary>
		/// Each target entry carries only its key, with no sort name and no list of its own.
		/// </summary>
		public static IndexEntry MapToMany (ObjectModel model, IEnumerable<ObjectKey> mappedKeys)
		{
			return MapToMany (model, mappedKeys.Select (key => new IndexEntry { Key = key }));
		}

		public static IndexEntry MapToMany (ObjectKey fromKey, IEnumerable<IndexEntry> mappedEntries)
		{
			return new IndexEntry {
				Key = fromKey,
				MappedEntries = new LinkedList<IndexEntry> (mappedEntries)
			};
		}

		public static IndexEntry MapToMany (ObjectKey fromKey, IEnumerable<ObjectKey> mappedKeys)
		{
			return MapToMany (fromKey, mappedKeys.Select (key => new IndexEntry { Key = key }));
		}
	}
}
