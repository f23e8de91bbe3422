using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Hyena;
using Hyena.Json;
using Syroza;
using Syroza.Data;
using Syroza.Selbevio.Data.Updates;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;


namespace Syroza.Selbevio.Data.Models
{
    /// <summary>
    /// Static class which creates and manages one instance of each persisted model object
    /// </summary>
    public static class ModelFactory
    {
		private const string TAG = "ModelFactory";

        /// <summary>
        /// This is a WeakReference so that once ModelFactory users release a reference to an
        /// object model, it can be garbage collected.
        /// </summary>
        private static Dictionary<ObjectKey, WeakReference> weak_ref_map = new Dictionary<ObjectKey, WeakReference> ();

        /// <summary>
        /// This is a StrongReference so the HttpRequest doesn't get garbage collected
        /// after the ModelFactory.Load has returned (something needs to be listening for
        /// the PropertyChanged event to complete the asyncronous operation).  Once the
        /// ModelFactory has finished loading the asynchronous data, the strong reference
        /// will be released.
        /// </summary>
        private static Dictionary<ObjectKey, object> strong_ref_map = new Dictionary<ObjectKey, object> ();

        public static event Action<ObjectModel> ObjectCreated;
		public static event Action<ObjectKey> ObjectCreationFailed;

        public static void AddToCache (ObjectModel model)
        {
			lock (weak_ref_map) {
            	weak_ref_map[model.ObjectKey] = new WeakReference (model);
			}
        }

        /// <summary>
        /// Shorthand for a plain load with no extras and no callback; the returned instance may not
        /// be loaded yet.
        /// </summary>
        public static T Load<T> (TypedObjectKey typedKey)
            where T : ObjectModel
        {
            return Load<T> (typedKey.Type, typedKey.Key, null, null);
        }

        public static T Load<T> (TypedObjectKey typedKey, Action<T> callback)
            where T : ObjectModel
        {
            return Load<T> (typedKey.Type, typedKey.Key, null, callback);
        }

		
        public static T Load<T> (ObjectType type, ObjectKey key, Action<T> cb = null)
            where T : ObjectModel
        {
            return Load<T> (type, key, null, cb);
        }

		/// <summary>
		/// Helper method to ensure that the "Loaded" event on the object is dispatch only when
		/// the object is actually loaded 
		/// </summary>
		private static void DispatchLoadedCallback<T>(T result, ObjectKey key, Action<T> cb)
			where T : ObjectModel
		{
			if (cb == null) {
				return;
			}

			// If the object wasn't loaded then something is wrong, just continue...
			if(result == null) {
				// A failed load still calls back, with null, so callers waiting on it are not left
				// hanging.
				cb(null);
				return;
			}

			// If already loaded, dispatch the event
			if(result.IsLoaded) {
				cb(result);
				return;
			}

			// If not loaded, dispatch the event once the album IsLoaded property triggers
			// a NotifyPropertyChanged event
			PropertyChangedEventHandler loadFunc = null;
			// The handler removes itself on the first "IsLoaded" change, so the callback runs at
			// most once per load even if IsLoaded later flips again.
			loadFunc = (sender, e) => {
				if(e.PropertyName == "IsLoaded") {
					result.PropertyChanged -= loadFunc;
					cb(result);
					// Releases the strong reference taken below once loading completes, so the
					// model can again be collected when callers drop it.
					lock (strong_ref_map) {
						strong_ref_map.Remove(key);
					}
				}
			};

			// Holds the model strongly until IsLoaded fires; otherwise only the weak cache would
			// reference it and it could be collected before the callback runs.
			lock (strong_ref_map) {
				strong_ref_map[key] = result;
			}
			// Subscribing after storing the strong reference means that by the time the handler
			// can run and remove the key, the key is already present.
			result.PropertyChanged += loadFunc;
		}

        /// <summary>
        /// Requests a new and/or up-to-date version of the object from the server
        /// </summary>
        public static T Load<T> (ObjectType type, ObjectKey key,
            IEnumerable<string> extras = null, Action<T> cb = null)
            where T : ObjectModel
        {
			// A null extras list becomes an empty JsonArray, so the service always receives an
			// array.
			JsonArray jsonExtras = extras != null ?
				new JsonArray(extras.Select(SelbevioService.GetExtraJsonObject)) : new JsonArray();

			return LoadWithJsonExtras<T>(type, key, jsonExtras, cb);
        }

		public static T LoadWithJsonExtras<T>(ObjectType type, ObjectKey key, JsonArray jsonExtras = null, Action<T> cb = null)
			where T : ObjectModel
		{
			return SelbevioServices.WebService.GetWithJsonExtras<T> (type, key, jsonExtras, response => {
				// A failed response is logged, not thrown; the callback still gets
				// response.Result, which may be null.
				if(!response.Success) {
					Log.Warning(TAG, "LoadWithJsonExtras: {0}", response.Exception);
				}
				DispatchLoadedCallback<T>(response.Result, key, cb);
			});
		}

        /// <summary>
        /// Loads from the json data if the object is a new instance
        /// </summary>
        public static T Load<T> (JsonObject data)
            where T : ObjectModel
        {
            object type;
            object key;

            // Both "type" and "key" are required to find or build the cached instance; missing
            // either throws rather than returning null.
            if (!data.TryGetValue ("type", out type)) {
                throw new ArgumentException ("Object doesn't contain 'type' property");
            }

            if (!data.TryGetValue ("key", out key)) {
                throw new ArgumentException ("Object doesn't contain 'key' property");
            }
		
            // The values are cast to string before the conversion, so a non-string "type" or "key"
            // throws InvalidCastException.
            T result = GetInstance<T> ((ObjectType)(string)type, (ObjectKey)(string)key, data);
			if(result != null) {
				// Data that comes with the object counts as a full load, so any pending
				// DispatchLoadedCallback handler for this key fires.
				result.IsLoaded = true;
			}

			return result;
		}

        public static T GetInstance<T> (TypedObjectKey typedKey, JsonObject initialData = null)  
            where T : ObjectModel
        {
            return GetInstance<T> (typedKey.Type, typedKey.Key, initialData);
        }

		/// <summary>
        /// Retrieves the singleton instance of the underlying ObjectModel
        /// NOTE: this method does not initialize the object with data or do any other fancy stuff
        /// </summary>
		/// <returns>The instance.</returns>
		/// <param name="key">Key.</param>
        public static T GetInstance<T> (ObjectKey key) 
            where T : ObjectModel
		{
			lock (weak_ref_map) {
				WeakReference wr;
				// A dead WeakReference counts as a miss; the stale entry stays until it is
				// overwritten or the map is cleared.
				if (weak_ref_map.TryGetValue (key, out wr) && wr != null && wr.IsAlive) {
					return weak_ref_map[key].Target as T;
				}
			}
			return null;
		}

        /// <summary>
        /// Retrieve an instance for <cref>ObjectKey<cref>. If this object already exists, the Initial JsonObject
        /// will be merged into the already retrieved object
        /// </summary>
        /// <returns>The instance.</returns>
        /// <param name="key">ObjectKey.</param>
        /// <param name="initialData">Initial JsonObject</param>
        public static T GetInstance<T> (ObjectType type, ObjectKey key, JsonObject initialData = null) 
            where T : ObjectModel
        {
			// An existing instance is reused so every caller shares one object per key; new data
			// is merged into it, not into a copy.
			T result = GetInstance<T> (key);
		
			// If the object is already loaded, just extend it with the new data
			if (result != null)
			{
				if (initialData != null) {
					result.IntegrateData (initialData);
				}
			}
			// Not an existing instance, create and cache a new one
			else
			{
				// CreateObjectModel may return null, for example for a type it cannot build; that
				// returns null before caching and without raising ObjectCreated.
				result = (T)type.CreateObjectModel(key, initialData);
				if(result == null) {
					return null;
				}
				lock (weak_ref_map) {
					weak_ref_map[key] = new WeakReference (result);
				}
			}
		
			// ObjectCreated is raised for both reused and new instances, outside the lock; the
			// handler is copied first so an unsubscribe on another thread cannot null it mid-call.
			var handle = ObjectCreated;
			if (handle != null) handle (result);

			return result;
        }

        /// <summary>
        /// Loads the additional extras.
        /// </summary>
        /// <param name="typedKey">Typed object key.</param>
        /// <param name="extras">Extras.</param>
        /// <param name="cb">Cb.</param>
        public static void LoadAdditionalExtras<T> (TypedObjectKey typedKey, IEnumerable<string> extras, Action<T> cb)
            where T : ObjectModel
        {
			JsonArray jsonExtras = new JsonArray();
            foreach (var extra in extras) {
                jsonExtras.Add(SelbevioService.GetExtraJsonObject(extra));
            }

            LoadAdditionalExtras (typedKey, jsonExtras, cb);
        }
		
		/// <summary>
		/// Loads the additional extras.
		/// </summary>
		/// <param name="typedKey">Typed object key.</param>
		/// <param name="extras">Extras.</param>
		/// <param name="cb">Cb.</param>
		public static void LoadAdditionalExtras<T> (TypedObjectKey typedKey, JsonArray extras, Action<T> cb)
		where T : ObjectModel
		{
			// Extras can only be added to an object already in the cache; otherwise the callback
			// gets null and no request is made.
			var o = GetInstance<T> (typedKey.Key);
			if (o == null) {
                Log.Error(TAG, "LoadAdditionalExtras called for model that hasn't been loaded yet");
				if (cb != null) {
					cb(null);
				}
				return;
			}
			
			// Resetting IsLoaded means that when the reply arrives, IsLoaded changes again and
			// DispatchLoadedCallback fires cb, instead of calling it at once because the old data
			// was loaded.
			o.IsLoaded = false;
			o.IsLoading = true;

			JsonArray jsonExtras = new JsonArray ();

			// The request first asks for "-*", then "type" and "key", so the reply carries the
			// identity that Load(JsonObject) requires, followed by the caller's extras.
			jsonExtras.Add (SelbevioService.GetExtraJsonObject ("-*"));
			jsonExtras.Add (SelbevioService.GetExtraJsonObject ("type"));
			jsonExtras.Add (SelbevioService.GetExtraJsonObject ("key"));
            jsonExtras.AddRange(extras);

			LoadWithJsonExtras<T> (typedKey.Type, typedKey.Key, jsonExtras, cb);
		}

		public static void LoadFailed(ObjectKey key)
		{
			var handle = ObjectCreationFailed;
			if (handle != null)
				handle(key);
		}

        /// <summary>
        /// Gets all instances.
        /// </summary>
        /// <returns>All instances.</returns>
        public static List<ObjectModel> GetAllInstances ()
        {
            List<ObjectModel> result;
			// Entries whose targets are collected are skipped; Target can still turn null between
			// IsAlive and the read, so the list may contain null.
			lock (weak_ref_map) {
            	var values = weak_ref_map.Values;
            	result = new List<ObjectModel> (values.Count);
				
	            foreach (var weakRef in values) {
	                if (weakRef.IsAlive) {
	                    result.Add (weakRef.Target as ObjectModel);
	                }
	            }
			}

            return result;
        }

        /// <summary>
        /// Clears the cached instances.
        /// </summary>
        /// <returns>The cached instances.</returns>
        public static void ClearCachedInstances ()
        {
			// Only the weak cache is cleared; models held in strong_ref_map for pending loads stay
			// alive, and their callbacks still fire.
			lock (weak_ref_map) {
            	weak_ref_map.Clear ();
			}
        }
    }
}
