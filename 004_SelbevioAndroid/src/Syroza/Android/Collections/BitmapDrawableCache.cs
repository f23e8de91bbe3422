/*
 * Holds drawables by uri in a dictionary whose values are nodes of a linked list ordered by use,
 * and keeps a running total of their bitmap bytes. Adding or reading an entry moves it to the
 * front. After each add, Trim evicts from the back until the total fits, then evicts the least
 * recently used undisplayed entries until those fit their own budget. One monitor guards the
 * state, and Remove re-enters it when Add, Trim or Clear call it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Hyena;
using Syroza.Android.UI.Drawables;

namespace Syroza.Android.Collections
{
    /// <summary>
    /// Least-recently-used memory cache of drawables bounded by bitmap bytes: all entries by
    /// totalBytes, the entries no view displays (kept only for the models) by modelBytes.
    /// A drawable leaving the cache frees its bitmap once no view displays it.
    /// </summary>
    public class BitmapDrawableCache : IDictionary<Uri, SelfDisposingBitmapDrawable>
    {
        readonly object monitor = new object ();
        readonly long total_bytes;
        readonly long model_bytes;
        readonly bool log_evictions;
        /// <summary>
        /// Maps each key to its list node, so a lookup and a move to the front take constant time;
        /// Add and Remove keep this and order holding the same entries.
        /// </summary>
        readonly Dictionary<Uri, LinkedListNode<KeyValuePair<Uri, SelfDisposingBitmapDrawable>>> nodes =
            new Dictionary<Uri, LinkedListNode<KeyValuePair<Uri, SelfDisposingBitmapDrawable>>> ();
        // Most recently used first.
        readonly LinkedList<KeyValuePair<Uri, SelfDisposingBitmapDrawable>> order = new LinkedList<KeyValuePair<Uri, SelfDisposingBitmapDrawable>> ();
        /// <summary>
        /// Raised in Add and lowered in Remove by the drawable's SizeInBytes at that moment.
        /// </summary>
        long size_in_bytes;

        public BitmapDrawableCache (long totalBytes, long modelBytes, bool logEvictions)
        {
            total_bytes = totalBytes;
            model_bytes = modelBytes;
            log_evictions = logEvictions;
        }

        /// <summary>
        /// A drawable larger than the whole budget is refused, since Trim would evict every entry
        /// and then this one too.
        /// </summary>
        protected virtual bool CanHold (SelfDisposingBitmapDrawable drawable)
        {
            return drawable.SizeInBytes <= total_bytes;
        }

        public SelfDisposingBitmapDrawable this [Uri key] {
            get {
                SelfDisposingBitmapDrawable value;
                if (!TryGetValue (key, out value)) {
                    throw new KeyNotFoundException ();
                }
                return value;
            }
            set {
                lock (monitor) {
                    SelfDisposingBitmapDrawable current;
                    // Storing the cached drawable again only marks it used; removing it first
                    // would free its bitmap.
                    if (TryGetValue (key, out current) && current == value) {
                        return;
                    }
                    // If Add then refuses the value because it is null or too large, the key ends
                    // up absent instead of keeping the old drawable.
                    Remove (key);
                    Add (key, value);
                }
            }
        }

        public void Add (Uri key, SelfDisposingBitmapDrawable value)
        {
            lock (monitor) {
                // Two requests for one uri in flight at once both load it; the first one cached
                // stays.
                if (nodes.ContainsKey (key) || value == null || !CanHold (value)) {
                    return;
                }
                // New entries go to the front as the most recently used.
                nodes [key] = order.AddFirst (new KeyValuePair<Uri, SelfDisposingBitmapDrawable> (key, value));
                size_in_bytes += value.SizeInBytes;
                value.SetIsCached (key);
                // Trim can evict the entry just added once every older undisplayed entry is gone
                // and the undisplayed bytes still exceed modelBytes.
                Trim ();
            }
        }

        void Trim ()
        {
            // With a budget of 100 and entries of 60 then 50 bytes, the sum of 110 evicts the
            // 60-byte entry at the back and leaves 50.
            while (size_in_bytes > total_bytes && order.Count > 0) {
                Evict (order.Last);
            }

            // order runs most recent first, so walking undisplayed from its end evicts the least
            // recently used first; with modelBytes 30 and two undisplayed entries of 20, the sum
            // of 40 evicts the older one and stops at 20.
            var undisplayed = order.Where (e => !e.Value.IsDisplayed).ToList ();
            var undisplayed_bytes = undisplayed.Sum (e => (long)e.Value.SizeInBytes);
            for (int i = undisplayed.Count - 1; i >= 0 && undisplayed_bytes > model_bytes; i--) {
                undisplayed_bytes -= undisplayed [i].Value.SizeInBytes;
                Evict (nodes [undisplayed [i].Key]);
            }
        }

        void Evict (LinkedListNode<KeyValuePair<Uri, SelfDisposingBitmapDrawable>> node)
        {
            if (log_evictions) {
                Log.Info ("BitmapDrawableCache", "Evicting {0} ({1} bytes cached)", node.Value.Key, size_in_bytes);
            }
            Remove (node.Value.Key);
        }

        /// <summary>
        /// A hit moves the node to the front, which also happens for lookups through the indexer
        /// and Contains.
        /// </summary>
        public bool TryGetValue (Uri key, out SelfDisposingBitmapDrawable value)
        {
            lock (monitor) {
                LinkedListNode<KeyValuePair<Uri, SelfDisposingBitmapDrawable>> node;
                if (nodes.TryGetValue (key, out node)) {
                    order.Remove (node);
                    order.AddFirst (node);
                    value = node.Value.Value;
                    return true;
                }
                value = null;
                return false;
            }
        }

        public bool ContainsKey (Uri key)
        {
            lock (monitor) {
                return nodes.ContainsKey (key);
            }
        }

        public bool Remove (Uri key)
        {
            lock (monitor) {
                LinkedListNode<KeyValuePair<Uri, SelfDisposingBitmapDrawable>> node;
                if (!nodes.TryGetValue (key, out node)) {
                    return false;
                }
                nodes.Remove (key);
                order.Remove (node);
                size_in_bytes -= node.Value.Value.SizeInBytes;
                node.Value.Value.SetIsCached (null);
                return true;
            }
        }

        public void Clear ()
        {
            lock (monitor) {
                // The keys are copied first because Remove changes nodes during the loop.
                foreach (var key in nodes.Keys.ToList ()) {
                    Remove (key);
                }
            }
        }

        public int Count {
            get { lock (monitor) { return nodes.Count; } }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        public ICollection<Uri> Keys {
            // Returns a snapshot, most recent first, so callers may iterate it while the cache
            // changes.
            get { lock (monitor) { return order.Select (e => e.Key).ToList (); } }
        }

        public ICollection<SelfDisposingBitmapDrawable> Values {
            get { lock (monitor) { return order.Select (e => e.Value).ToList (); } }
        }

        public void Add (KeyValuePair<Uri, SelfDisposingBitmapDrawable> item)
        {
            Add (item.Key, item.Value);
        }

        public bool Contains (KeyValuePair<Uri, SelfDisposingBitmapDrawable> item)
        {
            SelfDisposingBitmapDrawable value;
            return TryGetValue (item.Key, out value) && value == item.Value;
        }

        public bool Remove (KeyValuePair<Uri, SelfDisposingBitmapDrawable> item)
        {
            lock (monitor) {
                // Holding the monitor makes the match and the removal one step; Contains still
                // moves the entry to the front before it is removed.
                return Contains (item) && Remove (item.Key);
            }
        }

        public void CopyTo (KeyValuePair<Uri, SelfDisposingBitmapDrawable>[] array, int arrayIndex)
        {
            lock (monitor) {
                order.CopyTo (array, arrayIndex);
            }
        }

        public IEnumerator<KeyValuePair<Uri, SelfDisposingBitmapDrawable>> GetEnumerator ()
        {
            lock (monitor) {
                // Enumerates a copy taken under the lock, most recent first; the copy does not
                // reflect later changes and does not count as a use.
                return order.ToList ().GetEnumerator ();
            }
        }

        IEnumerator IEnumerable.GetEnumerator ()
        {
            return GetEnumerator ();
        }
    }
}
