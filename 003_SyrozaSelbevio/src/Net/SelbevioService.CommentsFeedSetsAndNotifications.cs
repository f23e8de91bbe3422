using System;
using System.Collections.Generic;
using System.Linq;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data.Updates;
using Hyena;
using Hyena.Json;
using Hyena.Net;
using Hyena.Net.OAuth;

namespace Syroza.Selbevio.Net
{
    public abstract partial class SelbevioService : OAuthWebService
    {
        /// <summary>
        /// Strings for stations extras.
        /// </summary>
        protected static string StationPlaybackExtras
        {
            // This is a comma-separated list of extra field names for station playback requests.
            get { return "availablePresets,presetIndex,restrictions,tracks,allowVoting"; }
        }

        #region Retrievers

        /// <summary>
        /// Get the comments on a given playlist sorted by their likes
        /// </summary>
        /// <param name="callback">callback with the ListModel</param>
        /// <param name="key">The key for the playlist whose comments should be fetched</param>
        /// <param name="extras">Json request for any extras returned by the call</param>
        public virtual ListModel<Comment> GetSortedComments (ObjectKey key, JsonArray extras = null,
                                                             SelbevioResultCallback<ListModel<Comment>> callback = null)
        {
            // The model is returned at once and filled later, when the response arrives. Callers
            // can bind to it before the call completes.
            var model = new ListModel<Comment> ();
            var result = new SelbevioResult<ListModel<Comment>> ();

            extras = GetExtras (extras);

            // The response is keyed by the requested key, and the comments sit under "comments" on
            // that entry. Any missing level leaves result.Result null but still reaches the
            // callback below.
            InvokeCore ("get", QP ("keys", key, "extras", extras.ToString ()), result, callback: obj => {
                if (result != null && result.Success) {
                    var dict = obj as JsonObject;
                    if (dict != null && dict.ContainsKey (key)) {
                        var itemObj = dict[key] as JsonObject;
                        if (itemObj != null && itemObj.ContainsKey ("comments")) {
                            var list = itemObj["comments"] as JsonObject;
                            if (list != null) {
                                model.IntegrateData (list);
                                result.Result = model;
                            }
                        }
                    }
                }
            }, invokedCallback: populateInvoked => {
                // populateInvoked is false when the success callback did not run. In that case the
                // model is marked done here so anything bound to it stops waiting for data that
                // will not arrive.
                if (!populateInvoked) {
                    model.DoneLoading (false);
                }

                if (callback != null) {
                    callback (result);
                }
            });

            return model;
        }

        /// <summary>
        /// Get a list of all likes in a comment
        /// </summary>
        /// <param name="callback">callback with the ListModel</param>
        /// <param name="key">The key for the comment whose likes should be fetched</param>
        /// <param name="extras">Json request for any extras returned by the call</param>
        public virtual ListModel<User> GetCommentLikes (ObjectKey key, JsonArray extras = null,
                                                        SelbevioResultCallback<ListModel<User>> callback = null)
        {
            var model = new ListModel<User> ();
            var result = new SelbevioResult<ListModel<User>> ();

            extras = GetExtras (extras);

            InvokeCore ("get", QP ("keys", key, "extras", extras.ToString ()), result, callback: obj => {
                if (result != null && result.Success) {
                    var dict = obj as JsonObject;
                    // The likes are nested under the requested key, as for comments. A missing key
                    // or a non-object value leaves result.Result null without throwing.
                    if (dict != null && dict.ContainsKey (key)) {
                        var itemObj = dict[key] as JsonObject;
                        if (itemObj != null && itemObj.ContainsKey ("likes")) {
                            var list = itemObj["likes"] as JsonObject;
                            if (list != null) {
                                model.IntegrateData (list);
                                result.Result = model;
                            }
                        }
                    }
                }
            }, invokedCallback: populateInvoked => {
                // If population did not run, DoneLoading ends the model's loading state so it does
                // not stay empty and pending forever.
                if (!populateInvoked) {
                    model.DoneLoading (false);
                }

                if (callback != null) {
                    callback (result);
                }
            });

            return model;
        }


        #endregion

        #region Creators

        /// <summary>
        /// Create a comment
        /// </summary>
        /// <param name="callback">callback should display the playlist</param>
        /// <param name="key">the playlist object to place the comment on</param>
        /// <param name="comment">Text body of comment</param>
        public void CreateComment (SelbevioResultCallback<object> callback, ObjectKey key, string comment)
        {
            var result = new SelbevioResult<object> ();

            InvokeCore ("createComment", QP ("object", key, "text", comment), result, callback : o => {
                // The raw response object is passed through unparsed, whatever shape it has.
                result.Result = o;
            }, invokedCallback: populateInvoked => {
                callback (result);
            });
        }

        /// <summary>
        /// Like an object by its key
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <param name="key">Key of object to like</param>
        /// <param name="extras">Extras key collection to receive from Selbevio</param>
        public void Like (SelbevioResultCallback<Comment> callback, ObjectKey key, JsonArray extras = null)
        {
            var result = new SelbevioResult<Comment> ();

            extras = GetExtras (extras);

            InvokeCore ("like", QP ("key", key, "extras", extras.ToString ()), result, callback : o => {
                if (result != null && result.Success) {
                    // The cast throws if a successful response is not a JSON object.
                    result.Result = new Comment ((JsonObject)o);
                }
            }, invokedCallback: populateInvoked => {
                callback (result);
            });
        }

        #endregion

        #region Deleters

        /// <summary>
        /// Unlike an object by its key
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <param name="key">Key of object to unlike</param>
        /// <param name="extras">Extras key collection to receive from Selbevio</param>
        public void Unlike (SelbevioResultCallback<Comment> callback, ObjectKey key, JsonArray extras = null)
        {
            var result = new SelbevioResult<Comment> ();

            extras = GetExtras (extras);

            InvokeCore ("unlike", QP ("key", key, "extras", extras.ToString ()), result, callback : o => {
                if (result != null && result.Success) {
                    result.Result = new Comment ((JsonObject)o);
                }
            }, invokedCallback: populateInvoked => {
                callback (result);
            });
        }

        /// <summary>
        /// Like or unlike an object by its key, the reply loaded as a model of type T.
        /// </summary>
        public void Like<T> (SelbevioResultCallback<T> callback, ObjectKey key, JsonArray extras = null) where T : ObjectModel
        {
            InvokeLike ("like", callback, key, extras);
        }

        public void Unlike<T> (SelbevioResultCallback<T> callback, ObjectKey key, JsonArray extras = null) where T : ObjectModel
        {
            InvokeLike ("unlike", callback, key, extras);
        }

        void InvokeLike<T> (string method, SelbevioResultCallback<T> callback, ObjectKey key, JsonArray extras) where T : ObjectModel
        {
            var result = new SelbevioResult<T> ();
            InvokeCore (method, QP ("key", key, "extras", GetExtras (extras).ToString ()), result,
                callback: o => result.Result = ModelFactory.Load<T> ((JsonObject)o),
                invokedCallback: populateInvoked => callback (result));
        }

        #endregion

        #region Mutators

        /// <summary>
        /// Sets whether a playlist is published or not. The playlist MUST be a user kind of playlist.
        /// </summary>
        /// <param name="callback">Invoked when the call is finished or fails</param>
        /// <param name="playlist">The key of a playlist whose published state should be updated</param>
        /// <param name="published">True to publish the playlist, false to unpublish. Unpublished playlists are not
        /// visible to other users.</param>
        public virtual void SetPlaylistPublished (SelbevioResultCallback<Playlist> callback, ObjectKey playlist,
                                                  bool published)
        {
            // The server accepts this only for user playlists, as the summary notes.
            Invoke ("setPlaylistPublished", QP (true, "playlist", playlist, "published", published), callback);
        }

        /// <summary>
        /// Set the playlist artwork.  File size must be less than 8Mb.
        /// </summary>
        /// <param name="callback">Invoked when the call is finished or fails</param>
        /// <param name="playlist">The key of a playlist whose artwork should be set</param>
        /// <param name="file">The image bytes of the artwork, along with its MIME type</param>
        public virtual void SetPlaylistArtwork (SelbevioResultCallback<string> callback, ObjectKey playlist, FileData file)
        {
            // Artwork must be under 8Mb; the size is not checked before the upload.
            Invoke ("setPlaylistArtwork", QP (true, "playlist", playlist), callback, false, file);
        }

        /// <summary>
        /// Retrieve a music feed (spotlight stories)
        /// </summary>
        /// <param name="callback">Invoked when the call has finished or failed</param>
        /// <param name="count">The maximum number of spotlights to return. The number of spotlights can be fewer due
        /// to other restrictions (cards that the user has dismissed, etc.). Default: 10, Min: 3, Max: 30.</param>
        /// <param name="cursor">The index where to start reading spotlights from</param>
        /// <param name="extras">Additional object metadata to return, in addition to the object keys. Use "-*" to
        /// disable the defaults. Default: []</param>
        /// <param name="cardSpecificExtras">Additional object metadata to return, in addition to the object keys of a
        /// particular card type. Default: {}</param>
        public void GetMusicFeed (SelbevioResultCallback<SpotlightStories> callback, int? count = null,
                                  ObjectKey? cursor = null, JsonArray extras = null, JsonObject cardSpecificExtras = null)
        {
            extras = GetExtras (extras);
            // A null value is replaced with an empty object, so "{}" is always sent as the
            // default.
            cardSpecificExtras = cardSpecificExtras ?? new JsonObject ();
            var result = new SelbevioResult<SpotlightStories> ();

            InvokeCore ("getMusicFeed", QP (true, "cursor", cursor, "count", count, "extras", extras.ToString (),
                                                 "cardSpecificExtras", cardSpecificExtras.ToString ()), result, callback: o => {
                                                     result.Result = new SpotlightStories ((JsonObject)o);
                                                 }, invokedCallback: populateInvoked => {
                                                     callback (result);
                                                 });
        }

        /// <summary>
        /// This method is not needed after the feed is already loaded, as it simply returns a few preloaded cards
        /// which were chosen based on the current user's info. This method is called once to start off the feed, and
        /// not used afterwards.  Instead the user should continue fetching feeds from the getMusicFeed method by passing
        /// in the cursor as described.
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <param name="artistSeeds">If selecting a featured artist for a user with no items in their collection, the
        /// artist they have decided to choose should be seeded here. With no seeds, two generic cards will come back:
        /// a chart, and a recommended artist. Default: [], Min: 0, Max: 1.</param>
        /// <param name="extras">Additional object metadata to return, in addition to the object keys. Use "-*" to
        /// disable the defaults. Default: []</param>
        /// <param name="cardSpecificExtras">Additional object metadata to return, in addition to the object keys of
        /// a particular card type. Default: {}</param>
        public void GetInitialMusicFeed (SelbevioResultCallback<SpotlightStories> callback, IList<ObjectKey> artistSeeds = null,
                                         JsonArray extras = null, JsonObject cardSpecificExtras = null)
        {
            extras = GetExtras (extras);
            cardSpecificExtras = cardSpecificExtras ?? new JsonObject ();
            var result = new SelbevioResult<SpotlightStories> ();

            InvokeCore ("getInitialMusicFeed", QP (true, "artistSeeds", artistSeeds, "extras", extras.ToString (),
                                                        "cardSpecificExtras", cardSpecificExtras.ToString ()), result, callback: o => {
                                                            result.Result = new SpotlightStories ((JsonObject)o);
                                                        }, invokedCallback: populateInvoked => {
                                                            callback (result);
                                                        });
        }

        /// <summary>
        /// Update the current user's profile picture.
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <param name="file">Image bytes, MIME type and filename</param>
        public virtual void SetUserPicture (SelbevioResultCallback<string> callback, FileData file)
        {
            Invoke ("setUserPicture", null, callback, false, file);
        }

        /// <summary>
        /// Called when the device is first registered for push notifications and wants to link the registration ID to
        /// the Selbevio user making the request.
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <param name="pushNotificationToken">The PNS registration ID (iOS)</param>
        public void RegisterPushDevice (SelbevioResultCallback<bool> callback, string pushNotificationToken = null, bool reset = true)
        {
            var result = new SelbevioResult<bool> ();

            var qp = QP (false, "registrationId", pushNotificationToken,
                                "deviceId", Syroza.Selbevio.Session.DeviceId);

            // The reset parameter is sent only when it is false, so the default of true is never
            // placed in the query.
            if (!reset) {
                qp.Add ("reset", reset);
            }

            InvokeCore ("registerPushDevice", qp, result, callback : o => {
                result.Result = Convert.ToBoolean (o);
            }, invokedCallback: populateInvoked => {
                callback (result);
            });
        }

        /// <summary>
        /// Configure the subscribed notification types for a given device.
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <param name="typesToEnable">The types of notifications that the device should receive.
        /// If null or an empty IEnumerable is provided, all notifications will be disabled.</param>
        public void UpdateDeviceNotificationSettings (SelbevioResultCallback<bool> callback, IEnumerable<NotificationType> typesToEnable)
        {
            var result = new SelbevioResult<bool> ();

            var enabledTypes = "";

            // A null or empty sequence yields an empty notificationTypes value, which clears every
            // notification type for this device.
            if (typesToEnable != null && typesToEnable.Any ()) {
                // ToString("D") sends each enum member as its integer value. For example, members
                // with values 1 and 4 are sent as "1,4".
                enabledTypes = String.Join (",", typesToEnable.Select (type => type.ToString ("D")));
            }

            var qp = QP (false, "deviceId", Syroza.Selbevio.Session.DeviceId, "notificationTypes", enabledTypes);

            InvokeCore ("updateDeviceNotificationSettings", qp, result, callback : o => {
                result.Result = Convert.ToBoolean (o);
            }, invokedCallback: populateInvoked => {
                callback (result);
            });
        }

        /// <summary>
        /// Retrieve the NotificationTypes for which the given device will receive pushnotifications
        /// </summary>
        /// <param name="callback">Callback</param>
        public void GetDeviceNotificationSettings (SelbevioResultCallback<List<NotificationType>> callback)
        {
            var result = new SelbevioResult<List<NotificationType>> ();

            var qp = QP ("deviceId", Syroza.Selbevio.Session.DeviceId);

            InvokeCore ("getDeviceNotificationSettings", qp, result, callback : o => {
                // This assumes the response is an object holding an "enabled" array. Any other
                // shape throws an invalid cast inside the callback.
                var responseList = (JsonArray)((JsonObject)o) ["enabled"];

                // The server returns integers, and each is cast back to NotificationType. A value
                // with no matching member still casts without error.
                result.Result = responseList.Select (obj => (NotificationType)Convert.ToInt32 (obj)).ToList ();
            }, invokedCallback: populateInvoked => {
                callback (result);
            });
        }

        #endregion

        #region New User / Onboarding

        /// <summary>
        /// This method returns a list of recommended artists for a
        /// new user.
        /// </summary>
        /// <param name="callback">Callback which will receive a list of objects.</param>
        /// <param name="extras">Additional object metadata to return, in addition to the object keys.</param>
        public void GetOnboardingArtistSuggestions (SelbevioResultCallback<ListModel<ObjectModel>> callback, string extras = null)
        {
            extras = GetExtras (extras, null);
            Invoke ("getOnboardingArtistSuggestions", QP (true, "extras", extras, "stations", true), callback);
        }

        /// <summary>
        /// This method returns a list of station suggestions for a new user.
        /// </summary>
        /// <param name="callback">Callback which will receive stations in a ListModel</param>
        /// <param name="extras">Additional object metadata to return, in addition to the object keys.</param>
        public void GetOnboardingStationSuggestions (SelbevioResultCallback<ListModel<ObjectModel>> callback, string extras = null)
        {
            extras = GetExtras (extras, null);
            Invoke ("getOnboardingStationSuggestions", QP (true, "extras", extras), callback);
        }

        #endregion

        #region Search

        /// <summary>
        /// Searches for people in the tagged catalog.
        /// Custom implementation, as API method returns the wrong
        /// response type.
        /// </summary>
        /// <param name="query">The search query text.</param>
        /// <param name="callback">Invoked when the call is finished or fails.</param>
        /// <param name="extras">Additional object metadata to return, in addition to the object keys.</param>
        /// <param name="types">Comma seperated list of types.<br/>Valid values:<br/>
        /// 's' - All music<br/> 'c' - Collection only<br/>'p' - People you follow only<br/>'cp' - Collection and people you follow</param>
        /// <param name="mutual">When true, only returns matches if the current user is also followed by that person.</param>
        /// <param name="start">The index at which to start the result list</param>
        /// <param name="count">The number of results to return</param>
        /// <param name="useCache">Whether or not to check the cache first. If true but the data is not in the
        /// cache yet, the request will be added to the download queue at the same time it is looked up in the
        /// cache.</param>
        /// <returns>A ListModel</returns>
        public virtual ListModel<User> SearchFollowers (string query, SelbevioResultCallback<ListModel<User>> callback = null, string extras = null,
                                                        string types = "s", bool mutual = false, int start = 0,
                                                        int count = 20, bool useCache = false)
        {
            extras = GetExtras (extras, null);
            return InvokeCached<User> ("searchFollowers", QP (true, "extras", extras, "query", query, "types", types,
                                                                     "mutual", mutual, "start", start, "count", count),
                                       callback: callback, useCache: useCache, sendToSideBar: false);
        }


        #endregion

        /// <summary>
        /// Returns an HTML snippet to fill an ad container.  For non-ad enablement Rdios,
        /// this returns a message "no ad inventory... message" that can be ignored.
        /// </summary>
        /// <param name="callback">Invoked when the call is finished or fails</param>
        public virtual void GetAdInfo (SelbevioResultCallback<ListModel<Ad>> callback)
        {
            // The advertising id is preferred, and the device id is used when it is null or empty.
            string id = !String.IsNullOrEmpty (Syroza.Selbevio.Session.AdvertisingId) ? Syroza.Selbevio.Session.AdvertisingId : Syroza.Selbevio.Session.DeviceId;
            // Every device type other than Android is labelled "idfa". The value sent is
            // "prefix:id", for example "gaid:" followed by the id.
            string deviceType = (Syroza.Selbevio.Session.DeviceType == SelbevioDeviceType.Android) ? "gaid" : "idfa";
            Invoke ("getAdInfo", QP (true,"advertisingId", $"{deviceType}:{id}", "iframeSupport", true), callback);
        }

        /// <summary>
        /// Sends an HTTP GET to a tracking URL obtained from the getAdInfo() response.  This should be
        /// done loosely at a given cadence, following platform standards and guidelines.
        /// </summary>
        /// <param name="uri">the url to ping</param>
        public virtual void PingAdUrl (Uri uri)
        {
            if (uri != null) {
                // Both completion handlers are empty, so the response is ignored and failures are
                // neither reported nor retried.
                PerformHttp (uri, "GET", QP (), state => {}, state => { } );
            }
        }

        #region Music Browsing

        /// <summary>
        /// Return JsonObject for topic fetching.
        /// </summary>
        /// <returns>a JsonObject</returns>
        /// <param name="includeArtists">If set to <c>true</c> include artists.</param>
        public static JsonObject GetTopicExtras (bool includeArtists)
        {
            // "-*" clears the default extras so only the listed fields come back, in keeping with
            // the extras convention used by these calls.
            var contentExtras = new List<object> {
                "-*",
                "icon",
                "name",
                "type",
                "key",
                "shortUrl",
                "market",
                "format"
                };

            // Artist objects under "content" are asked for with their own "-*" reset, which limits
            // them to type, key and name.
            if (includeArtists) {
                contentExtras.Add (new JsonObject {
                        { "field", "artists" },
                        { "extras", new List<string> { "-*", "type", "key", "name" } }
                        });
            }

            return new JsonObject {
                { "field", "content" },
                { "extras", contentExtras }
                };
        }

        /// <summary>
        /// Gets all topics optionally containing collection items.
        /// </summary>
        /// <param name="callback">A Callback lambda</param>
        /// <param name="useCache">Whether or not to check the cache first. If true but the data is not in the
        /// cache yet, the request will be added to the download queue at the same time it is looked up in the
        /// cache.</param>
        /// <param name="contentsCount">Not sent with the request.</param>
        /// <returns>A ListModel of Topics</returns>
        public virtual ListModel<Topic> GetTopics (SelbevioResultCallback<ListModel<Topic>> callback, bool useCache = false,
                                                   int contentsCount = 5)
        {
            // contentsCount is not placed in this request. Only the contentCount field and
            // "contentSummaries" are asked for.
            var extras = new JsonObject {
                { "field", "contentCount" }
            };

            JsonArray topicExtras = new JsonArray { extras, "contentSummaries" };
            topicExtras = GetExtras (topicExtras);

            return InvokeCached<Topic> ("getTopics", QP ("extras", topicExtras.ToString ()), callback: callback,
                                        useCache: useCache, sendToSideBar: false);
        }

        /// <summary>
        /// Gets all of the collection items in a topic (<see cref="Topic.ShortUrl"/> requires opts param)
        /// </summary>
        /// <param name="topicKey">A topic key</param>
        /// <param name="callback">A SelbevioResultCallback</param>
        /// <returns>A ListModel of EditorialCollectionItem's</returns>
        public virtual ListModel<EditorialCollectionItem> GetTopicItems (string topicKey, SelbevioResultCallback<ListModel<EditorialCollectionItem>> callback)
        {
            return Invoke<EditorialCollectionItem> ("getTopicItems", QP (false, "topic", topicKey), callback: callback);
        }

        #endregion

        #region IAP Methods

        /// <summary>
        /// Invoked to fetch localized pricing for subscription IAP's.  As this call uses the device
        /// AppStore API's to get product pricing it MUST be invoked from the UI thread on the mobile side.
        /// </summary>
        /// <param name="callback">A SelbevioResult callback</param>
        public virtual void GetPriceAndIapInfo (SelbevioResultCallback<Dictionary<string, ProductPricing>> callback)
        {
            var result = new SelbevioResult<Dictionary<string, ProductPricing>> ();

            InvokeCore ("getPriceAndIapInfo", QP (), result,
                callback: json => {
                    var dict = json as JsonObject;

                    result.Result = new Dictionary<string, ProductPricing>();

                    // Each top-level key of the response is one product. Every value is cast to
                    // JsonObject, so a non-object value throws here rather than being skipped.
                    foreach (var kvp in dict) {
                        var product = (JsonObject) kvp.Value;
                        var productPricing = new ProductPricing();

                        // The "plus" key maps to the display name "Select"; every other key,
                        // whatever it is, maps to "Unlimited". The dictionary is still keyed by
                        // the raw response key, not by this name.
                        if(kvp.Key == "plus") // Versioning issue, Android has an older name for this
                            productPricing.Name = "Select";
                        else
                            productPricing.Name = "Unlimited";

                        if (product.ContainsKey ("itunes")) {
                            var itunesInfo = (JsonArray) product ["itunes"];
                            // The "itunes" array is read as [price, id]: index 0 is the price and
                            // index 1 the product id, so both are set only when it has at least
                            // two elements. A null element becomes an empty string rather than a
                            // missing value.
                            if (itunesInfo != null && itunesInfo.Count >= 2) {
                                productPricing.Id = (itunesInfo[1] != null) ? itunesInfo[1].ToString () : String.Empty;
                                productPricing.Price = (itunesInfo[0] != null) ? itunesInfo[0].ToString () : String.Empty;
                            }
                        }

                        if (product.ContainsKey ("standard")) {
                            var standardInfo = (JsonArray) product ["standard"];
                            if (standardInfo != null && standardInfo.Count >= 1) {
                                productPricing.StandardPrice = (standardInfo[0] != null) ? standardInfo[0].ToString () : String.Empty;
                            }
                        }

                        result.Result [kvp.Key] = productPricing;
                    }
},
                invokedCallback: populateInvokedCallback => {
                    callback (result);
                });
        }

        #endregion

        public void GetNewReleasesStationAndAlbums (SelbevioResultCallback<NewReleasesStationAndAlbums> callback, GetNewReleases_Time? time = null, int? start = null, int? count = null, string extras = null)
        {
            string timeString = null;
            if (time.HasValue) {
                // A null time sends no time parameter. A value outside the four handled members
                // throws before any request is made.
                switch (time) {
                case GetNewReleases_Time.Lastweek:
                    timeString = "lastweek";
                    break;

                case GetNewReleases_Time.Overview:
                    timeString = "overview";
                    break;

                case GetNewReleases_Time.Thisweek:
                    timeString = "thisweek";
                    break;

                case GetNewReleases_Time.Twoweeks:
                    timeString = "twoweeks";
                    break;

                default:
                    // This uses ArgumentException(message, paramName) with the arguments swapped
                    // from what the names suggest, so "time" ends up as the message.
                    throw new ArgumentException ("time", "invalid value: " + time);
                }
            }

            extras = GetExtras (extras, null);

            var result = new SelbevioResult<NewReleasesStationAndAlbums> ();

            InvokeCore ("getNewReleasesStationAndAlbums", QP (true, "time", timeString, "start", start, "count", count, "extras", extras), result,
                callback: o => {
                    var json = (JsonObject)o;
                    result.Result = new NewReleasesStationAndAlbums (json);
                },
                invokedCallback: populateInvoked => {
                    callback (result);
                }
            );
        }

        public virtual ListModel<ObjectModel> GetHeavyRotation (SelbevioResultCallback<ListModel<ObjectModel>> callback, ObjectKey? user = null, GetHeavyRotation_Type? type = null, bool? friends = null, int? limit = null, int? start = null, int? count = null, JsonArray extras = null, bool useCache = false)
        {
            string typeString = null;
            if (type.HasValue) {
                // A null type sends no type parameter. An undefined enum value throws before any
                // request is made.
                switch (type) {
                case GetHeavyRotation_Type.Albums:
                    typeString = "albums";
                    break;

                case GetHeavyRotation_Type.Artists:
                    typeString = "artists";
                    break;

                case GetHeavyRotation_Type.Playlists:
                    typeString = "playlists";
                    break;

                case GetHeavyRotation_Type.Tracks:
                    typeString = "tracks";
                    break;

                case GetHeavyRotation_Type.Stations:
                    typeString = "stations";
                    break;

                default:
                    throw new ArgumentException ("type", "invalid value: " + type);
                }
            }

            extras = GetExtras (extras);

            return InvokeCached<ObjectModel> ("getHeavyRotation", QP (true, "user", user, "type", typeString, "friends", friends, "limit", limit, "start", start, "count", count, "extras", extras.ToString ()), callback: callback, useCache: useCache, sendToSideBar: false);
        }

        public void GetKeysInSets (SelbevioResultCallback<JsonObject> callback, IEnumerable<string> setTypes, int lastVersion)
        {
            var result = new SelbevioResult<JsonObject> ();

            // The set types are joined with commas. The version is the last version the caller has
            // seen, presumably so the server can return only what changed.
            InvokeCore ("getKeysInSetTypes", QP (true, "setTypes", String.Join (",", setTypes), "version", lastVersion), result,
                callback: o => {
                    result.Result = (JsonObject)o;
                }, invokedCallback: populatedInvoke =>
                {
                    callback (result);
                }
            );
        }

        public void GetKeysInSet (SelbevioResultCallback<JsonObject> callback, string setType, long? timestamp = null)
        {
            var result = new SelbevioResult<JsonObject> ();

            InvokeCore ("getKeysInSetType", QP (true, "setType", setType, "timestamp", timestamp), result,
                callback: o => {
                    result.Result = (JsonObject)o;
                }, invokedCallback: populatedInvoke =>
                {
                    callback (result);
                }
            );
        }

        public virtual ListModel<ObjectModel> GetSet (SelbevioResultCallback<ListModel<ObjectModel>> callback, string setType, int? start = null, int? count = null, string extras = null)
        {
            extras = GetExtras (extras, null);

            // start and count are put in the query to select the requested page; null values are
            // left out.
            return Invoke<ObjectModel> ("getSetTypeContents", QP (true, "setType", setType, "start", start, "count", count, "extras", extras), callback: callback);
        }

        public virtual void AddToLimitedDownloads (SelbevioResultCallback<JsonObject> callback, IEnumerable<ObjectKey> keys)
        {
            var result = new SelbevioResult<JsonObject> ();

            // The keys are sent as one comma-separated list; an empty sequence sends an empty
            // string.
            InvokeCore ("addToLimitedDownloads", QP (true, "keys", String.Join (",", keys)), result,
                callback: o => {
                    result.Result = (JsonObject)o;
                }, invokedCallback: succeeded =>
                {
                    callback (result);
                }
            );
        }

        public virtual void AddToSet (SelbevioResultCallback<bool> callback, string setType, IEnumerable<ObjectKey> keys)
        {
            Invoke("addToSetType", QP(true, "keys", String.Join(",", keys), "setType", setType), callback: callback);
        }

        public virtual void RemoveFromSet (SelbevioResultCallback<bool> callback, string setType, IEnumerable<ObjectKey> keys)
        {
            Invoke("removeFromSetType", QP(true, "keys", String.Join(",", keys), "setType", setType), callback: callback);
        }

        public virtual void ResetSet (SelbevioResultCallback<bool> callback, string setType)
        {
            Invoke("resetSetType", QP(true, "setType", setType), callback: callback);
        }

        #region Reporting

        /// <summary>
        /// Sends reporting events (JSON objects named by their "_meta" name) in one call; the
        /// callback, when given, hears whether the call succeeded.
        /// </summary>
        public void SendReportingEventsToPublishEvents (JsonArray events, Action<bool> callback)
        {
            var result = new SelbevioResult<object> ();
            InvokeCore ("publishEvents", QP ("events", events.ToString ()), result,
                callback: o => result.Result = o,
                invokedCallback: populateInvoked => {
                    if (callback != null) {
                        callback (populateInvoked);
                    }
                });
        }

        /// <summary>
        /// Opens a listening session on a live radio stream; the reply carries its "sessionId".
        /// </summary>
        public void SendStartLiveSession (SelbevioResultCallback<JsonObject> callback, LiveRadioStream source)
        {
            var result = new SelbevioResult<JsonObject> ();
            InvokeCore ("startLiveSession", QP ("key", source.ObjectKey), result,
                callback: o => result.Result = (JsonObject)o,
                invokedCallback: populateInvoked => callback (result));
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Returns the current user's notification feed. This call also returns the unread notification count and
        /// the last seen notification ID. When iterating through a series of getNotifications requests, the user
        /// should use the 'end_id' value contained in the result.  The user should cache the 'last_seen_id' (which
        /// is the ID of the most recent notification)... if the lastSeenId is known subsequent use of this API should
        /// provide the value as lastSeenId param
        /// </summary>
        /// <param name="callback">Invked when the notifications have been obtained and parsed</param>
        /// <param name="lastSeenId">If this is the initial call, this should be a null (""). Each subsequent call should
        /// use the end_id STRING from the previous requests result.</param>
        /// <param name="count">The requested page size</param>
        /// <param name="extras">The extra fields which should be returned by this call</param>
        public void GetNotifications (SelbevioResultCallback<NotificationFeed> callback, string lastSeenId = null, int count = 10, JsonArray extras = null)
        {
            extras = GetExtras (extras);

            var result = new SelbevioResult<NotificationFeed> ();

            // lastSeenId is sent under the name "last_id". A null value sends no cursor, which
            // fetches the first page.
            InvokeCore ("getNotifications", QP (true, "last_id", lastSeenId, "count", count, "extras", extras.ToString()), result,
                callback: obj => {
                    result.Result = new NotificationFeed ((JsonObject)obj);
                },
                invokedCallback: populateInvoked => {
                    callback (result);
                });
        }

        public void GetSetContentsWithMetadata(SelbevioResultCallback<JsonObject> callback, string setType, IEnumerable<ObjectKey> keys, ObjectKey user, string extras = null)
        {
            extras = GetExtras(extras, null);
            var result = new SelbevioResult<JsonObject>();
            InvokeCore("getSetContentsWithMetadata",
                QP(true, "setType", setType, "keys", String.Join(",", keys), "user", user, "extras", extras),
                result,
                callback: o => {
                    result.Result = (JsonObject)o;
                },
                invokedCallback: populateInvoked => {
                    callback(result);
                }
            );

        }

        public void GetTrackFromMetadata(string artistName, string trackName, SelbevioResultCallback<Track> callback)
        {
            var qp = QP(true, "artistName", artistName, "trackTitle", trackName);
            var result = new SelbevioResult<Track>();
            InvokeCore("matchTrack", qp, result, callback: o => {
                var jsonObj = o as JsonObject;
                // The cast assumes the response is an object with an "items" array. If "items" is
                // missing or not an array, itemList is null and the Count check throws.
                var itemList = jsonObj ["items"] as JsonArray;
                // Only the first match is used. With no items, or a first item that is not an
                // object, result.Result stays null.
                if(itemList.Count > 0) {
                    var firstMatch = itemList [0] as JsonObject;
                    if(firstMatch != null) {
                        var returnTrack = new Track (firstMatch);
                        result.Result = returnTrack;
                    }
                }
            },
                invokedCallback: populateInvoked =>
                {
                    callback(result);
                });
        }

        /// <summary>
        /// Returns the total number and (max of 10) of unread notifications for the signed-in user.
        /// If this call is used to update UI please ensure it is done on the main thread as appropriate for the 
        /// device platform on which the SDK is being used.
        /// </summary>
        /// <param name="max">No value passed in or a value of 10 returns the maximum</param>
        public void GetNotificationsCount (SelbevioResultCallback<int> callback, int? max = null)
        {
            var result = new SelbevioResult<int> ();
            // A null max leaves the parameter out of the query.
            InvokeCore ("getNotificationsCount", QP (true, "max", max), result,
                callback: o => {
                    result.Result = Convert.ToInt32(o);
                },
                invokedCallback: _ => {
                    callback (result);
                }
            );
        }
        #endregion
    }
}
