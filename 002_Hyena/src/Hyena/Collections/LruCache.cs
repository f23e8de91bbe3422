using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Hyena.Collections
{
	/// <summary>
	/// A dictionary of at most capacity entries: adding past that drops the least recently used
	/// one. Reading or setting an entry makes it the most recently used. Not thread-safe.
	/// </summary>
	public class LruCache<TKey, TValue> : IDictionary<TKey, TValue>
	{
		/// <summary>
		/// Always at least 1; the constructor rejects anything lower.
		/// </summary>
		readonly int capacity;
		readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> nodes;
		/// <summary>
		/// The front holds the most recently used entry and the back the least. nodes maps each key
		/// to its node in this list, so the two always hold the same entries.
		/// </summary>
		readonly LinkedList<KeyValuePair<TKey, TValue>> order = new LinkedList<KeyValuePair<TKey, TValue>> ();

		public LruCache (int capacity)
		{
			if (capacity < 1) {
				throw new ArgumentOutOfRangeException ("capacity");
			}
			this.capacity = capacity;
			nodes = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> (capacity);
		}

		public TValue this[TKey key] {
			get {
				TValue value;
				if (!TryGetValue (key, out value)) {
					throw new KeyNotFoundException ();
				}
				return value;
			}
			set {
				// Removing first lets the setter replace an existing key without Add throwing, and
				// it puts the entry at the front.
				Remove (key);
				Add (key, value);
			}
		}

		public void Add (TKey key, TValue value)
		{
			if (nodes.ContainsKey (key)) {
				throw new ArgumentException ("An item with the same key has already been added");
			}
			// Evicts before inserting, so Count never exceeds capacity. With capacity 1, adding a
			// second key drops the first.
			if (nodes.Count >= capacity) {
				Remove (order.Last.Value.Key);
			}
			nodes[key] = order.AddFirst (new KeyValuePair<TKey, TValue> (key, value));
		}

		public bool TryGetValue (TKey key, out TValue value)
		{
			LinkedListNode<KeyValuePair<TKey, TValue>> node;
			if (nodes.TryGetValue (key, out node)) {
				// Moves the existing node to the front rather than making a new one, so the node
				// held in nodes stays valid.
				order.Remove (node);
				order.AddFirst (node);
				value = node.Value.Value;
				return true;
			}
			value = default(TValue);
			return false;
		}

		/// <summary>
		/// Unlike TryGetValue, this does not change the usage order. Neither does Contains.
		/// </summary>
		public bool ContainsKey (TKey key)
		{
			return nodes.ContainsKey (key);
		}

		public bool Remove (TKey key)
		{
			LinkedListNode<KeyValuePair<TKey, TValue>> node;
			if (!nodes.TryGetValue (key, out node)) {
				return false;
			}
			nodes.Remove (key);
			order.Remove (node);
			return true;
		}

		public void Clear ()
		{
			nodes.Clear ();
			order.Clear ();
		}

		public int Count {
			get { return nodes.Count; }
		}

		public bool IsReadOnly {
			get { return false; }
		}

		public ICollection<TKey> Keys {
			// Most recently used first. This is a copy, so later changes do not show in it.
			get { return order.Select (pair => pair.Key).ToList (); }
		}

		public ICollection<TValue> Values {
			get { return order.Select (pair => pair.Value).ToList (); }
		}

		public void Add (KeyValuePair<TKey, TValue> item)
		{
			Add (item.Key, item.Value);
		}

		public bool Contains (KeyValuePair<TKey, TValue> item)
		{
			LinkedListNode<KeyValuePair<TKey, TValue>> node;
			return nodes.TryGetValue (item.Key, out node) && EqualityComparer<TValue>.Default.Equals (node.Value.Value, item.Value);
		}

		public void CopyTo (KeyValuePair<TKey, TValue> [] array, int arrayIndex)
		{
			order.CopyTo (array, arrayIndex);
		}

		public bool Remove (KeyValuePair<TKey, TValue> item)
		{
			return Contains (item) && Remove (item.Key);
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator ()
		{
			return order.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}
}
