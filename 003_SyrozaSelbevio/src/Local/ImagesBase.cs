/*
 * Loads images by URI for main-thread callers, looking first in an in-memory LRU cache, then in an
 * on-disk file store, then on the web when the service is reachable. Public Get, GetPath and
 * store-for-source calls turn a URI and a size into a request. Requests for the same URI are
 * merged into one collection, tracked in requests_by_uri and queued for up to three background
 * workers, which serve store-backed requests before web ones. Workers decode bytes with the
 * subclass's background hook and save fresh downloads to the store. They then hop to the main
 * thread to convert, cache and hand out the result, and request callbacks are posted to the main
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Android.Graphics;

using Hyena;
using Hyena.Net;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Threading;
using Syroza.Util;


namespace Syroza.Selbevio.Local
{
    /// <summary>
    /// TBackgroundThreadImage is what a worker builds from downloaded bytes or a stored file.
    /// TMainThreadImage is what the cache holds and callers receive, and it is produced from the
    /// former on the main thread. Subclasses supply the three Process...Impl conversions.
    /// </summary>
    public abstract class ImagesBase<TBackgroundThreadImage, TMainThreadImage>
        where TMainThreadImage : class
    {
        /// <summary>
        /// Receives the caller's original URI, the store file path (null when there is none) and
        /// whether the request ended by cancellation.
        /// </summary>
        public delegate void ImagePathCallback (Uri uri, string path, bool cancelled = false);
        /// <summary>
        /// Receives the caller's original URI, the image (null on failure or cancellation) and
        /// whether the request ended by cancellation.
        /// </summary>
        public delegate void ImageStoreCallback (Uri uri, TMainThreadImage image, bool cancelled = false);

        private const string TAG = "Images";
        
        /// <summary>
        /// Square edge lengths in pixels of the two legacy stored variants.
        /// </summary>
        private const int STORE_SIZE_SMALL = 200, STORE_SIZE_LARGE = 640;

        // Sizes for local offline store.
        private readonly int[] LEGACY_SIZES = new[] { STORE_SIZE_SMALL, STORE_SIZE_LARGE };
        /// <summary>
        /// Sizes fetched into the store for a source: the constructor argument, or the legacy pair
        /// when that is null.
        /// </summary>
        private readonly int[] offline_store_sizes;
        /// <summary>
        /// Legacy sizes united with offline_store_sizes, with duplicates removed and sorted
        /// ascending. GetImageRequestUri relies on this order to binary-search it, and
        /// GetCachedImage to walk it from largest down.
        /// </summary>
        private int[] fetch_sizes;

        /// <summary>
        /// The store named "images", opened once in Initialize; every read and write below first
        /// checks IsAvailable.
        /// </summary>
        protected FileStorage Store { get; private set; }
        public bool StoreAvailable { get { return Store.IsAvailable; }}

        /// <summary>
        /// Raised each time the file store reports a state change.
        /// </summary>
        public event Action StoreStateChanged;

        /// <summary>
        /// Pending request collections whose URI already exists in the store; GetNextRequest drains
        /// these before web_requests.
        /// </summary>
        private readonly LinkedList<ImageRequestBase> store_requests = new LinkedList<ImageRequestBase>();
        /// <summary>
        /// Pending request collections that must be fetched over HTTP.
        /// </summary>
        private readonly LinkedList<ImageRequestBase> web_requests = new LinkedList<ImageRequestBase>();
        /// <summary>
        /// Guards both queues and thread_count.
        /// </summary>
        private readonly object queue_lock = new object();
        /// <summary>
        /// One collection per URI that is queued or in flight, guarded by locking the dictionary
        /// itself. A worker removes the entry once it finishes that URI, so a later Get starts a
        /// new load.
        /// </summary>
        private readonly IDictionary<Uri, ImageRequestCollection> requests_by_uri
            = new Dictionary<Uri, ImageRequestCollection>(50);

        /// <summary>
        /// Workers started or waiting to start; QueueRequest increments it and a worker decrements
        /// it after finding both queues empty.
        /// </summary>
        private volatile int thread_count;
        private const int MAX_THREADS = 3;
        
        /// <summary>
        /// Chooses FIFO (true) or LIFO (false) order when GetNextRequest takes from a queue.
        /// </summary>
        private volatile bool take_from_front;
        
        /// <summary>
        /// Main-thread images keyed by request URI; a null entry counts as a miss everywhere it is
        /// read.
        /// </summary>
        private IDictionary<Uri, TMainThreadImage> cache;
        
        /// <summary>
        /// Builds its own LRU cache holding cacheSize entries.
        /// </summary>
        public ImagesBase (int cacheSize, int[] offlineStoreSizes = null)
        {
            cache = new Hyena.Collections.LruCache<Uri, TMainThreadImage> (cacheSize);
            offline_store_sizes = offlineStoreSizes ?? LEGACY_SIZES;
            Initialize (offlineStoreSizes);
        }
        
        protected IDictionary<Uri, TMainThreadImage> Cache {
            get { return cache; }
        }
        
        /// <summary>
        /// Uses the supplied dictionary as the cache, so its own eviction rules apply.
        /// </summary>
        public ImagesBase (IDictionary<Uri, TMainThreadImage> lruCache, int[] offlineStoreSizes = null)
        {
            cache = lruCache;
            offline_store_sizes = offlineStoreSizes ?? LEGACY_SIZES;
            Initialize (offlineStoreSizes);
        }
        
        /// <summary>
        /// Builds fetch_sizes and subscribes to the store. For example, offline sizes {200, 720}
        /// with the legacy {200, 640} give {200, 640, 720}. A store that is already available runs
        /// the state handler at once instead of waiting for an event.
        /// </summary>
        private void Initialize (int[] offlineStoreSizes)
        {
            fetch_sizes = LEGACY_SIZES
                .Union (offline_store_sizes)
                .OrderBy (n => n)
                .ToArray ();

            Store = FileStorage.GetStorage ("images");
            Store.StateChanged += OnStoreStateChanged;
            if (Store.IsAvailable) {
                OnStoreStateChanged (Store, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Offline fallback is decided by the current session state. The wrapped callback reports
        /// originalUri rather than the sized request URI, so callers can match results to their own
        /// keys.
        /// </summary>
        public ICancelable Get (Uri originalUri, int width, int height, ImageStoreCallback callback)
        {
            var requestUri = GetImageRequestUri (originalUri, width, height);
            ImageStoreCallback wrappedCallback = (u, img, c) => callback (originalUri, img, c);
            return Get (new ImageRequest (requestUri, wrappedCallback));
        }

        /// <summary>
        /// Same as the other overload, except that the caller decides whether the fallback to a
        /// stored size applies.
        /// </summary>
        public ICancelable Get (Uri originalUri, int width, int height, ImageStoreCallback callback, bool isOffline)
        {
            var requestUri = GetImageRequestUri (originalUri, width, height, isOffline);
            ImageStoreCallback wrappedCallback = (u, img, c) => callback (originalUri, img, c);
            return Get (new ImageRequest (requestUri, wrappedCallback));
        }

        /// <summary>
        /// Loads uri exactly as given, with no resizing. CacheOnCompletion is false, so a web
        /// download is not written to the store unless another request merged on the same URI asks
        /// for caching.
        /// </summary>
        public ICancelable GetFromRawUri (Uri uri, ImageStoreCallback callback)
        {
            var request = new ImageRequest (uri, callback) {
                CacheOnCompletion = false
            };
            return Get (request);
        }

        /// <summary>
        /// Serves the exact URI if the store holds it. Otherwise it serves the largest stored
        /// square variant that is at least minSize, or reports a null image.
        /// </summary>
        public void GetCachedImage (Uri uri, int minSize, ImageStoreCallback callback)
        {
            if (Store.IsAvailable && Store.Has (uri)) {
                Get (new ImageRequest (uri, callback));
            } else {
                // Walks sizes from largest down and stops below minSize. With fetch_sizes {200,
                // 640} and minSize 300, only 640 is tried; 200 breaks the loop.
                for (int i = fetch_sizes.Length - 1; i >= 0; i--) {
                    var size = fetch_sizes[i];
                    if (size < minSize) {
                        break;
                    }
                    var bestAvailableCacheSize = GetImageRequestUri (uri, size, size, false);
                    if (Store.IsAvailable && Store.Has (bestAvailableCacheSize)) {
                        Get (new ImageRequest (bestAvailableCacheSize, callback));
                        return;
                    }
                }
                
                // No stored variant is large enough, so a null image is reported directly on the
                // calling thread.
                if (callback != null) {
                    callback (uri, null, false);
                }
            }
        }
        
        /// <summary>
        /// Three outcomes: no store gives a null path, a stored file gives its path at once, and
        /// otherwise a PathRequest is queued. The first two return a fresh token whose cancellation
        /// has no effect.
        /// </summary>
        public ICancelable GetPath (Uri originalUri, int width, int height, ImagePathCallback callback)
        {
            var uri = GetImageRequestUri (originalUri, width, height);
            if (!Store.IsAvailable) {
                ThreadAssist.ProxyToMain (delegate { callback (originalUri, null, false); });
                return new CancellationTokenSlim ();
            } else if (Store.Has (uri)) {
                ThreadAssist.ProxyToMain (delegate {
                    callback (originalUri, Store.GetPath (uri), false);
                });
                return new CancellationTokenSlim ();
            } else {
                ImagePathCallback wrappedCallback = (u, path, c) => callback (originalUri, path, c);
                return Get (new PathRequest (uri, wrappedCallback));
            }
        }

        /// <summary>
        /// Offline fallback applies whenever the service is not accessible.
        /// </summary>
        private Uri GetImageRequestUri (Uri originalUri, int width, int height)
        {
            return GetImageRequestUri (originalUri, width, height, !Session.IsSelbevioServiceAccessible);
        }

        /// <summary>
        /// Maps an image and a size to the server's sized URI. In offline mode, when that exact
        /// size is neither cached nor stored, it substitutes the closest stored square size, and
        /// then tries the large-resolution file name in place of the extra-large one.
        /// </summary>
        private Uri GetImageRequestUri (Uri originalUri, int width, int height, bool isOfflineMode)
        {
            Conditions.CheckNotNull (originalUri, "originalUri");
            Conditions.CheckGreaterOrEqual (width, 1, "width");
            Conditions.CheckGreaterOrEqual (height, 1, "height");

            var w = width;
            var h = height;

            var uri = ImageServer.GetImageUri (originalUri, w, h);
            // A hit in memory (non-null) or on disk keeps the exact sized URI and skips the
            // fallback.
            var isInCache = cache.TryGetValue (uri, out TMainThreadImage stuff) && stuff != null || Store.IsAvailable && Store.Has (uri);
            
            // If offline mode, request an image from the store that is the same size to, but not smaller
            // than the requested dimensions.
            if (!isInCache && isOfflineMode && Store.IsAvailable) {
                // Keeps fetch_sizes' ascending order, which Array.BinarySearch below requires.
                var availImageStores = fetch_sizes.Where (val => {
                    var u = ImageServer.GetImageUri (originalUri, val, val);
                    return Store.Has (u);
                }).ToArray ();

                if (availImageStores.Length > 0) {                   
                    // Get the closest size available in the store, if no value is greater, used the biggest available
                    var size = w > h ? w : h;
                    // The larger edge is rounded up to the next stored size, or down to the
                    // largest one. With stored {200, 640}: 300x250 searches 300, gets ~1 and picks
                    // 640; 800 gets ~2, which is past the end, so it picks 640; 200 matches
                    // exactly.
                    var index = Array.BinarySearch (availImageStores, size);
                    if (index < 0) {
                        index = ~index;
                        var newIndex = index >= availImageStores.Length ? availImageStores.Length - 1 : index;
                        h = w = availImageStores.ElementAt (newIndex);
                    } else {
                        h = w = availImageStores.ElementAt (index);
                    }
                }
                // Build the new uri for the available store size
                uri = ImageServer.GetImageUri (originalUri, w, h);

                // If the new uri is not in stoe, since the legacy large and xlarge iamges both use .largeResolutionImage for the file name
                // Check again with .largeResolutionImage instead, e.g. 640 instead of 720.
                if (Store.IsAvailable && !Store.Has (uri)) {
                    // Swaps XLARGE_RES_FILENAME for LARGE_RES_FILENAME, in the query if it appears
                    // there and otherwise in the path. The swapped URI is kept only if the store
                    // has it.
                    var builder = new UriBuilder (uri);
                    if (uri.Query != null && uri.Query.Length > 0 && uri.Query.Contains (ImageServer.XLARGE_RES_FILENAME)) {
                        builder.Query = builder.Query.TrimStart ('?').Replace (ImageServer.XLARGE_RES_FILENAME, ImageServer.LARGE_RES_FILENAME);
                    } 
                    // Check if there's a poster at the end of the path
                    else if (UriUtil.PathAndQuery (uri).Length > 0 && UriUtil.PathAndQuery (uri).Contains (ImageServer.XLARGE_RES_FILENAME)) {
                        builder.Path = builder.Path.Replace (ImageServer.XLARGE_RES_FILENAME, ImageServer.LARGE_RES_FILENAME);
                    }
                    uri = Store.Has (builder.Uri) ? builder.Uri : uri;
                }
            }               
            return uri;
        }

        /// <summary>
        /// For a playlist, it waits for the Tracks Loaded event before collecting URIs, and the
        /// handler detaches itself so the work runs once. A playlist with null Tracks is logged and
        /// its callback is never invoked. Other sources proceed at once.
        /// </summary>
        public void StoreImagesForSource (Source source, Action<Source, bool> callback)
        {
            if (!Store.IsAvailable) {
                callback (source, false);
                return;
            }

            if (source is Playlist) {
                if (source.Tracks == null) {
                    Log.Wtf (TAG, "source.Tracks was null! source: {0} TrackKeys: {1}",
                        source.ObjectKey,
                        source.TrackKeys == null ? "null" : source.TrackKeys.Length.ToString ());
                    return;
                }

                EventHandler<ModelLoadedEventArgs> tracksLoaded = null;
                tracksLoaded = (o, e) => {
                    source.Tracks.Loaded -= tracksLoaded;
                    StoreImagesForReadySource (source, callback);
                };
                source.Tracks.Loaded += tracksLoaded;
            } else {
                StoreImagesForReadySource (source, callback);
            }
        }

        /// <summary>
        /// Queues every offline size missing from the store for the source and, for a playlist,
        /// each loaded track. It reports to callback once, after every queued URI has come back.
        /// </summary>
        private void StoreImagesForReadySource (Source source, Action<Source, bool> callback)
        {
            if (!Store.IsAvailable) {
                callback (source, false);
                return;
            }
            
            // A sorted set with a case-insensitive string comparer, so an icon shared by the
            // playlist and several tracks is requested only once.
            var uris = new SortedSet<Uri> (new UriComparer ());
            if (source is Playlist) {
                AddImagesToStoreForSource (source, uris);

                if (source.Tracks != null && source.Tracks.IsLoaded) {
                    foreach (var track in source.Tracks) {
                        AddImagesToStoreForSource (track, uris);
                    }
                } else {
                    Log.Warning (TAG, "This shouldn't have happened.");
                }
            } else {
                AddImagesToStoreForSource (source, uris);
            }

            bool allOk = true;
            // Each result removes its URI from the set. When the set empties, the caller is told
            // once, with false if any image came back null.
            ImageStoreCallback cb = (uri, image, cancelled) => {
                allOk = allOk && image != null;
                uris.Remove (uri);
                if (uris.Count == 0) {
                    callback (source, allOk);
                }
            };
            
            if (uris.Count > 0) {
                foreach (var uri in uris) {
                    Get (new ImageRequest (uri, cb));
                }
            } else {
                // Nothing is missing from the store, so success is reported right away.
                callback (source, true);
            }
        }

        /// <summary>
        /// Central entry point: it merges a request into any in-flight collection for the same URI,
        /// answers from the store or cache when it can, and otherwise registers and queues a new
        /// collection. It returns the caller's own token in every case.
        /// </summary>
        private ICancelable Get (ImageRequestBase request)
        {
            Conditions.CheckNotNull (request, "request");
            
            // Don't start multiple requests for the same URI.
            var requestUri = request.Uri;
            lock (requests_by_uri) {
                if (requests_by_uri.TryGetValue (requestUri, out ImageRequestCollection requestCollection)) {
                    // Joining an existing load: caching is wanted if any member asks for it, and
                    // Add immediately replays any result that is already known.
                    requestCollection.CacheOnCompletion |= request.CacheOnCompletion;
                    requestCollection.Add (request);
                    return request.CancellationToken;
                }
                else {
                    requestCollection = new ImageRequestCollection (requestUri) {
                        request
                    };
                    requestCollection.CacheOnCompletion = request.CacheOnCompletion;
                }

                // Fast paths: a path request whose file exists, or an image request already in
                // memory, is answered on the main thread. In that case the new collection is
                // neither registered nor queued.
                var existsInStore = Store.IsAvailable && Store.Has (requestUri);
                if (request is PathRequest && existsInStore) {
                    Hyena.ThreadAssist.ProxyToMainAlways (delegate { request.NotifyPathReady (Store.GetPath (requestUri)); });
                    return request.CancellationToken;
                } else if (request is ImageRequest && cache.TryGetValue (requestUri, out TMainThreadImage cachedImage) && cachedImage != null) {
                    ThreadAssist.ProxyToMainAlways (delegate { DispatchLoadedImage (request, cachedImage); });
                    return request.CancellationToken;
                }

                requests_by_uri.Add (requestUri, requestCollection);
                // Collections whose file is already stored go to store_requests, so disk reads are
                // served ahead of network loads.
                QueueRequest (requestCollection, existsInStore ? store_requests : web_requests);
                return request.CancellationToken;
            }
        }

        /// <summary>
        /// Adds the source icon's URI for each offline size that the store lacks; nothing is added
        /// when the store is unavailable.
        /// </summary>
        private void AddImagesToStoreForSource (Source source, SortedSet<Uri> uris)
        {
            if (!Store.IsAvailable) {
                return;
            }

            foreach (var size in offline_store_sizes) {
                var uri = ImageServer.GetImageUri (source.IconUri, size, size);
                if (!Store.Has (uri)) {
                    uris.Add (uri);
                }
            }
        }
        
        /// <summary>
        /// Subclass hooks: main-thread conversion, and background decoding from downloaded bytes or
        /// from a stored file's URI. Exceptions from all three are caught and logged, and they
        /// yield null or default.
        /// </summary>
        protected abstract TMainThreadImage ProcessImageOnMainThreadImpl (TBackgroundThreadImage image);
        protected abstract TBackgroundThreadImage ProcessImageInBackgroundImpl (byte[] bytes);
        protected abstract TBackgroundThreadImage ProcessImageInBackgroundImpl (Uri uri);

        /// <summary>
        /// Logs the new availability and forwards the change to StoreStateChanged subscribers.
        /// </summary>
        private void OnStoreStateChanged (object sender, EventArgs e)
        {
            Log.Info (TAG, "ImageStore store available: {0}", StoreAvailable);
            if (StoreStateChanged != null) {
                StoreStateChanged ();
            }
        }
        
        /// <summary>
        /// Appends the collection to the queue's tail and, while fewer than MAX_THREADS workers
        /// exist, reserves a slot. That worker starts off the main thread only when Session raises
        /// ConnectionStatusInitialized, after which the handler detaches. The slot is released only
        /// by the worker itself once both queues are empty.
        /// </summary>
        private void QueueRequest (ImageRequestBase request, LinkedList<ImageRequestBase> queue)
        {
            lock (queue_lock) {
                queue.AddLast (request);
                if (thread_count < MAX_THREADS) {
                    ++thread_count;
                    EventHandler processQueuesHandler = null;
                    processQueuesHandler = (sender, e) => {
                        Session.ConnectionStatusInitialized -= processQueuesHandler;
                        ThreadAssist.InvokeOffMainThread (ProcessQueues);
                    };
                    Session.ConnectionStatusInitialized += processQueuesHandler;
                }
            }
        }

        /// <summary>
        /// Hops to the main thread, converts the background image and caches it before checking
        /// cancellation. A later request then hits the cache even if every current caller gave up.
        /// </summary>
        private void DispatchLoadedImage (ImageRequestBase request, TBackgroundThreadImage image)
        {
            if (!ThreadAssist.InMainThread) {
                ThreadAssist.ProxyToMain (delegate { DispatchLoadedImage (request, image); });
                return;
            }

            ThreadAssist.AssertInMainThread ();

            TMainThreadImage mainThreadImage = null;
            // A default background image skips conversion and caching, so callers receive null.
            if (!ReferenceEquals (image, null)) {
                mainThreadImage = ProcessImageOnMainThread (image);
                cache.Add (request.Uri, mainThreadImage);
            }
            
            if (request.IsCancelled) {
                return;
            }

            DispatchLoadedImage (request, mainThreadImage);
        }

        /// <summary>
        /// Final delivery to the request or collection on the main thread.
        /// </summary>
        private void DispatchLoadedImage (ImageRequestBase request, TMainThreadImage image)
        {
            if (!ThreadAssist.InMainThread) {
                ThreadAssist.ProxyToMain (delegate { DispatchLoadedImage (request, image); });
                return;
            }
            
            ThreadAssist.AssertInMainThread ();

            // Callback exceptions are logged so they do not escape the main-thread dispatch.
            try {
                request.NotifyImageReady (image);
            } catch (Exception e) {
                Log.Error (TAG, e, "Exception calling callback.");
            }
        }

        /// <summary>
        /// Conversion failures are logged and return null, which callers receive as a failed load.
        /// </summary>
        private TMainThreadImage ProcessImageOnMainThread (TBackgroundThreadImage image)
        {
            TMainThreadImage mainThreadImage = null;
            try {
                mainThreadImage = ProcessImageOnMainThreadImpl (image);
            } catch (Exception e) {
                Log.Error (TAG, e, "Image load failed");
            }

            return mainThreadImage;
        }

        /// <summary>
        /// Takes the next collection under queue_lock, emptying store_requests before touching
        /// web_requests. It returns null when both queues are empty, which ends a worker.
        /// </summary>
        private ImageRequestBase GetNextRequest ()
        {
            ImageRequestBase currentRequest = null;
            lock (queue_lock) {
                LinkedList<ImageRequestBase> nextQueue = null;
                if (store_requests.Count > 0) {
                    nextQueue = store_requests;
                } else if (web_requests.Count > 0) {
                    nextQueue = web_requests;
                }

                if (nextQueue != null) {
                    if (take_from_front) {
                        currentRequest = nextQueue.First.Value;
                        nextQueue.RemoveFirst ();
                    } else {
                        currentRequest = nextQueue.Last.Value;
                        nextQueue.RemoveLast();
                    }
                }
            }

            return currentRequest;
        }

        /// <summary>
        /// Worker loop that runs off the main thread until both queues are empty. For each
        /// collection it loads the image, reports the store path, then dispatches the image.
        /// Whatever happens, the URI is removed from requests_by_uri.
        /// </summary>
        private void ProcessQueues ()
        {
            ThreadAssist.AssertNotInMainThread ();
            var requestDispatched = false;
            while (true) {
                var request = GetNextRequest ();
                if (request == null) {
                    break;
                }
                
                requestDispatched = false;
                var image = default (TBackgroundThreadImage);
                try {
                    // Skips collections whose callers all cancelled; CheckCompletion also sends
                    // them their cancelled callbacks.
                    if (request.CheckCompletion ()) {
                        continue;
                    }

                    image = ProcessRequest (request);

                    // A path is reported only when an image was produced and the file is in the
                    // store; after a web download, that is the file just saved.
                    string path = null;
                    if (image != null && Store.IsAvailable && Store.Has (request.Uri)) {
                        path = Store.GetPath (request.Uri);
                    }

                    // Path callers are answered here, before image conversion begins on the main
                    // thread.
                    request.NotifyPathReady (path);

                    if (request.CheckCompletion ()) {
                        requestDispatched = true;
                        continue;
                    }

                    // image could be null if not cached or an error occurred
                    DispatchLoadedImage (request, image);
                } finally {
                    // Taken under the same lock that Get uses, so a request arriving now either
                    // joins before removal or starts a fresh load afterward.
                    lock (requests_by_uri) {
                        if (!request.CheckCompletion () && requestDispatched) {
                            requestDispatched = false;
                            DispatchLoadedImage (request, image);
                        }
                        requests_by_uri.Remove (request.Uri);
                    }
                }
            }

            // Releases this worker's slot after both queues have been drained.
            lock (queue_lock) {
                thread_count--;
            }
        }

        /// <summary>
        /// Prefers the stored copy. With no stored copy and no accessible service, the result is
        /// default, which is later dispatched as a null image.
        /// </summary>
        private TBackgroundThreadImage ProcessRequest (ImageRequestBase imageLoadRequest)
        {
            ThreadAssist.AssertNotInMainThread ();

            var image = default (TBackgroundThreadImage);
            if (Store.IsAvailable && Store.Has (imageLoadRequest.Uri)) {
                image = LoadImageFromStore (imageLoadRequest);
            } else if (Session.IsSelbevioServiceAccessible) {
                image = LoadImageFromWeb (imageLoadRequest);
            }
            return image;
        }

        /// <summary>
        /// Decode failures are logged and produce default instead of throwing into the worker loop.
        /// </summary>
        private TBackgroundThreadImage ProcessImageInBackground (byte[] bytes)
        {
            try {
                return ProcessImageInBackgroundImpl (bytes);
            } catch (Exception e) {
                Log.Error (TAG, e, "Image decode failed");
                return default (TBackgroundThreadImage);
            }
        }

        /// <summary>
        /// Load failures from the stored file are logged and produce default.
        /// </summary>
        private TBackgroundThreadImage ProcessImageInBackground (Uri uri)
        {
            var image = default (TBackgroundThreadImage);
            try {
                image = ProcessImageInBackgroundImpl (uri);
            } catch (Exception e) {
                Log.Error (TAG, e, "Image load failed");
                image = default (TBackgroundThreadImage);
            }

            return image;
        }

        /// <summary>
        /// Performs one HTTP fetch and blocks the worker until the response handler has run. It
        /// returns default when the request is already complete, on a failed status, on a length
        /// mismatch or on a decode failure.
        /// </summary>
        private TBackgroundThreadImage LoadImageFromWeb (ImageRequestBase imageLoadRequest)
        {
            var image = default (TBackgroundThreadImage);
            var uri = imageLoadRequest.Uri;

            if (imageLoadRequest.CheckCompletion ()) {
                return image;
            }

            // The worker waits on this event. The finally in the handler sets it even when the
            // handler returns early or throws, so the wait ends.
            var loaded = new ManualResetEvent (false);
            Hyena.Net.HttpClient wc = new Hyena.Net.HttpClient();
            
            wc.PerformHttp(
                // Request URL
                uri,
                // Response handler
                delegate (HttpRequestState request) {
                    try {
                    
                    if (imageLoadRequest.CheckCompletion ()) {
                        return;
                    }

                    // Decoding happens only if the raw body length equals the response
                    // ContentLength, so truncated downloads are neither decoded nor stored.
                    if (request.Response != null && (int)request.Response.StatusCode == STORE_SIZE_SMALL) {
                        var expectedLength = request.Response.ContentLength;
                        var responseLength = request.ResponseDataRaw.Length;
                        if (responseLength != expectedLength) {
                            Log.Error (TAG, "Expected response size {0} but got {1}, ignoring", expectedLength, responseLength);
                        } else {
                            image = ProcessImageInBackground (request.ResponseDataRaw);
                            // Raw bytes are written to the store only after they decoded
                            // successfully, and only if some merged caller wanted caching.
                            if (imageLoadRequest.CacheOnCompletion && image != null) {
                                SaveImageToStore (uri, request.ResponseDataRaw);
                            }
                        }
                    } else {
                        // A missing response is logged with code -1.
                        var statusCode = request.Response != null ? (int)request.Response.StatusCode : -1;
                        Log.Info (TAG, "Failed to load image {0}. Code: {1}", uri, statusCode);
                    }
                    
                    } catch (Exception e) {
                        Log.Error (TAG, e, "Error trying to load/cache url from web: {0}", uri);
                    } finally {
                        loaded.Set ();
                    }
                },
                null,
                ResponsePriority.Auto
            );
            
            loaded.WaitOne ();

            return image;
        }
        
        /// <summary>
        /// Decodes the stored file through the subclass's URI hook.
        /// </summary>
        private TBackgroundThreadImage LoadImageFromStore (ImageRequestBase imageLoadRequest)
        {
            return ProcessImageInBackground (imageLoadRequest.Uri);
        }
        
        /// <summary>
        /// Writes under the request URI, which makes later Store.Has checks for it succeed; the
        /// result is ignored.
        /// </summary>
        private void SaveImageToStore (Uri uri, byte [] bytes)
        {
            if (Store.IsAvailable) {
                var result = Store.PutBytes (uri, bytes);
            }
        }

        /// <summary>
        /// Orders URIs by their string form, ignoring case, so URIs that differ only in case count
        /// as one entry in a SortedSet.
        /// </summary>
        private class UriComparer : IComparer<Uri>
        {
            public int Compare (Uri x, Uri y)
            {
                return String.Compare (x.ToString (), y.ToString (), StringComparison.OrdinalIgnoreCase);
            }
        }
        
        /// <summary>
        /// One caller's interest in a URI. Notifications are dropped once it is cancelled or
        /// complete. Mutex serialises completion checks with callbacks so a caller is not answered
        /// after completing.
        /// </summary>
        private abstract class ImageRequestBase
        {
            private const string TAG = "ImageRequestBase";

            private readonly Uri uri;
            private bool complete;
            private readonly CancellationTokenSlim cancellation_token = new CancellationTokenSlim ();
            private readonly object mutex = new object ();
            private bool cache_on_completion = true;

            protected ImageRequestBase (Uri uri)
            {
                this.uri = Conditions.CheckNotNull (uri, "uri");
            }

            public bool CacheOnCompletion {
                get { return cache_on_completion; }
                set { cache_on_completion = value; }
            }

            protected object Mutex { get { return mutex; } }

            /// <summary>
            /// Subclasses set this through MarkComplete once their callback has been delivered.
            /// </summary>
            public virtual bool IsComplete {
                get {
                    lock(Mutex) {
                        return complete;
                    }
                }
            }

            public Uri Uri { get { return uri; } }
            public ICancelable CancellationToken { get { return cancellation_token; } }

            public virtual bool IsCancelled {
                get { return cancellation_token.IsCancellationRequested; }
            }

            /// <summary>
            /// Ignored after cancellation or completion. Callback exceptions are logged rather than
            /// thrown to the worker.
            /// </summary>
            public void NotifyPathReady (string path)
            {
                if (IsCancelled) {
                    return;
                }

                lock (Mutex) {
                    if (IsComplete) {
                        return;
                    }

                    try {
                        OnPathReady (path);
                    } catch (Exception e) {
                        Log.Error (TAG, e, "Exception during an ImageStore path callback.");
                    }
                }
            }

            /// <summary>
            /// Same gating as NotifyPathReady, for the image result.
            /// </summary>
            public void NotifyImageReady (TMainThreadImage image)
            {
                if (IsCancelled) {
                    return;
                }

                lock (Mutex) {
                    if (IsComplete) {
                        return;
                    }

                    try {
                        OnImageReady (image);
                    } catch (Exception e) {
                        Log.Error (TAG, e, "Exception during an ImageStore image callback.");
                    }
                }
            }

            /// <summary>
            /// Turns a pending cancellation into one OnCancelled call and marks the request
            /// complete, so a cancelled caller hears back once with cancelled set. Returns the
            /// completion state.
            /// </summary>
            public virtual bool CheckCompletion ()
            {
                lock (Mutex) {
                    if (!IsComplete && IsCancelled) {
                        OnCancelled ();
                        MarkComplete ();
                    }
                    return IsComplete;
                }
            }

            protected void MarkComplete ()
            {
                lock (Mutex) {
                    complete = true;
                }
            }

            protected virtual void OnPathReady (string path) {}
            protected virtual void OnImageReady (TMainThreadImage image) {}
            protected virtual void OnCancelled () {}
        }

        /// <summary>
        /// Completes on its first path notification; image notifications reach the base no-op and
        /// leave it pending.
        /// </summary>
        private class PathRequest : ImageRequestBase
        {
            private readonly ImagePathCallback callback;

            public PathRequest (Uri uri, ImagePathCallback callback) : base (uri)
            {
                this.callback = Conditions.CheckNotNull (callback, "callback");
            }

            protected override void OnPathReady(string path)
            {
                InvokeCallback (path);
                MarkComplete ();
            }

            protected override void OnCancelled()
            {
                InvokeCallback (null, true);
            }

            /// <summary>
            /// The caller sees the request URI, which public wrappers replace with the original
            /// URI.
            /// </summary>
            private void InvokeCallback (string path, bool cancelled = false)
            {
                ThreadAssist.ProxyToMain (delegate { callback (Uri, path, cancelled); });
            }
        }

        /// <summary>
        /// Completes on its first image notification; path notifications reach the base no-op and
        /// leave it pending.
        /// </summary>
        private class ImageRequest : ImageRequestBase
        {
            private readonly ImageStoreCallback callback;

            public ImageRequest (Uri uri, ImageStoreCallback callback) : base (uri)
            {
                this.callback = Conditions.CheckNotNull (callback, "callback");
            }

            protected override void OnImageReady(TMainThreadImage image)
            {
                InvokeCallback (image);
                MarkComplete ();
            }

            protected override void OnCancelled()
            {
                InvokeCallback (null, true);
            }

            private void InvokeCallback (TMainThreadImage image, bool cancelled = false)
            {
                ThreadAssist.ProxyToMain (delegate { callback (Uri, image, cancelled); });
            }
        }
        
        /// <summary>
        /// Shared load for every caller of one URI. It fans results out to unfinished members,
        /// remembers the path and image for later joiners, and becomes complete when no members
        /// remain.
        /// </summary>
        private class ImageRequestCollection : ImageRequestBase, IEnumerable<ImageRequestBase>
        {
            private WeakReference image_ref;
            private readonly List<ImageRequestBase> requests = new List<ImageRequestBase> ();
            private Option<string> maybe_path = Option.Absent<string> ();

            public ImageRequestCollection (Uri uri) : base (uri)
            {
            }

            /// <summary>
            /// Cancelled only when every member is; an empty collection counts as cancelled.
            /// </summary>
            public override bool IsCancelled {
                get {
                    lock(Mutex) {
                        foreach (var r in requests) {
                            if (!r.IsCancelled) {
                                return false;
                            }
                        }
                        return true;
                    }
                }
            }

            /// <summary>
            /// Complete when every member is; reading it also prunes finished members.
            /// </summary>
            public override bool IsComplete {
                get {
                    lock(Mutex) {
                        return CheckCompletion ();
                    }
                }
            }

            /// <summary>
            /// Accepts only a URI that matches on host, path and query, ignoring case. A late
            /// joiner immediately gets any path and image already delivered, and it is kept only if
            /// that did not complete it.
            /// </summary>
            public void Add (ImageRequestBase request)
            {
                Conditions.CheckNotNull (request, "request");
                Conditions.Check (Uri.Compare (request.Uri, Uri, UriComponents.Host
                    | UriComponents.Path | UriComponents.Query, UriFormat.SafeUnescaped,
                    StringComparison.OrdinalIgnoreCase) == 0,
                    "Request for {0} added to a collection for the differing URI {1}",
                    request.Uri, Uri);

                lock(Mutex) {
                    if (maybe_path.IsPresent) {
                        request.NotifyPathReady (maybe_path.Value);
                    }

                    if (image_ref != null) {
                        // The image is held weakly, so a joiner arriving after it was collected
                        // receives null.
                        var img = image_ref.IsAlive ? (TMainThreadImage)image_ref.Target : null;
                        request.NotifyImageReady (img);
                    }

                    if (request.CheckCompletion ()) {
                        return;
                    }
                    
                    requests.Add (request);
                }
            }

            /// <summary>
            /// Checks every member, so each cancelled member gets its OnCancelled callback even
            /// after another is found pending. Pruning then marks the collection complete if none
            /// remain.
            /// </summary>
            public override bool CheckCompletion ()
            {
                lock(Mutex) {
                    var complete = true;
                    foreach (var r in requests) {
                        complete = r.CheckCompletion () && complete;
                    }

                    RemoveCompletedRequests ();

                    return complete;
                }
            }

            /// <summary>
            /// Remembers the path for joiners, forwards it to unfinished members, then prunes.
            /// </summary>
            protected override void OnPathReady (string path)
            {
                maybe_path = Option.Of (path);
                foreach (var r in requests) {
                    if (!r.CheckCompletion ()) {
                        r.NotifyPathReady (path);
                    }
                }

                RemoveCompletedRequests ();
            }

            /// <summary>
            /// Remembers the image weakly for joiners, forwards it to unfinished members, then
            /// prunes.
            /// </summary>
            protected override void OnImageReady (TMainThreadImage image)
            {
                image_ref = new WeakReference (image);
                foreach (var r in requests) {
                    if (!r.CheckCompletion ()) {
                        r.NotifyImageReady (image);
                    }
                }

                RemoveCompletedRequests ();
            }

            /// <summary>
            /// Iterates backwards so RemoveAt does not skip entries; an emptied collection marks
            /// itself complete.
            /// </summary>
            private void RemoveCompletedRequests ()
            {
                lock (Mutex) {
                    for (var i = requests.Count - 1; i >= 0; --i) {
                        if (requests[i].IsComplete) {
                            requests.RemoveAt (i);
                        }
                    }

                    if (requests.Count == 0) {
                        MarkComplete ();
                    }
                }
            }

            /// <summary>
            /// Enumerates the live member list directly, without holding Mutex.
            /// </summary>
            public IEnumerator<ImageRequestBase> GetEnumerator ()
            {
                return requests.GetEnumerator ();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
            {
                return GetEnumerator ();
            }
        }
    }
}
