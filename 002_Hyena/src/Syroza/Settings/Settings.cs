/*
 * Keeps settings in an in-memory dictionary that a subclass loads through OnReloadFromDisk and
 * persists through OnSave. InvalidateCache has to run before any read or write, because the
 * dictionary stays null until it is loaded. Every access takes one private lock. Set, Remove,
 * Clear and a migrating reload all save while holding that lock. Reloaded and PropertyChanged are
 * raised after the lock is released, through ProxyToMainIfNotNull.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using Hyena;
using Util;

namespace Syroza.Settings
{
	public abstract class Settings : IEnumerable<KeyValuePair<string, object>>, ISettings
	{
		const string TAG = "Settings";
	
		/// <summary>
		/// Null until InvalidateCache fills it.
		/// </summary>
		IDictionary<string, object> settings_store;
		private readonly object monitor = new object ();

		protected Settings ()
		{
		}
	
		public event EventHandler Reloaded;

		public event PropertyChangedEventHandler PropertyChanged;
		
		public virtual bool IsReadOnly { get; set; }
		
		protected virtual void OnReloaded ()
		{
			Reloaded.ProxyToMainIfNotNull ((handler) =>
			                               handler (this, EventArgs.Empty));
		}

		protected virtual void OnPropertyChanged (string propertyName, bool fromCacheInvalidation = false)
		{
			PropertyChanged.ProxyToMainIfNotNull ((handler) =>
			                                      handler (this, new SettingChangedEventArgs (propertyName, fromCacheInvalidation)));
		}

		/// <summary>
		/// Runs under the lock. When the subclass sets isMigration to true, InvalidateCache saves
		/// the loaded values at once, unless IsReadOnly is set.
		/// </summary>
		protected abstract void OnReloadFromDisk (out IDictionary<string, object> settings, out bool isMigration);

		/// <summary>
		/// Copies the store under the lock so callers can iterate the copy without holding the
		/// lock.
		/// </summary>
		protected virtual Dictionary<string, object> Snapshot ()
		{
			lock (monitor) {
				Dictionary<string, object> copy = new Dictionary<string, object> ();
				foreach (var pair in settings_store) {
					copy.Add (pair.Key, pair.Value);
				}
				return copy;
			}
		}

		/// <summary>
		/// Reloads and then raises Reloaded once. After that it raises PropertyChanged, with
		/// fromCacheInvalidation set to true, for every key in the reloaded store. Keys that the
		/// reload dropped get no event. It always returns true.
		/// </summary>
		public bool InvalidateCache ()
		{
			IDictionary<string, object> before = null;
			lock (monitor) {
				bool isMigration;

				OnReloadFromDisk (out settings_store, out isMigration);

				if (isMigration)
					Save ();

				// Snapshot takes the same lock again, which a Monitor lock allows on the thread
				// that already holds it.
				before = Snapshot ();
			}

			OnReloaded ();

			if (before != null)
				foreach (var pair in before)
					OnPropertyChanged (pair.Key, true);

			return true;
		}

		/// <summary>
		/// Empties the store and calls Save without raising PropertyChanged. With IsReadOnly set,
		/// the in-memory store is still emptied, but Save writes nothing.
		/// </summary>
		public bool Clear ()
		{
			lock (monitor) {
				settings_store.Clear ();
				Save ();
			}
			return true;

		}
		
		[Conditional ("DEBUG")]
		void DebugDumpSettings (IDictionary<string, object> settings)
		{
			foreach (string key in settings.Keys) { 
				string type = "Null";
				object val = this [key];
				if (val == null) {
					val = "(null)";
				} else {
					type = val.GetType ().FullName;
				}
				if (val is byte[])
					val = Convert.ToBase64String ((byte[])val);

			}
		}

		/// <summary>
		/// Returns before locking when IsReadOnly is set. Otherwise OnSave runs under the lock, so
		/// no other thread changes the store while it writes.
		/// </summary>
		public void Save ()
		{ 
			if (IsReadOnly)
				return;

			lock (monitor) {
				OnSave ();
			}
		}
		
		protected virtual void OnSave ()
		{
		}
		
		/// <summary>
		/// Succeeds when the stored value is a T, or when it is any non-null enum value, which is
		/// cast to T. A missing key or a stored null gives false and default(T), since null never
		/// passes the "is T" test.
		/// </summary>
		public bool TryGetValue<T> (string name, out T value)
		{
			lock (monitor) {
				object raw_value;
				if (settings_store.TryGetValue (name, out raw_value)) {
					if (raw_value is T) {
						value = (T)raw_value;
						return true;
					} else if (raw_value != null && raw_value is Enum) {
						value = (T)raw_value;
						return true;
					}
				}
				value = default(T);
				return false;
			}
		}
		
		/// <summary>
		/// Returns defaultValue in three cases: the key is missing, the stored value is null, or
		/// the stored value is of another type.
		/// </summary>
		public T Get<T> (string name, T defaultValue = default(T))
		{
			T value;
			return TryGetValue<T> (name, out value) ? value : defaultValue;
		}

		/// <summary>
		/// When IsReadOnly is set, it does nothing: the store is unchanged and no event is raised.
		/// Otherwise it stores the value and saves under the lock, then raises PropertyChanged even
		/// if the value did not change.
		/// </summary>
		public void Set<T> (string name, T value)
		{
			if (IsReadOnly)
				return;

			lock (monitor) {
				settings_store [name] = value;
				Save ();
			}

			OnPropertyChanged (name);
		}
		
		/// <summary>
		/// Reads go through TryGetValue&lt;object&gt;, so a missing key and a stored null both give
		/// null. Writes go through Set&lt;object&gt;.
		/// </summary>
		public object this[string name] {
			get {
				object o;
				return TryGetValue (name, out o) ? o : null;
			}
			set { Set (name, value); }
		}
		
		/// <summary>
		/// Saves and raises PropertyChanged only when the key existed. It removes the key from
		/// memory even when IsReadOnly is set, though Save then writes nothing.
		/// </summary>
		public bool Remove (string name)
		{
			bool removed = false;
			lock (monitor) {
				if (removed = settings_store.Remove (name)) {
					Save ();
				}
			}
			if (removed)
				OnPropertyChanged (name);
			return removed;
		}
		
		#region IEnumerable Implementation
		
		/// <summary>
		/// The iterator holds the lock from the first MoveNext until the enumeration ends or the
		/// enumerator is disposed. Writes from other threads wait until then.
		/// </summary>
		public IEnumerator<KeyValuePair<string, object>> GetEnumerator ()
		{
			lock (monitor) {
				foreach (var setting in settings_store)
					yield return setting;
			}
		}
		
		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		#endregion
	}
}
