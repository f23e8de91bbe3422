/*
 * Stores object models as serialized binary records in the "metadata" file storage, one record per
 * key, and keeps optional in-memory metadata indexes in step with inserts and deletes. The
 * constructor subscribes to readiness events on the main thread. Indexes are built only when
 * enabled and when both offline audio and the file store report ready, and a fresh set is built on
 * each such event. Reads deserialize a record from a read-only stream. Inserts wait until the
 * model has loaded, serialize it to memory, write the bytes, then update indexes before calling
 * back. The queries object reads `Indexes` from this instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;

using Hyena;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Player;

using Syroza.Selbevio.Local.Bson;

namespace Syroza.Selbevio.Local.Bson
{
	public class BsonObjectDatabase : IObjectDatabase
	{
		const string TAG = "BsonObjectDatabase";

		/// <summary>
		/// Source of availability and of `StateChanged`, which only forwards subscriptions to it.
		/// </summary>
		FileStorage file_store;
		/// <summary>
		/// When false, `Indexes` stays null, so `IsOfflineAvailable` is false and the queries
		/// object reports itself unsupported.
		/// </summary>
		bool enable_indexes;

		BsonObjectDatabaseQueries queries;

		public BsonObjectDatabase (bool enableIndexes)
		{			
			file_store = FileStorage.GetStorage ("metadata");
			queries = new BsonObjectDatabaseQueries (this);
			enable_indexes = enableIndexes;
			
			// The `StateChanged` subscription goes through to `file_store`, so it has to come
			// after `file_store` is assigned. The direct call covers the case where both stores
			// are already ready and no event will come.
			ThreadAssist.ProxyToMainAlways (() => {
				Session.OfflineAudio.ReadyStateChanged += LoadIndexesWhenReady;

				StateChanged += OnObjectDatabaseStateChanged;
				
				LoadIndexesWhenReady ();
			});
		}
		
		/// <summary>
		/// Null until the first load attempt, then replaced by a new instance on every later
		/// attempt that finds both stores ready.
		/// </summary>
		internal MetadataIndexes Indexes { get; private set; }

		// Required to give access to your queries
		public IObjectModelQueries Queries {
			get { return queries; }
		}

		/// <summary>
		/// Raised from the completion callback of `LoadFromOffline` once an index load finishes.
		/// </summary>
		public event EventHandler OfflineStateChanged;

		void OnObjectDatabaseStateChanged (object sender, EventArgs e)
		{
		    Log.Info (TAG, "ObjectDatabase.IsAvailable: {0}", IsAvailable);
			LoadIndexesWhenReady ();
		}

		void LoadIndexesWhenReady ()
		{
			if (!enable_indexes) {
				return;
			}
	        // Either readiness event may arrive first, and both lead here. Each call that finds
	        // both ready builds a new `MetadataIndexes` instead of reusing the old one.
	        if (Session.OfflineAudio.IsReady && IsAvailable) {
	            Log.Info (TAG, "Loading indexes");
				Indexes = new MetadataIndexes (Session.ObjectModels);
	            Indexes.LoadFromOffline (() => {
	                OfflineStateChanged?.Invoke (this, EventArgs.Empty);
	            });
	        } else {
	            Log.Warning (TAG, "Deferring index load until audiostore and filestore are ready");
	        }
		}

		// Required to give access to the file store, or whatever resource
		// you are using for the offline database records
		public event EventHandler StateChanged {
			add { file_store.StateChanged += value; }
			remove { file_store.StateChanged -= value; }
		}

		public bool IsAvailable {
			get { return file_store.IsAvailable; }
		}

		public bool IsOfflineAvailable {
			// Having an `Indexes` object is not enough; it must also report that its load has
			// finished.
			get { return IsAvailable && Indexes != null && Indexes.Loaded; }

		}

		public bool CanStoreModelOffline (ObjectModel model) {
			return true;
		}

		/// <summary>
		/// This should be a non-blocking call that will check to see if a key
		/// exists
		/// </summary>
		/// <param name="key">The key to check for</param>
		public bool Exists (ObjectKey key) {
			return file_store.Has (key);
		}

		public void SelectAllKeys (Action<IEnumerable<ObjectKey>, Exception> callback)
		{
			if (callback == null) {
				throw new ArgumentNullException ("callback");
			}
			try {
				// The keys are copied into a list here, so an error while enumerating the store
				// reaches the callback as an exception.
				callback (new List<ObjectKey> (from key in file_store select (ObjectKey)key), null);
			} catch (Exception ex) {
				callback (null, ex);
			}
		}

		public void Select (ObjectKey key, Action<ObjectModel, Exception> callback)
		{
			if (callback == null) {
				throw new ArgumentNullException ("callback");
			}

			// An unknown key is reported as no model and no error.
			if (!Exists(key)) {
				callback(null, null);
				return;
			}

			ObjectModel model = null;

			try {
				file_store.GetReadOnlyStream (key, (k, stream) => {
					using (stream) {
						using (var reader = new BinaryReader (stream)) {
							using (var serializer = new ObjectModelSerializer ()) {
								// The model is taken from inside the stream callback, and
								// `callback` reports it afterwards.
								model = serializer.Deserialize (reader, true);
							}
						}
					}
				});
			} catch (Exception e) {
				callback (null, new BsonObjectDatabaseException (
										e, "Exception when deserializing {0}; removing from FileStore", key));
			}

			callback (model, null);
			return;
		}

		public void Select (IEnumerable<ObjectKey> keys, Action<ObjectModel, Exception> callback)
		{
			if (keys == null) {
				throw new ArgumentNullException ("keys");
			}

			if (callback == null) {
				throw new ArgumentNullException ("callback");
			}

			// The callback runs once per key, in the order the keys are given.
			foreach (var key in keys) {
				Select (key, callback);
			}
		}

		public void SelectAll (Action<ObjectModel, Exception> callback)
		{
			if (callback == null) {
				throw new ArgumentNullException ("callback");
			}

			foreach (var key_ in file_store) {
				ObjectKey key = (ObjectKey) key_;
				Select (key, callback);
			}
		}

		public void Insert (ObjectModel model, Action<Exception> callback)
		{
			if (model == null) {
				throw new ArgumentNullException ("model");
			}

			if (callback == null) {
				throw new ArgumentNullException ("callback");
			}

			// Wraps the caller's callback so that indexes are updated on success and on failure
			// alike, always before the caller is told.
			Action<Exception> update_indexes = (Exception exception) => {
				if (Indexes != null) {
					Indexes.UpdateAll (model);
				} else {
					Log.Warning (TAG, "Unable to update indexes.");
				}
				callback (exception);
			};

			// A model with errors is never written, and the caller receives an exception.
			if (model.HasErrors) {
				update_indexes (new BsonObjectDatabaseException (
										"Asked to store model with errors. key {0}", model.ObjectKey));
				return;
			}

			// For a model that has not loaded yet, nothing is written and the callback is not
			// called until `Loaded` fires. The handler removes itself so the write happens only
			// once.
			if (!model.IsLoaded) {
				EventHandler<ModelLoadedEventArgs> handler = null;
				handler = (sender, args) => {
					model.Loaded -= handler;
					InsertForRealz (model, update_indexes);
				};
				model.Loaded += handler;
			} else {
				InsertForRealz (model, update_indexes);
			}
		}

		void InsertForRealz (ObjectModel model, Action<Exception> update_indexes)
		{
			var key = model.ObjectKey;
			try {
				using (var stream = new MemoryStream ()) {
					using (var writer = new BinaryWriter (stream)) {
						using (var serializer = new ObjectModelSerializer ()) {
							// `ToArray` copies the whole buffer whatever `Position` is, so the
							// bytes written are the full serialized model.
							serializer.Serialize (model, writer);
							stream.Position = 0;
							// The result is reported from the store's callback, using the key that
							// the store passes back.
							file_store.PutBytes (key, stream.ToArray (), (k, success) => {
								if (success) {
									update_indexes (null);
								} else {
									update_indexes (new BsonObjectDatabaseException ("Failed to store key {0}", k));
								}
							});
						}
					}
				}
			} catch (Exception e) {
				update_indexes (new BsonObjectDatabaseException (e, "Failed to store key {0}", key));
			}
		}

		public void Insert (IEnumerable<ObjectModel> models, Action<Exception> callback)
		{
			if (models == null) {
				throw new ArgumentNullException ("models");
			}

			if (callback == null) {
				throw new ArgumentNullException ("callback");
			}

			foreach (var model in models) {
				Insert (model, callback);
			}
		}

		public void Delete (ObjectKey key)
		{
			file_store.Remove (key);
			// Index entries are dropped only if indexes exist. With indexes disabled, only the
			// record is removed.
			if (Indexes != null) {
				Indexes.RemoveAll (key);
			}
		}

		public void DeleteAll () {
			file_store.Clear ();
			if (Indexes != null) {
				Indexes.RemoveAllIndexCaches ();
			}
		}

		public int TrimDatabase (ObjectDatabaseTrimLevel level) {
			// Nothing is trimmed, and the result is always 0.
			return 0;
		}
	}
}
