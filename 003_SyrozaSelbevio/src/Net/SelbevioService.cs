/*
 * Binds the client to the service's HTTP API. Each typed Invoke, Get or collection helper creates
 * a SelbevioResult and two callbacks, then hands them to InvokeCore. InvokeCore tags the query
 * with the method name and API version and posts it through the OAuth base class. It parses the
 * JSON reply and then, on the main thread, passes the reply's "result" member to the populate
 * callback before the completion callback runs. List helpers return an empty model at once that
 * fills in later, and InvokeCached can serve such lists from a request cache. A lock-guarded
 * MaintenanceMode is read from responses and, while active, makes InvokeCore refuse requests
 * unless a caller opts out.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data.Updates;
using Hyena;
using Hyena.Json;
using Hyena.Net;
using Hyena.Net.OAuth;
using System.Linq;
using System.Collections.ObjectModel;

namespace Syroza.Selbevio.Net
{
    /// <summary>
    /// The main "Server binding" of the Selbevio Service.
    /// In here we turn requests to the Selbevio API into live OAuth requests and pass back a structured ModelList.
    /// </summary>
    public abstract partial class SelbevioService : OAuthWebService
    {
        private const string TAG = "SelbevioService";
        private const int LRU_CACHE_SIZE = 32;
        /// <summary>
        /// Sent as the v parameter on every request that InvokeCore posts.
        /// </summary>
        private const string API_VERSION = "20150428";

        // Active playlists functions
        public const string SetType_LimitedDownloads = "limitedDownloads";
        public const string SetType_Favorites = "favorites";
        public const string SetType_Downloads = "synced";

        /// <summary>
        /// Holds the list results of InvokeCached under a key built from the method and its
        /// arguments. It is created with LRU_CACHE_SIZE, 32, as its size.
        /// </summary>
        private RequestCache cache = new RequestCache (LRU_CACHE_SIZE);

        /// <summary>
        /// Guards maintenance_mode, which network threads write through OnAfterPerformHttp and any
        /// thread may read through the MaintenanceMode property.
        /// </summary>
        private object maintenance_mode_lock = new object ();

        /// <summary>
        /// Starts in the reset state. InvokeCore sends requests only while this mode's Type is
        /// None, unless the caller passes ignoreMaintenanceMode.
        /// </summary>
        private MaintenanceMode maintenance_mode = MaintenanceMode.Reset ();

        // The service's addresses. Models' relative urls resolve against the web base, and their
        // relative image urls against the media base.
        private static readonly Uri web_base_uri = new Uri ("https://www.service.example/");
        /// <summary>
        /// MediaBaseUri hands this out after passing it through ServerUri.
        /// </summary>
        private static readonly Uri media_base_uri = new Uri ("http://images.example/");
        private static readonly Uri versioned_web_uri = web_base_uri;
        // Requests under the API base are signed: the service's whole address, so the OAuth token
        // requests are signed as well as the API calls under the invoke address.
        private static readonly Uri api_base_uri = web_base_uri;
        /// <summary>
        /// Relative resolution keeps the base's trailing slash, so "api/1/" is appended to the web
        /// base. "submitAppLog" resolves to api/1/submitAppLog, and InvokeCore resolves each method
        /// name the same way, for example api/1/get. Without the trailing slash, the last segment
        /// would be replaced instead of extended.
        /// </summary>
        private static readonly Uri api_invoke_uri = new Uri (web_base_uri, "api/1/");
        private static readonly Uri submit_app_log_uri = new Uri (api_invoke_uri, "submitAppLog");
        private static readonly Uri oauth_request_token_uri = new Uri ("https://www.service.example/oauth/request_token");
        private static readonly Uri oauth_access_token_uri = new Uri ("https://www.service.example/oauth/access_token");
        /// <summary>
        /// Token refreshes are posted to the same address as access-token requests.
        /// </summary>
        private static readonly Uri oauth_refresh_token_uri = oauth_access_token_uri;
        // Carrier (Syrafen) subscription calls go to the carrier's own address through its proxy.
        private static readonly Uri syrafen_base_uri = new Uri ("https://syrafen.service.example/api/1/");
        private const string syrafen_proxy_address = "proxy.syrafen.example";
        private const int syrafen_proxy_port = 8080;

        /// <summary>
        /// Only subclasses construct the service. All addresses are static, and the overridden
        /// properties below expose them.
        /// </summary>
        protected SelbevioService (): base()
        {
        }

        /// <summary>
        /// WebBaseUri and VersionedWebUri return the stored address as is. Every other address
        /// getter passes its address through ServerUri first.
        /// </summary>
        public static Uri WebBaseUri {
            get { return web_base_uri; }
        }

        public static Uri MediaBaseUri {
            get { return Secret.SelbevioOAuth2Service.ServerUri (media_base_uri); }
        }

        public static Uri VersionedWebUri {
            get { return versioned_web_uri; }
        }

        public static Uri SubmitAppLogUri {
            get { return Secret.SelbevioOAuth2Service.ServerUri (submit_app_log_uri); }
        }

        protected override Uri ApiBaseUri {
            get { return Secret.SelbevioOAuth2Service.ServerUri (api_base_uri); }
        }

        /// <summary>
        /// Virtual, so a subclass can send every method elsewhere. InvokeCore resolves method names
        /// against this address and also falls back to it when no base address is passed.
        /// </summary>
        protected virtual Uri ApiInvokeUri {
            get { return Secret.SelbevioOAuth2Service.ServerUri (api_invoke_uri); }
        }

        protected override Uri OAuthRequestTokenUri {
            get { return Secret.SelbevioOAuth2Service.ServerUri (oauth_request_token_uri); }
        }

        protected override Uri OAuthAccessTokenUri {
            get { return Secret.SelbevioOAuth2Service.ServerUri (oauth_access_token_uri); }
        }

        protected override Uri OAuthRefreshTokenUri {
            get { return Secret.SelbevioOAuth2Service.ServerUri (oauth_refresh_token_uri); }
        }

        /// <summary>
        /// Reads and writes go through maintenance_mode_lock, so threads see one consistent value.
        /// </summary>
        public MaintenanceMode MaintenanceMode {
          get {
              lock (maintenance_mode_lock) {
                  return maintenance_mode;
              }
          }
          // The setter compares and stores under the lock, but raises OnMaintenanceModeChanged
          // only after releasing it. It does so only when the new value differs as != decides, so
          // setting an equal mode fires nothing.
          set {
              var notify_updated = false;
              lock (maintenance_mode_lock) {
                  if (maintenance_mode != value) {
                      maintenance_mode = value;
                      notify_updated = true;
                      Log.Info(TAG, "MaintenanceMode updated: {0}", maintenance_mode);
                  }
              }
              if (notify_updated) {
                  OnMaintenanceModeChanged ();
              }
          }
        }

        /// <summary>
        /// The setter takes the same lock again inside this one. Monitors are reentrant, so this
        /// proceeds, and here the change event is raised while the outer lock is still held.
        /// </summary>
        public void ResetMaintenanceMode() {
            lock (maintenance_mode_lock) {
              MaintenanceMode = MaintenanceMode.Reset ();
            }
        }

        public event EventHandler MaintenanceModeChanged;
        public event EventHandler InvalidDeviceIdDetected;

        /// <summary>
        /// Posts the event to the main thread, so handlers run there rather than on the network
        /// thread that read the response.
        /// </summary>
        protected virtual void OnMaintenanceModeChanged () {
            ThreadAssist.ProxyToMainIfNotNull<EventHandler>(MaintenanceModeChanged, (handler) => {
              handler(this, EventArgs.Empty);
            });
        }

        
        /// <summary>
        /// Runs after each HTTP exchange. While no mode is active, every tagged reply is inspected.
        /// Once a mode is active, only a currentUser reply may replace it, so returning to None
        /// takes a currentUser call made with ignoreMaintenanceMode, or ResetMaintenanceMode.
        /// Errors are logged and swallowed so the base handler still runs.
        /// </summary>
        protected override void OnAfterPerformHttp (HttpRequestState requestState)
        {
            try {
                // Only states created by AllocateRequestState carry ApiMethod; any other state
                // skips the maintenance update.
                var custom_MainMtcRespState = requestState as SelbevioServiceHttpRequestState;
                if (custom_MainMtcRespState != null) {
                    var apiMethod = custom_MainMtcRespState.ApiMethod;
                    if (MaintenanceMode.Type == MaintenanceModeType.None || apiMethod == "currentUser") {
                        MaintenanceMode = MaintenanceMode.FromResponse (requestState.Response);
                    }
                }
            } catch (Exception e) {
                Log.Error (TAG, e, "OnAfterPerformHttp: unexpected exception with MaintenanceMode.FromResponse");
            }
            base.OnAfterPerformHttp(requestState);
        }

        // Use this to invoke calls that result in lists of items.
        // args should be the parameters to be passed, ie, query extras and limits
        protected internal ListModel<T> Invoke<T>(string method, QueryParameters args, SelbevioResultCallback<ListModel<T>> callback, bool ignoreMaintenanceMode = false, FileData file = null)
            where T : ObjectModel
        {
            // Returned at once, still empty. It fills on the main thread when the reply arrives,
            // and DoneLoading(false) marks it failed when the call is refused or fails.
            var result_model = new ListModel<T> ();
            var result = new SelbevioResult<ListModel<T>> ();

            var total_timer = Log.DebugTimer(TAG, "{0} total request time", method);
            InvokeCore(
                method,
                args,
                result,
                asArray: true,
                asDictionary: false,
                populateResultCallback: (obj) => {
                    // InvokeCore's asArray check has already ensured the reply's result is a JSON
                    // collection before this runs.
                    result_model.IntegrateData ((IJsonCollection)obj, null);
                    result.Result = result_model;
                    total_timer.Dispose();
                },
                invokeCallback: (invokeCoreSuccess) => {
                    if (!invokeCoreSuccess) {
                        result_model.DoneLoading(false);
                    }
                    // Runs on success and on failure; result.Exception tells the two apart. Here
                    // callback must not be null.
                    callback.Invoke(result);
                },
                ignoreMaintenanceMode: ignoreMaintenanceMode,
                file: file
            );

            return result_model;
        }

        // sendToSideBar: its callers pass false, and no result of this client goes to a side bar.
        protected internal ListModel<T> InvokeCached<T>(string method, QueryParameters args, SelbevioResultCallback<ListModel<T>> callback, bool useCache = false, bool ignoreMaintenanceMode = false, bool sendToSideBar = false)
            where T : ObjectModel
            {
                var result_model = new ListModel<T> ();
                var result = new SelbevioResult<ListModel<T>> ();
                // The key is computed before InvokeCore adds method and v to the same args object.
                var cache_key = cache.GenerateCacheKey(method, args);
                if (useCache) {
                    IList cached_result = null;
                    var cache_result = cache.TryGetValue (cache_key, out cached_result);
                    // A hit with a non-null list returns that same cached model and calls callback
                    // synchronously on the calling thread, with no request made. A miss calls it
                    // later on the main thread.
                    if (cache_result) {
                        if (cached_result != null) {
                            result_model = (ListModel<T>)cached_result;
                            result.Result = result_model;
                            if (callback != null) {
                                callback (result);
                            }
                            return result_model;
                        }
                    }
                }

                var total_timer = Log.DebugTimer(TAG, "{0} total request time", method);
                InvokeCore(
                    method,
                    args,
                    result,
                    asArray: true,
                    asDictionary: false,
                    populateResultCallback: (obj) => {
                        result_model.IntegrateData((IJsonCollection)obj, null);
                        result.Result = result_model;
                        // Only save valid model to cache, if we have things to cache.
                        if (!result_model.HasErrors && result_model.Count > 0) {
                             // Because of the Count check, a method whose answer is an empty list
                             // goes to the network on every call. A later success overwrites the
                             // entry under the same key.
                             cache [cache_key] = (IList)result_model;
                        }
                        total_timer.Dispose();
                    },
                     invokeCallback: (invokeCoreSuccess) => {
                        if (!invokeCoreSuccess) {
                            result_model.DoneLoading(false);
                        }
                        if (callback != null) {
                            callback.Invoke(result);
                        }
                    },
                    ignoreMaintenanceMode: ignoreMaintenanceMode,
                    file: null
                    
                );
                return result_model;
        }

        /// <summary>
        /// Loads a single model from the reply's result object.
        /// </summary>
        protected internal void Invoke<T>(string method, QueryParameters args, SelbevioResultCallback<T> callback, bool ignoreMaintenanceMode = false, FileData file = null) where T : ObjectModel
        {
            var result = new SelbevioResult<T>();
            InvokeCore(
                method,
                args,
                result,
                asArray: false,
                asDictionary: false,
                populateResultCallback: (obj) => {
                    // ModelFactory decides the concrete type. If it is not T, the cast throws and
                    // InvokeCore records a failed result.
                    result.Result = (T)ModelFactory.Load<ObjectModel>(((JsonObject)obj));
                },
                invokeCallback: (invokeCoreSuccess) => {
                    callback.Invoke(result);
                },
                ignoreMaintenanceMode: ignoreMaintenanceMode,
                file: file
            );
        }

        /// <summary>
        /// Hands back the reply's result as text.
        /// </summary>
        protected internal void Invoke(string method, QueryParameters args, SelbevioResultCallback<string> callback, bool ignoreMaintenanceMode = false, FileData file = null)
        {
            var result = new SelbevioResult<string>();
            InvokeCore(
                method,
                args,
                result,
                asArray: false,
                asDictionary: false,
                populateResultCallback: (obj) => {
                    // A missing or null result makes ToString throw, which InvokeCore turns into a
                    // failed result.
                    result.Result = obj.ToString();
                },
                invokeCallback: (invokeCoreSuccess) => {
                    callback.Invoke(result);
                },
                ignoreMaintenanceMode: ignoreMaintenanceMode,
                file: file
            );
        }
        
        /// <summary>
        /// Hands back the reply's result as a boolean.
        /// </summary>
        protected internal void Invoke(string method, QueryParameters args, SelbevioResultCallback<bool> callback, bool ignoreMaintenanceMode = false, FileData file = null)
        {
            var result = new SelbevioResult<bool>();
            InvokeCore(
                method,
                args,
                result,
                asArray: false,
                asDictionary: false,
                populateResultCallback: (obj) => {
                    // This is an unboxing cast, so a result that is not a JSON boolean, such as
                    // the string "true", throws and fails the call.
                    result.Result = (bool)obj;
                },
                invokeCallback: (invokeCoreSuccess) => {
                    callback.Invoke(result);
                },
                ignoreMaintenanceMode: ignoreMaintenanceMode,
                file: file
            );
        }

        /// <summary>
        /// Sends the method to its own address under ApiInvokeUri, for example api/1/get, as well
        /// as in the method parameter.
        /// </summary>
        protected virtual void InvokeCore(string method, QueryParameters args, SelbevioResultBase result, bool asArray, bool asDictionary, Action<object> populateResultCallback, Action<bool> invokeCallback, bool ignoreMaintenanceMode = false, FileData file = null)
        {
            var uri = new Uri (ApiInvokeUri, method);
            InvokeCore(uri, method, args, result, asArray, asDictionary, populateResultCallback, invokeCallback, ignoreMaintenanceMode, file);
        }

        // The same call under other parameter names: populate and coerce_boolean stand where asArray and
        // asDictionary do; is_test sends nothing different.
        protected void InvokeCore(string method, QueryParameters args, SelbevioResultBase result, Action<object> on_response, Action<bool> query_completed_delegate, bool populate, bool coerce_boolean, bool is_test, FileData file_data)
        {
            // ignoreMaintenanceMode is fixed at false here, so these calls are refused during
            // maintenance or while manually offline.
            InvokeCore(method, args, result, populate, coerce_boolean, on_response, query_completed_delegate, false, file_data);
        }

        protected void InvokeCore(Uri baseUri, string method, QueryParameters args, SelbevioResultBase result, Action<object> on_response, Action<bool> query_completed_delegate, bool populate, bool coerce_boolean, bool is_test, FileData file_data)
        {
            // baseUri is used as given, without appending the method name. ignoreMaintenanceMode
            // is fixed at false.
            InvokeCore(baseUri, method, args, result, populate, coerce_boolean, on_response, query_completed_delegate, false, file_data);
        }

        // A call whose reply is handed to callback as it is.
        protected void InvokeCore(string method, QueryParameters args, SelbevioResultBase result, Action<object> callback, Action<bool> invokedCallback)
        {
            // Resolves to the virtual overload with asArray and asDictionary both false, so
            // callback receives the result member without any shape check.
            InvokeCore(method, args, result, false, false, callback, invokedCallback);
        }

        /// <summary>
        /// Every request state is this subclass, which lets CreateRequestState attach ApiMethod and
        /// OnAfterPerformHttp read it.
        /// </summary>
        protected override HttpRequestState AllocateRequestState ()
        {
            return new SelbevioServiceHttpRequestState ();
        }

        protected override HttpRequestState CreateRequestState (Uri uri, string method, QueryParameters postUrlEncodedData, RequestStateHandler completeCallback, RequestStateHandler readCallback, ResponsePriority priority, FileData file = null)
        {
            var request = base.CreateRequestState (uri, method, postUrlEncodedData, completeCallback, readCallback, priority, file);
            var customRequest = request as SelbevioServiceHttpRequestState;
            if (customRequest != null) {
                // Reads the method entry, which InvokeCore adds to every query, so
                // OnAfterPerformHttp can recognise a currentUser reply.
                customRequest.ApiMethod = postUrlEncodedData["method"];
            } else {
                Log.Error (TAG, "{0} is not an SelbevioServiceHttpRequestState", request);
            }
            return request;
        }

        protected virtual void InvokeCore(Uri baseUri, string method, QueryParameters args, SelbevioResultBase result, bool asArray, bool asDictionary, Action<object> populateResultCallback, Action<bool> invokeCallback, bool ignoreMaintenanceMode = false, FileData file = null)
        {
            if (!ignoreMaintenanceMode) {
                // When both conditions hold, the maintenance message wins over the offline one.
                if (MaintenanceMode.Type != MaintenanceModeType.None || Syroza.Selbevio.Session.IsManuallyOffline) {
                    if (MaintenanceMode.Type != MaintenanceModeType.None) {
                        result.Exception = new SelbevioServiceException (method, String.Format ("Request not made due to {0} MaintenanceMode", MaintenanceMode.Type), null, null);
                    } else {
                        result.Exception = new SelbevioServiceException (method, String.Format ("Request not made because we are manually offline"), null, null);
                    }
                    // Even a refused call completes asynchronously, with false, on the main
                    // thread, and no HTTP request is made.
                    ThreadAssist.ProxyToMain (() => {
                        invokeCallback.Invoke (false);
                    });
                    return;
                }
            }

            // When args is given, method and v are added to the caller's own object, so reusing it
            // for a second call adds them a second time.
            var query = args ?? new QueryParameters ();
            query.Add ("method", method);
            query.Add ("v", API_VERSION);
            // Only a null baseUri falls back to the invoke address.
            var request_uri = baseUri ?? ApiInvokeUri;

            var network_timer = Log.DebugTimer (TAG, "{0} network request", method);
            // The reply handler runs on a network thread, so it must not touch the UI; everything
            // visible to callers is posted to the main thread.
            PerformHttp (request_uri, query, (response) => {
                ThreadAssist.AssertNotInMainThread ();
                JsonObject json = null;
                network_timer.Dispose ();
                Log.Info (TAG, "Response: {0} for: {1}", (int)response.ResponseStatusCode, response.RequestUri);

                // With no body, json stays null. On a non-OK status, HandleSelbevioServiceException
                // accepts that null. On an OK status, the json["result"] lookups below then throw,
                // and the catch turns that into a failed result.
                if (response.ResponseDataRaw != null) {
                    using (Log.DebugTimer (TAG, "{0} json_parsing", method)) {
                        // A body that is not JSON, or whose top level is not a JSON object, leaves
                        // json null.
                        try {
                            json = new Deserializer (response.ResponseDataRaw).Deserialize () as JsonObject;
                        } catch (Exception e) {
                            Log.Error (TAG, e, "Could not parse response body");
                        }
                    }
                }

                // Any status other than 200 fails the call, whatever the body says.
                if (response.ResponseStatusCode != System.Net.HttpStatusCode.OK) {
                    HandleSelbevioServiceException (method, response, json, ref result);
                    ThreadAssist.ProxyToMain (() => {
                        invokeCallback.Invoke (false);
                    });
                    // Raised directly on the network thread after the failure callback has been
                    // queued. It needs both a parsed error body and the InvalidDeviceId code that
                    // ParseServerResponseCode set.
                    if (result.Exception != null && result.Exception.Json != null && result.ServerResponseCode == ResponseCode.InvalidDeviceId) {
                        var handler = InvalidDeviceIdDetected;
                        if (handler != null) {
                            handler (this, EventArgs.Empty);
                        }
                    }
                    return;
                }

                ThreadAssist.ProxyToMain (() => {
                    var populated = false;
                    // Non-OK replies returned above, so this is normally the fresh result's null
                    // exception.
                    if (result.Exception == null) {
                        try {
                            if (asArray) {
                                var collection = json["result"] as IJsonCollection;
                                if (collection == null) {
                                    result.Exception = new SelbevioServiceException (method, "Expected result payload to be an array", json, null);
                                    invokeCallback.Invoke (false);
                                    return;
                                }
                                populateResultCallback.Invoke (collection);
                            } else if (asDictionary) {
                                var dictionary = json["result"] as JsonObject;
                                if (dictionary == null) {
                                    result.Exception = new SelbevioServiceException (method, "Expected result payload to be an object/dictionary", json, null);
                                    invokeCallback.Invoke (false);
                                    return;
                                }
                                populateResultCallback.Invoke (dictionary);
                            } else {
                                // The value is passed unchecked and may be null.
                                populateResultCallback.Invoke (json["result"]);
                            }
                            populated = true;
                        } catch (Exception e) {
                            result.Exception = new SelbevioServiceException (method, json, e);
                        }
                    }
                    // Reached with false when population threw. The early returns above have
                    // already reported false.
                    invokeCallback.Invoke (populated);
                });
            }, null, ResponsePriority.High, file);
        }

        /// <summary>
        /// Chooses the best available error. First comes a JSON body whose status is not "ok",
        /// which also sets ServerResponseCode from its code. Next comes the transport exception,
        /// and last a generic message holding both statuses.
        /// </summary>
        private void HandleSelbevioServiceException(string method, HttpRequestState response, JsonObject json, ref SelbevioResultBase result)
        {
            SelbevioServiceException exception = null;
            // For a body like {"status":"error","code":...}, the first branch applies. A body with
            // status "ok" or no status falls through to the transport checks.
            var has_error_status = json != null && json.ContainsKey ("status") && json["status"].ToString () != "ok";
            if (has_error_status) {
                var code = json.GetValueOrDefault<string> ("code");
                var message = json.GetValueOrDefault<string> ("message");
                result.ParseServerResponseCode (code);
                exception = new SelbevioServiceException (method, json);
                Log.Error (TAG, "Error in response for {0}: {1}", response.RequestUri, message);
            } else if (response.ResponseException != null) {
                exception = new SelbevioServiceException (method, response.ResponseException);
            } else {
                exception = new SelbevioServiceException (method, String.Format ("Unknown HttpClient exception: ResponseExceptionStatus: {0}, ResponseStatusCode: {1}", response.ResponseExceptionStatus, response.ResponseStatusCode), null, null);
            }
            result.Exception = exception;
        }

        /// <summary>
        /// Turns one extras name into a field object. For example "-tracks" gives
        /// {"field":"tracks","exclude":"true"}, "tracks" gives {"field":"tracks"}, and "" gives a
        /// field of "". A null name throws.
        /// </summary>
        public static JsonObject GetExtraJsonObject(string fieldName) {
            if (fieldName == null) {
                throw new ArgumentNullException ("fieldName");
            }

            var exclude = false;
            if (fieldName.Length > 0 && fieldName[0] == '-') {
                exclude = true;
                fieldName = fieldName.Substring(1);
            }
            var po = new JsonObject {
                {"field", fieldName}
            };
            if (exclude) {
                po["exclude"] = "true";
            }
            return po;
        }

        /// <summary>
        /// Global extras come first, each split on commas and turned into a field object. They are
        /// followed by methodExtras as given. For example, GlobalExtras "a,-b" and methodExtras
        /// ["trackKeys"] give [{field a}, {field b, exclude}, "trackKeys"].
        /// </summary>
        protected JsonArray GetExtras(JsonArray methodExtras) {
            var extras = new JsonArray();
            if (GlobalExtras != null) {
                extras.AddRange(GlobalExtras.Split(',').Select((ex) => GetExtraJsonObject(ex)));
            }
            if (methodExtras != null) {
                extras.AddRange(methodExtras);
            }
            return extras;
        }

        /// <summary>
        /// Returns the factory's model for key at once; the get reply fills it in later on the main
        /// thread.
        /// </summary>
        public T GetWithJsonExtras<T>(ObjectType type, ObjectKey key, JsonArray extras = null, SelbevioResultCallback<T> callback = null) where T : ObjectModel
        {
            var model = ModelFactory.GetInstance<T>(type, key, null);
            var result = new SelbevioResult<T>();
            if (extras == null) {
                // "trackKeys" is always requested and always placed ahead of the caller's extras.
                extras = new JsonArray() { "trackKeys" };
            } else {
                extras = new JsonArray(new [] {"trackKeys"}.Concat(extras));
            }
            extras = GetExtras(extras);
            InvokeCore(
                "get",
                QP(
                    "keys", key,
                    "extras", extras.ToString()
                ),
                result,
                asArray: false,
                asDictionary: false,
                populateResultCallback: (obj) => {
                    // The get reply's result is an object keyed by each requested key, so the
                    // entry is looked up by this key's string.
                    var resp_obj = (JsonObject)((JsonObject)obj)[(string)key];
                    T populated_model = ModelFactory.Load<T>(resp_obj);
                    // Load must return the same instance that GetInstance returned above, or the
                    // returned model would never be filled. A mismatch throws, and InvokeCore
                    // turns that into a failed result.
                    if (ReferenceEquals(populated_model, model) == false) {
                        throw new Exception ("Failed to load object: " + (string)key);
                    }
                    result.Result = model;
                },
                invokeCallback: (invokeCoreSuccess) => {
                    if (callback != null) {
                        callback.Invoke(result);
                    }
                },
                ignoreMaintenanceMode: false,
                file: null
            );
            return model;
        }

        /// <summary>
        /// Same flow as GetWithJsonExtras, but extras are names joined into a comma list and passed
        /// to the two-argument GetExtras.
        /// </summary>
        public T Get<T>(ObjectType type, ObjectKey key, IEnumerable<string> extras = null, SelbevioResultCallback<T> callback = null) where T : ObjectModel
        {
            var model = ModelFactory.GetInstance<T>(type, key, null);

            var result = new SelbevioResult<T>();
            // For example, ["a","b"] gives "trackKeys,a,b". An empty list gives "trackKeys,",
            // which TrimEnd cuts back to "trackKeys".
            var _extras = extras != null ? $"trackKeys,{String.Join(",", extras)}".TrimEnd(',') : "trackKeys";
            _extras = GetExtras(_extras, null);

            InvokeCore(
                "get",
                QP(
                    "keys", key,
                    "extras", _extras
                ),
                result,
                asArray: false,
                asDictionary: false,
                populateResultCallback: (obj) => {
                    var resp_obj = (JsonObject)((JsonObject)obj)[(string)key];
                    T populated_model = ModelFactory.Load<T>(resp_obj);
                    if (ReferenceEquals(populated_model, model) == false) {
                        throw new Exception ("Failed to load object: " + (string)key);
                    }
                    result.Result = model;
                },
                invokeCallback: (invokeCoreSuccess) => {
                    if (callback != null) {
                        callback.Invoke(result);
                    }
                },
                ignoreMaintenanceMode: false,
                file: null

            );
            return model;
        }

        /// <summary>
        /// Unlike Get, the loaded Source is not compared with an existing instance and nothing is
        /// returned; the caller receives it only through the callback.
        /// </summary>
        public void GetSource(ObjectKey key, SelbevioResultCallback<Source> callback = null)
        {
            var result = new SelbevioResult<Source>();
            // Always asks for trackKeys, length and duration, followed by StationPlaybackExtras.
            var _extras = GetExtras("trackKeys,length,duration," + StationPlaybackExtras, null);

            InvokeCore(
                "get",
                QP(
                    "keys", key,
                    "extras", _extras
                ),
                result,
                asArray: false,
                asDictionary: false,
                populateResultCallback: (obj) => {
                    var resp_obj = (JsonObject)((JsonObject)obj)[(string)key];
                    result.Result = ModelFactory.Load<Source>(resp_obj);
                },
                invokeCallback: (invokeCoreSuccess) => {
                    if (callback != null) {
                        callback.Invoke(result);
                    }
                },
                ignoreMaintenanceMode: false,
                file: null
            );
        }

        #region Collection: Runs a method call and constructs a C#-er version of the return types
        /// <summary>
        /// Expects the result to be an object mapping keys to model objects. Each value is loaded
        /// in the object's enumeration order.
        /// </summary>
        private ListModel<ObjectModel> InvokeGetObjects(string method, QueryParameters args, SelbevioResultCallback<ListModel<ObjectModel>> callback)
        {
            var model = new ListModel<ObjectModel>();

            var result = new SelbevioResult<ListModel<ObjectModel>>();

            InvokeCore(
                method,
                args,
                result,
                asArray: false,
                asDictionary: true,
                populateResultCallback: (obj) => {
                    var err = false;
                    try {
                        foreach (var kvp in (JsonObject)obj) {
                            model.Add(ModelFactory.Load<ObjectModel>((JsonObject)kvp.Value));
                        }
                    } catch (Exception e) {
                        Log.Error (TAG, "Could not load model", e);
                        err = true;
                    }
                    model.DoneLoading (!err);
                    result.Result = model;
                },
                invokeCallback: (invokeCoreSuccess) => {
                    if (!invokeCoreSuccess) {
                        model.DoneLoading(false);
                    }
                    callback.Invoke(result);
                }
            );
            return model;
        }
        /// <summary>
        /// Returns four groups at once, each with an empty list that fills when the reply arrives.
        /// </summary>
        private List<PlaylistGroup> InvokeGetPlaylists(string method, QueryParameters args, SelbevioResultCallback<List<PlaylistGroup>> callback)
        {
            var result = new SelbevioResult<List<PlaylistGroup>>();
            // All four groups exist before the request, so callers can bind to them even if the
            // reply lacks a kind.
            var playlist_groups = new Dictionary<PlaylistInvolvement, ListModel<Playlist>>(4) {
                { PlaylistInvolvement.Collaborated , new ListModel<Playlist>() },
                { PlaylistInvolvement.Subscribed , new ListModel<Playlist>() },
                { PlaylistInvolvement.Owned , new ListModel<Playlist>() },
                { PlaylistInvolvement.Unknown , new ListModel<Playlist>() }
            };

            var playlist_group_list = new List<PlaylistGroup>();

            // add each playlist result to each corresponding group
            // but first add each group to a list of group results
            foreach (var group in playlist_groups.Keys) {
                // Each PlaylistGroup shares the ListModel held in the dictionary, so filling the
                // dictionary entry fills the returned group.
                playlist_group_list.Add(new PlaylistGroup(group, playlist_groups[group]));
            }
            Action<bool> mark_done = (success) => {
                foreach (var group in playlist_groups) {
                    group.Value.DoneLoading(success);
                }
            };

            InvokeCore(
                method,
                args,
                result,
                asArray: false,
                asDictionary: false,
                populateResultCallback: (obj) => {
                    // Each key of the result names an involvement kind, and its value holds that
                    // kind's playlists. Any unrecognised key goes to Unknown, and several such
                    // keys all add to that one group.
                    foreach(var playlist_type in (JsonObject)obj) {
                        PlaylistInvolvement involvement;
                        switch(playlist_type.Key) {
                            case "collab":
                                involvement = PlaylistInvolvement.Collaborated;
                                break;
                            case "subscribed":
                                involvement = PlaylistInvolvement.Subscribed;
                                break;
                            case "owned":
                                involvement = PlaylistInvolvement.Owned;
                                break;
                            default:
                                Log.Info (TAG, "Unknown playlist involvement: {0}", playlist_type.Key);
                                involvement = PlaylistInvolvement.Unknown;
                                break;
                        }

                        var involvement_playlists = new List<Playlist>();
                        var ja = ListModelHelper.GetArrayFromJson((IJsonCollection)playlist_type.Value);
                        foreach (JsonObject jo in ja) {
                            var playlist = ModelFactory.Load<Playlist>(jo);
                            involvement_playlists.Add(playlist);
                        }
                        // If any entry throws while loading, earlier groups keep what they
                        // received. InvokeCore then reports failure, which marks all groups done
                        // with false.
                        playlist_groups[involvement].AddRange(involvement_playlists);
                    }

                    // Marks every group done only after all kinds are loaded, including groups the
                    // reply left empty.
                    mark_done(true);
                    result.Result = playlist_group_list;
                },
                invokeCallback: (invokeCoreSuccess) => {
                    if (!invokeCoreSuccess) {
                        // Covers refused calls, HTTP errors and exceptions thrown during
                        // population.
                        mark_done(false);
                    }
                    callback.Invoke(result);
                }
            );
            return playlist_group_list;
        }

        private ListModel<ObjectModel> InvokeSearch(string method, QueryParameters args, SelbevioResultCallback<ListModel<ObjectModel>> callback)
        {
            var model = new ListModel<ObjectModel>();

            var result = new SelbevioResult<ListModel<ObjectModel>>();

            InvokeCore(
                method,
                args,
                result,
                asArray: false,
                asDictionary: false,
                populateResultCallback: (obj) => {
                    // With both shape flags false, the result is not checked first. A result that
                    // is not a collection fails the cast, and InvokeCore records the failure.
                    model.IntegrateData((IJsonCollection)obj, null);
                    result.Result = model;
                },
                invokeCallback: (invokeCoreSuccess) => {
                    if (!invokeCoreSuccess) {
                        model.DoneLoading(false);
                    }
                    if (callback != null) {
                        callback.Invoke(result);
                    }
                }
            );
            return model;
        }

        private void InvokeGetActivityStream(string method, QueryParameters args, SelbevioResultCallback<UpdateSet> callback)
        {
            var result = new SelbevioResult<UpdateSet>();

            InvokeCore(
                method,
                args,
                result,
                asArray: false,
                asDictionary: false,
                populateResultCallback: (obj) => {
                    // UpdateSet is built from the whole result object, so a result that is not an
                    // object fails the call.
                    result.Result = new UpdateSet ((JsonObject)obj);
                },
                invokeCallback: (invokeCoreSuccess) => {
                    callback.Invoke(result);
                }
            );
        }

        /// <summary>
        /// Returns the list at once; the reply fills it later on the main thread.
        /// </summary>
        private List<ObjectKey> InvokeGetCollectionAlbumKeys(string method, QueryParameters args, SelbevioResultCallback<List<ObjectKey>> callback)
        {
            var albumKeys = new List<ObjectKey>();

            var result = new SelbevioResult<List<ObjectKey>>();

            InvokeCore(
                method,
                args,
                result,
                asArray: false,
                asDictionary: false,
                populateResultCallback: (obj) => {
                    var albumsObj = obj as JsonObject;
                    // A missing items entry, or one that is not an array, leaves the list empty
                    // and still counts as success.
                    if (albumsObj != null && albumsObj.ContainsKey("items")) {
                        var albumItems = albumsObj["items"] as JsonArray;

                        if (albumItems != null) {
                            // Each element is cast to string. A non-string element throws, failing
                            // the call and leaving the keys added so far in the list.
                            foreach (string val in albumItems) {
                                albumKeys.Add((ObjectKey)val);
                            }
                        }
                    }
                    result.Result = albumKeys;
                },
                invokeCallback: (invokeCoreSuccess) => {
                    callback.Invoke(result);
                }
            );
            return albumKeys;
        }
        #endregion
        
    }
}
