/*
 * Keeps a dictionary from object key to IndexEntry, filled by running a filter over each model
 * handed to Update. If the filter yields Empty or an entry with no mapped targets, the model's key
 * is removed instead. Clear, RemoveKey and a storing Update raise Changed. The generic subclass
 * only reacts to models of type T. Declared dependencies are recorded as links between
 * DependencyNode objects so that a sorter can order indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Hyena;
using Syroza.Selbevio.Data;
using Syroza.Data;

namespace Syroza.Selbevio.Local.Bson {
	public class MetadataIndex<T> : MetadataIndex where T : ObjectModel {
		public MetadataIndex (string name, Func<T, IndexEntry> filter) : this (name, null, filter) {
		}

		/// <summary>
		/// Wraps the typed filter so that the base class can call it with any model; a model that
		/// is not a T yields Empty.
		/// </summary>
		public MetadataIndex (string name, IEnumerable<MetadataIndex> dependencies, Func<T, IndexEntry> filter) : base (name, dependencies, model => {
			var item = model as T;
			return item == null ? IndexEntry.Empty : filter (item);
		}) {
		}

		/// <summary>
		/// Returning before the base call means a model of another type never removes or replaces
		/// anything in this index.
		/// </summary>
		public override void Update (ObjectModel model)
		{
			if (!(model is T)) {
				return;
			}
			base.Update (model);
		}
	}

	public class MetadataIndex : IEnumerable<IndexEntry> {
		const string TAG = "MetadataIndex";

		public event EventHandler Changed;
		public string Name {
			get; private set;
		}

		protected Func<ObjectModel, IndexEntry> filter;

		public DependencyNode<MetadataIndex> DependencyNode {
			get; private set;
		}

		public MetadataIndex (string name, Func<ObjectModel, IndexEntry> filter) : this (name, null, filter) {
		}

		public MetadataIndex (string name, IEnumerable<MetadataIndex> dependencies, Func<ObjectModel, IndexEntry> filter)
		{
			// An empty name is rejected as well, with the same ArgumentNullException.
			if (String.IsNullOrEmpty(name)) {
				throw new ArgumentNullException ("name");
			}
			if (filter == null) {
				throw new ArgumentNullException ("filter");
			}

			Name = name;
			this.filter = filter;
			DependencyNode = new DependencyNode<MetadataIndex> (this);

			// Only the dependency's node is linked, so ordering depends on each dependency
			// exposing its own DependencyNode.
			if (dependencies != null) {
				foreach (var dependency in dependencies) {
					DependencyNode.Dependencies.AddLast (dependency.DependencyNode);
				}
			}
		}

		protected virtual void OnChanged ()
		{
			var handler = Changed;
			if (handler != null) {
				handler (this, EventArgs.Empty);
			}
		}

		#region Dictionary-like methods and properties

		Dictionary<ObjectKey, IndexEntry> index = new Dictionary<ObjectKey, IndexEntry> ();

		public bool TryGetValue (ObjectKey key, out IndexEntry entry)
		{
			return index.TryGetValue (key, out entry);
		}

		public bool ContainsKey (ObjectKey key)
		{
			return index.ContainsKey (key);
		}

		public IndexEntry this [ObjectKey key] {
			get { return index [key]; }
			protected set { index [key] = value; }
		}

		public void Clear ()
		{
			index.Clear ();
			OnChanged ();
		}

		public void RemoveKey (ObjectKey key)
		{
			if (index.Remove (key)) {
				OnChanged ();
			}
		}

		public virtual void Update (ObjectModel model)
		{
			var entry = filter (model);
			// The entry is stored under entry.Key, which a filter may set to another object's key
			// (for example an artist keyed from an album). Removal, however, always uses the
			// model's own key.
			if (entry.Equals (IndexEntry.Empty) || entry.MappedEntries == null || entry.MappedEntries.Count == 0) {
				RemoveKey (model.ObjectKey);
				return;
			}
			index [entry.Key] = entry;
			OnChanged ();
		}

		public int Count {
			get { return index.Count; }
		}

		/// <summary>
		/// Writes made through this dictionary raise no Changed event; the loader fills indexes
		/// this way.
		/// </summary>
		public Dictionary<ObjectKey, IndexEntry> RawIndex {
			get { return index; }
		}

		public IEnumerator<IndexEntry> GetEnumerator ()
		{
			return (IEnumerator<IndexEntry>) index.Values.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	#endregion

		public void DebugDump ()
		{
			foreach (var key in index.Keys) {
			}
		}
	}
}
