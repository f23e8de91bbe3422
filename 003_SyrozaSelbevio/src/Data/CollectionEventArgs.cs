/*
 * Carries to event handlers the keys added to and removed from a collection, together with a flag
 * telling whether favorites changed.
 */
using System;
using System.Collections.Generic;
using Syroza.Data;

namespace Syroza.Selbevio.Data
{

	public class CollectionEventArgs : EventArgs
	{
		private IEnumerable<ObjectKey> added_keys;
		private IEnumerable<ObjectKey> removed_keys;

		public CollectionEventArgs (IEnumerable<ObjectKey> addedKeys, IEnumerable<ObjectKey> removedKeys,
		                            bool favoritesChanged = false)
		{
			added_keys = addedKeys;
			removed_keys = removedKeys;
			FavoritesChanged = favoritesChanged;
		}

		/// <summary>
		/// Set only by the constructor, where it defaults to false.
		/// </summary>
		public bool FavoritesChanged { get; private set; }

		/// <summary>
		/// The key sequences are stored as given and can be replaced after construction.
		/// </summary>
		public IEnumerable<ObjectKey> AddedKeys {
			get { return added_keys; }
			set { added_keys = value; }
		}

		public IEnumerable<ObjectKey> RemovedKeys {
			get { return removed_keys; }
			set { removed_keys = value; }
		}
	}
}
