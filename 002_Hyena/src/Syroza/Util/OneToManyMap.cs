using System.Collections.Generic;

namespace Syroza.Util
{
	/// <summary>
	/// A generally memory efficient one-to-many mapping of keys to values.  Very optimized for the common case of
	/// having one to one relations, which is the common case when used for counting lists of similar albums or tracks.
	/// </summary>
	public class OneToManyMap<K, V>
	{
		/// <summary>
		/// Each entry is either a single V (one mapping) or a List&lt;V&gt; (two or more), which
		/// avoids a list for the common one-value key.
		/// </summary>
		Dictionary<K, object> dict;
		
		public OneToManyMap (int capacity)
		{
			dict = new Dictionary<K, object>();
		}
		
		/// <summary>
		/// Duplicates are kept: mapping the same pair twice stores the value twice.
		/// </summary>
		public void Map (K key, V value)
		{
			if (dict.TryGetValue (key, out var existingValue)) {
				if (existingValue is List<V> valuesList)
					valuesList.Add (value);
				else
					dict[key] = new List<V> { (V)existingValue, value };
			} else {
				dict[key] = value;
			}
		}
		
		/// <summary>
		/// Removes one occurrence. The key is dropped once no values remain. A list shrunk to one
		/// item stays a list.
		/// </summary>
		public void Unmap (K key, V value)
		{
			if (dict.TryGetValue (key, out var existingValue)) {
				if (existingValue is List<V> valuesList) {
					valuesList.Remove (value);
					if (valuesList.Count == 0)
						dict.Remove (key);
				} else if (Equals((V)existingValue, value)) {
					dict.Remove (key);
				}
			}
		}
		
		/// <summary>
		/// Iterates a copy, so callers may Map or Unmap the same key while enumerating. An unknown
		/// key yields nothing.
		/// </summary>
		public IEnumerable<V> Get (K key)
		{
			if (dict.TryGetValue (key, out var existingValue)) {
				if (existingValue is List<V> existingList) {
					foreach (var value in new List<V> (existingList))
						yield return value;
				} else {
					yield return (V)existingValue;
				}
			}
		}
		
		public void Clear ()
		{
			dict.Clear ();
		}
	}
}
