/*
 * Contracts for loading object models by key from a cache, an offline store or the network, chosen
 * per call by ObjectModelLoadBehavior. IObjectModels exposes an IObjectDatabase as Offline and
 * reports offline availability. It stores and removes offline copies and loads single models,
 * lists and sources, mostly through callbacks. IObjectModelsInternal adds parent-key lookup, weak
 * instances and legacy index updates.
 */
using System;
using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;

namespace Syroza.Selbevio.Local
{
    /// <summary>
    /// CacheOnly and OfflineOnly read only local stores, OnlineOnly only the network, PreferCache
    /// tries the cache first. Force and PreferNetwork load from the network whenever it is
    /// reachable; ForceIfCachedExpired does so only for a model marked invalid.
    /// </summary>
    public enum ObjectModelLoadBehavior
    {
        /// <summary>
        /// CacheOnly is 0, so a default-initialised behavior means cache only, not the PreferCache
        /// default that Get uses.
        /// </summary>
        CacheOnly,
        OfflineOnly,
        PreferCache,
        OnlineOnly,
        Force,
        ForceIfCachedExpired,
        PreferNetwork
    }
    
    public interface IObjectModels
    {
        IObjectDatabase Offline { get; }
        
        bool OfflineAvailable { get; }
        event EventHandler OfflineStateChanged;

        void NotifyWhenOfflineAvailable (Action callback);
        void RemoveAllData ();

        IEnumerable<ObjectKey> GetOfflineKeys ();
        void GetFromOffline (ObjectKey key, Action<ObjectModel> callback);
        /// <summary>
        /// completedCallback is optional and defaults to null, so a caller can store without being
        /// told whether it succeeded.
        /// </summary>
        void StoreOffline (ObjectModel model, Action<bool> completedCallback = null);
        void StoreOffline (IEnumerable<ObjectModel> models, Action<bool> completedCallback = null);
        void RemoveOffline (ObjectKey key);
        bool HaveOffline (ObjectKey key);
        
        /// <summary>
        /// Four overloads take one or many keys or one or many Source objects, so callers need not
        /// convert between the two.
        /// </summary>
        void UpdateSourcePlayableOffline (ObjectKey key);
        void UpdateSourcePlayableOffline (IEnumerable<ObjectKey> keys);
        void UpdateSourcePlayableOffline (Source source);
        void UpdateSourcePlayableOffline (IEnumerable<Source> sources);

        /// <summary>
        /// Extras come as strings here or as a Hyena JsonArray below. Both forms take a
        /// TypedObjectKey, whereas Get takes a plain ObjectKey.
        /// </summary>
        void GetWithExtras<T> (TypedObjectKey key, IEnumerable<string> extras, Action<T> resultCallback) where T : ObjectModel;
        void GetWithExtras<T> (TypedObjectKey key, Hyena.Json.JsonArray extras, Action<T> resultCallback) where T : ObjectModel;
        
        /// <summary>
        /// With no behavior given this uses PreferCache; T must derive from ObjectModel.
        /// </summary>
        void Get<T> (ObjectKey key, Action<T> callback,
            ObjectModelLoadBehavior behavior = ObjectModelLoadBehavior.PreferCache) where T : ObjectModel;

        /// <summary>
        /// Returns a ListModel directly and can also take a callback that receives a ListModel; the
        /// callback defaults to null.
        /// </summary>
        Data.Models.ListModel<T> Get<T> (IEnumerable<ObjectKey> keys, Action<Data.Models.ListModel<T>> callback = null,
            ObjectModelLoadBehavior behavior = ObjectModelLoadBehavior.PreferCache) where T : ObjectModel;

        /// <summary>
        /// Has no behavior parameter and returns a ListModel directly; extras is one string here,
        /// not a list.
        /// </summary>
        Data.Models.ListModel<T> GetRemote<T> (IEnumerable<ObjectKey> keys, string extras) where T : ObjectModel;
        void GetRemoteWithExtras<T> (TypedObjectKey tk, Hyena.Json.JsonArray extras, Action<T> resultCallback) where T : ObjectModel;
        
        void GetSource<T> (ObjectKey key, Action<T> callback, bool allowCached = false) where T : Source;
        
        T GetCheckedInstance<T> (ObjectKey key) where T : ObjectModel;
        /// <summary>
        /// Works with ForceIfCachedExpired, which reloads only a model marked invalid; IsModelValid
        /// reads that mark for a key.
        /// </summary>
        void InvalidateModel (ObjectKey key);
        bool IsModelValid (ObjectKey key);
    }
    
    /// <summary>
    /// Public even though it adds internal-looking members; GetParentKeysForTrack has the same
    /// signature as the one on IObjectModelQueriesInternal.
    /// </summary>
    public interface IObjectModelsInternal : IObjectModels
    {
        IEnumerable<ObjectKey> GetParentKeysForTrack (Track track);
        
        /// <summary>
        /// Returns T directly, as GetCheckedInstance on IObjectModels does, with no callback.
        /// </summary>
        T GetWeakInstance<T> (ObjectKey key) where T : ObjectModel;
        
        /// <summary>
        /// Takes one model or many; IsLegacyUpdateIndexesRequired below reports whether this update
        /// is needed.
        /// </summary>
        void LegacyUpdateIndexes (ObjectModel model);
        void LegacyUpdateIndexes (IEnumerable<ObjectModel> models);
        
        bool IsLegacyUpdateIndexesRequired { get; }
    }
}
