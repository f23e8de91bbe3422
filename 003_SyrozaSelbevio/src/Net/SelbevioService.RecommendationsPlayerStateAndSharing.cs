/*
 * Wraps remote API methods for split search, recommendations, queue and play history, player
 * state, app logs, stations, related artists, sharing, station votes and comments. Most methods
 * build a query with QP, often with fields from GetExtras, create a SelbevioResult and call
 * InvokeCore with two lambdas: a populate step that turns the response object into result.Result,
 * and a completion step that receives whether populate ran and hands the result to the caller's
 * callback. Methods that return a ListModel go through Invoke or InvokeCached and hand that model
 * back at once. SubmitAppLog skips InvokeCore and posts directly through an authorized WebClient,
 * either blocking or asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Hyena;
using Hyena.Json;
using Hyena.Net;
using Hyena.Net.OAuth;

namespace Syroza.Selbevio.Net
{
    public abstract partial class SelbevioService : OAuthWebService
    {
        /// <summary>
        /// Returns a SplitSearchResult at once and fills that same object in place when the
        /// response arrives, so a caller can bind to its groups before they load. The callback
        /// fires after filling, or after a failure in which populate never ran.
        /// </summary>
        public SplitSearchResult SplitSearch(SelbevioResultCallback<SplitSearchResult> callback, 
            string query, int count = 10)
        {
            // The result only carries the outcome to the callback; the caller's handle is
            // split_search_result below.
            var result = new SelbevioResult<SplitSearchResult> ();

            var split_search_result = new SplitSearchResult ();
            // Marks every group list as finished loading, with a success flag. It runs once with
            // true at the end of a successful populate, or once with false from the completion
            // step when populate was never invoked.
            var mark_done = new Action<bool> ((success) => {
                foreach (var list in split_search_result.Groups.Values) {
                    list.DoneLoading (success);
                }
            });

            // Asks for album counts and locations on the returned objects.
            var extras = GetExtras ("albumCount,location", null);
            
            // The response is one JSON object whose keys name result groups; each key is mapped to
            // a model type and then stored either as a count or as a list of loaded objects.
            InvokeCore ("splitSearch", QP (true, "query", query, "extras", extras, "count", count),
                result, false, false, o => 
            {
                JsonObject json = (JsonObject) o;
                foreach (var group in json) {
                    Type type;
                    switch (group.Key) {
                        case "top":
                            // The "top" entry is loaded as a model, but only its runtime type is
                            // kept, as Top; if loading yields null, Top is left unchanged. The
                            // loop then moves to the next key.
                            var top_obj = ModelFactory.Load<ObjectModel> (group.Value as JsonObject);
                            if (top_obj != null) {
                                split_search_result.Top = top_obj.GetType ();
                            }
                            continue;
                        // Each type has a pair of keys, one ending in "_count" with a number and
                        // one with the items, and both resolve to the same type so they fill
                        // matching Counts and Groups entries.
                        case "artist_count":
                        case "artists":
                            type = typeof (Artist);
                            break;
                        case "album_count":
                        case "albums":
                            type = typeof (Album);
                            break;
                        case "track_count":
                        case "tracks":
                            type = typeof (Track);
                            break;
                        case "playlist_count":
                        case "playlists":
                            type = typeof (Playlist);
                            break;
                        case "label_count":
                        case "labels":
                            type = typeof (Label);
                            break;
                        case "user_count":
                        case "users":
                            type = typeof (User);
                            break;
                        // Keys not listed here are ignored.
                        default:
                            continue;
                    }

                    // The suffix decides the storage. For example "album_count": 12 gives
                    // Counts[typeof(Album)] = 12, while "albums": [...] loads each element and
                    // appends it to Groups[typeof(Album)].
                    if (group.Key.EndsWith("_count")) {
                        split_search_result.Counts[type] = Convert.ToInt64(group.Value);
                    } else {
                        // The value is read through ListModelHelper.GetArrayFromJson, and each
                        // element is then cast to JsonObject.
                        var list = ListModelHelper.GetArrayFromJson(group.Value as IJsonCollection);
                        foreach (JsonObject item in list) {
                            var obj = ModelFactory.Load<ObjectModel> (item);
                            split_search_result.Groups[type].Add(obj);
                        }
                    }
                }

                // Groups are marked done before the result is assigned, so list observers hear of
                // completion before the callback fires.
                mark_done(true);
                result.Result = split_search_result;
            }, (populateInvoked) => {
                // Without this, a failed request would leave the group lists waiting for a done
                // signal that never comes.
                if (!populateInvoked) {
                    mark_done (false);
                }

                callback (result);
            });

            return split_search_result;
        }
        
        /// <summary>
        /// Turns a recommendations response into rows. It expects a top-level "items" array whose
        /// elements each hold module, reason, cursor, their own "items" array of sources, and an
        /// optional seed. GetRecommendations and GetMoreRecommendations both share this parser.
        /// </summary>
        private List<RecommendationRow> PopulateRecommendations (object o)
        {
            List<RecommendationRow> resultList = new List<RecommendationRow>();
            object items = ((JsonObject)o)["items"];
            
            foreach (object row in (JsonArray)items) {
                
                RecommendationRow resultRow = new RecommendationRow ();
                JsonObject rowObj = (JsonObject)row;
                // The module string is converted by RecommendationRow.FromString; a missing key is
                // passed on as the default string value.
                resultRow.Module = RecommendationRow.FromString (rowObj.GetValueOrDefault<string>("module"));
                // The numeric reason is cast straight to the enum. A missing reason reads as 0,
                // and values with no named member are still accepted by the cast.
                resultRow.Reason = (RecommendationReason)(rowObj.GetValueOrDefault<int>("reason"));
                // The cursor is kept so the caller can later pass it to GetMoreRecommendations for
                // more items in this row.
                resultRow.Cursor = rowObj.GetValueOrDefault<string>("cursor");
                
                object obj = ((JsonObject)rowObj)["items"];
                var recommendations = new ListModel<Source>();
                // Each inner item is loaded as a Source, in response order.
                foreach (object o2 in (JsonArray)obj) {
                    JsonObject jsonObj = (JsonObject)o2;
                    recommendations.Add(ModelFactory.Load<Source> (jsonObj));
                }
                resultRow.Recommendations = recommendations;

                // Seed is set only when the key exists and is not null; otherwise it stays at the
                // row's default.
                if (((JsonObject)rowObj).ContainsKey("seed") && ((JsonObject)rowObj)["seed"] != null) {
                    var seedObj = ((JsonObject)rowObj)["seed"];
                    resultRow.Seed = ModelFactory.Load<Source> ((JsonObject)seedObj);
                }

                resultList.Add (resultRow);
            }

            return resultList;
        }
        
        /// <summary>
        /// Requests rows for the named modules, with count items per row. The returned list is the
        /// empty one created here: populate assigns a new list to the captured variable, so the
        /// rows reach the caller only through the callback's result.Result.
        /// </summary>
        public List<RecommendationRow> GetRecommendations (SelbevioResultCallback<List<RecommendationRow>> callback, 
            string[] modules, int count = 4, string extras = null)
        {
            SelbevioResult<List<RecommendationRow>> result = new SelbevioResult<List<RecommendationRow>>();
            List<RecommendationRow> listResult = new List<RecommendationRow>();
            InvokeCore("getRecommendations", QP (true, "modules", modules, "count", count,
                "extras", GetExtras (extras)), result, false, false, 
                       (o) => {
                            listResult = PopulateRecommendations (o);
                       }, 
                       (populateInvoked) => {
                            // Runs whether or not populate ran; on failure listResult is still the
                            // empty list, so the callback gets an empty list rather than null.
                            result.Result = listResult;
                            callback(result);
                       });
           
            return listResult;
        }
        
        /// <summary>
        /// Same flow as GetRecommendations, but keyed by cursors taken from earlier rows rather
        /// than by module names. The same limit applies: the returned list stays empty, and rows
        /// arrive through the callback.
        /// </summary>
        public List<RecommendationRow> GetMoreRecommendations (SelbevioResultCallback<List<RecommendationRow>> callback, 
            string[] cursors, int count = 4, string extras = null)
        {
            SelbevioResult<List<RecommendationRow>> result = new SelbevioResult<List<RecommendationRow>>();
            List<RecommendationRow> listResult = new List<RecommendationRow>();
            InvokeCore("getMoreRecommendations", QP (true, "cursors", cursors, "count", count,
                "extras", GetExtras (extras)), result, false, false, 
                       (o) => {
                            listResult = PopulateRecommendations (o);
                       }, 
                       (populateInvoked) => {
                            result.Result = listResult;
                            callback(result);
                       });
           
            return listResult;
        }

        /// <summary>
        /// Fetches the user's queue as generic ObjectModel items; the list model comes back at once
        /// and Invoke fills it.
        /// </summary>
        public ListModel<ObjectModel> GetQueue(SelbevioResultCallback<ListModel<ObjectModel>> callback, User user)
        {
            // GetExtras(string.Empty) asks for the default extras with nothing added.
            var qp = QP(true, "user", user, "extras", GetExtras(string.Empty));
            var list_model = Invoke<ObjectModel>("getQueue", qp, callback);
            return list_model;
        }

        /// <summary>
        /// Play history is paged by count and an optional start offset; when start is null it is
        /// passed to QP as null.
        /// </summary>
        public ListModel<ObjectModel> GetPlayHistory(SelbevioResultCallback<ListModel<ObjectModel>> callback, 
            User user, int count, int? start = null)
        {
            var qp = QP(true, "user", user, "count", count, "start", start, "extras", GetExtras(string.Empty));
            var list_model = Invoke<ObjectModel>("getPlayHistory", qp, callback);
            return list_model;
        }

        /// <summary>
        /// Asks the service to create an affiliate link for an artist and gives back its short URL.
        /// If the response lacks "shortUrl", the callback gets a result whose Result is null.
        /// </summary>
        public virtual void CreateArtistAffiliateLink (SelbevioResultCallback<string> callback,
            Artist account, Artist artist, string linkDest)
        {
            var result = new SelbevioResult<string> ();
            InvokeCore ("createArtistAffiliateLink", QP (true, "request", account, "artist", artist, "linkDest", linkDest),
                result, false, true, o => {
                JsonObject json = (JsonObject) o;
                if (json.ContainsKey("shortUrl")) {
                    result.Result = json["shortUrl"].ToString();
                }
            }, (populatedInvoke) => {
                callback (result);
            });
        }

        /// <summary>
        /// Fetches publish/subscribe connection info; the raw response object is cast to
        /// PubSubInfo.
        /// </summary>
        public void GetPubSubInfo (SelbevioResultCallback<PubSubInfo> callback)
        {
            var result = new SelbevioResult<PubSubInfo> ();
            InvokeCore ("pubsubInfo", QP (), result, false, true, o => {
                result.Result = (PubSubInfo)(JsonObject) o;
            }, (populatedInvoke) => {
                callback (result);
            });
        }

        /// <summary>
        /// Sends the version numbers of the player state and queue the client already holds and
        /// returns the raw JSON response, asking for the same station playback extras
        /// GenerateStation uses.
        /// </summary>
        public void GetPlayerState (SelbevioResultCallback<JsonObject> callback,
            int playerStateVersion, int queueVersion)
        {
            var result = new SelbevioResult<JsonObject> ();
            InvokeCore ("getPlayerState", QP (true, "player_state_version", playerStateVersion,
                "queue_version", queueVersion, "extras", GetExtras(StationPlaybackExtras)), result, false, true, o => {
                    result.Result = (JsonObject)o;
            }, (populatedInvoke) => {
                callback (result);
            });
        }

        /// <summary>
        /// Uploads player state and queued sources as strings already serialized by the caller; the
        /// response JSON is passed back unparsed.
        /// </summary>
        public void SavePlayerState (SelbevioResultCallback<JsonObject> callback,
            string playerState, string queuedSources)
        {
            var result = new SelbevioResult<JsonObject> ();
            InvokeCore ("savePlayerState", QP (true, "player_state", playerState,
                "queue", queuedSources, "extras", GetExtras (string.Empty)), result, false, true, o => {
                    result.Result = (JsonObject)o;
            }, (populatedInvoke) => {
                callback (result);
            });
        }

        /// <summary>
        /// Looks up metadata for an application by consumer key and returns the raw JSON.
        /// </summary>
        public void GetApplicationMetadata (SelbevioResultCallback<JsonObject> callback,
            string consumerKey)
        {
            var result = new SelbevioResult<JsonObject> ();
            InvokeCore ("applicationMetadata", QP (true, "consumer_key", consumerKey),
                result, false, false, o => {
                    result.Result = (JsonObject)o;
            }, (populatedInvoke) => {
                callback (result);
            });
        }

        /// <summary>
        /// Posts a log to SubmitAppLogUri with the client's credentials applied to a new WebClient
        /// per call. In both modes success means the JSON reply holds {"result":{"result":0}}; any
        /// other shape or code is reported as a failure. With no callback, every outcome, including
        /// errors, is silently dropped.
        /// </summary>
        public void SubmitAppLog (string log, string appName, 
                bool synchronous = false, SelbevioResultCallback<bool> callback = null)
        {
            var web_client = new WebClient ();
            Credentials.AuthorizeWebClient (web_client);
            var url = SubmitAppLogUri;
            // The log is URL-encoded because it is free text inside a form-encoded body.
            var post_data = string.Format ("method=submitAppLog&appName={0}&log={1}",
                                    appName, HttpUtilities.UrlEncode(log));

            if (synchronous) {
                try {
                    // Starts at -1 so a reply without the nested result field counts as a failure.
                    // For example {"result":{"result":0}} sets code to 0 and succeeds,
                    // {"result":{"result":2}} fails with the reply attached, and {"status":"ok"}
                    // leaves -1 and fails.
                    var code = -1;
                    // Blocks the calling thread until the server answers.
                    var str = web_client.UploadString (url, "POST", post_data);
                    var json = JsonObject.FromString (str);
                    JsonObject result_json;
                    if (json.TryGetValue<JsonObject> ("result", out result_json)) {
                        result_json.TryGetValue<int> ("result", out code);
                    }

                    if (callback != null) {
                        if (code == 0) {
                            callback (new SelbevioResult<bool>() { Result = true });
                        } else {
                            callback (new SelbevioResult<bool>() { 
                                            Result = false,
                                            Exception = new SelbevioServiceException ("submitAppLog", json)
                            });
                        }
                    }

                } catch (Exception e) {
                    // Upload, network or JSON parse errors all end here and are wrapped with the
                    // method name.
                    if (callback != null) {
                        callback (new SelbevioResult<bool>() { 
                                        Result = false,
                                        Exception = new SelbevioServiceException ("submitAppLog", e)
                        });
                    }
                }
            } else {

                // The completion handler is attached only when someone will be told the outcome.
                if (callback != null) {
                    // Declared as null first so the lambda can refer to itself when unsubscribing.
                    UploadStringCompletedEventHandler handler = null;
                    handler = (o, e) => {
                        // Yes, unsubscribe on the first callback; we should have one callback per UploadStringAsync() call.
                        web_client.UploadStringCompleted -= handler;

                        // Only a finished, uncancelled upload has a usable e.Result to parse.
                        if (e.Error == null && !e.Cancelled) {
                            var code = -1;
                            JsonObject result;

                            try {
                                // A parse failure reports the exception and returns, so the code
                                // check below never runs on a missing reply.
                                result = JsonObject.FromString (e.Result);
                                JsonObject result_json;
                                if (result.TryGetValue<JsonObject> ("result", out result_json)) {
                                    result_json.TryGetValue<int> ("result", out code);
                                }
                            } catch (Exception ex) {
                                callback (new SelbevioResult<bool>() { 
                                                Result = false,
                                                Exception = new SelbevioServiceException ("submitAppLog", ex)
                                });
                                return;
                            }

                            // Same rule as the blocking path: only code 0 counts as success.
                            if (code == 0) {
                                callback (new SelbevioResult<bool>() { Result = true });
                            } else {
                                callback (new SelbevioResult<bool>() { 
                                                Result = false,
                                                Exception = new SelbevioServiceException ("submitAppLog", result)
                                });
                            }
                        } else {
                            // Errors and cancellations are reported with e.Error as the wrapped
                            // cause.
                            callback (new SelbevioResult<bool>() { 
                                Result = false,
                                Exception = new SelbevioServiceException ("submitAppLog", e.Error)
                            });
                         }

                    };
                    web_client.UploadStringCompleted += handler;
                }

                // Errors thrown while starting the upload are caught here and reported through the
                // callback.
                try {
                    web_client.UploadStringAsync (url, "POST", post_data);
                } catch (Exception e) {
                    if (callback != null) {
                        callback (new SelbevioResult<bool>() { 
                            Result = false,
                            Exception = new SelbevioServiceException ("submitAppLog", e)
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Field names each prefixed with "-", built as a new list on every read.
        /// </summary>
        public static IEnumerable<string> StationOmitExras { get { return new List<string> { "-tracks", "-count", "-length", "-user", "-trackKeys" }; } }

        /// <summary>
        /// Station fields to request together with the "-" entries from StationOmitExras. A fresh
        /// list is built on every read, so callers may change it without affecting others.
        /// </summary>
        public static IEnumerable<string> StationRequestExtras { get {
            var list = new List<string> {
                "icon", "artists", "description", "url", "shortUrl",
                "baseIcon", "format",
            };
            list.AddRange(StationOmitExras);
            return list;
        } }

        /// <summary>
        /// Generates a station from a seed key and returns it through the callback as a Station
        /// built from the response. Excluded track keys are joined with "," into one parameter, and
        /// the optional preset is passed even when null.
        /// </summary>
        public virtual void GenerateStation (ObjectKey key, IEnumerable<ObjectKey> excludeTracks,
            int count, int? preset, SelbevioResultCallback<Station> callback)
        {
            var result = new SelbevioResult<Station> ();
            var qp = QP (true, "station_key", key, "exclude_tracks", excludeTracks.Join (","),
                                      "count", count, "preset", preset, "extras", GetExtras(StationPlaybackExtras));
            InvokeCore ("generateStation", qp, result, false, false, 
                o => {
                    result.Result = new Station ((JsonObject) o);
                }, populateInvoked => {
                    callback (result);
                });
        }

        /// <summary>
        /// Paged list of artists related to the given one; start and count are optional and, when
        /// null, passed to QP as null.
        /// </summary>
        public ListModel<Source> GetRelatedArtists(SelbevioResultCallback<ListModel<Source>> callback,
            ObjectKey artistKey, int? start = null, int? count = null, string extras = null)
        {
            return Invoke<Source>("getRelatedArtists", QP(true, "artist", artistKey, "start", start,
                "count", count, "extras", GetExtras(extras)), callback);
        }

        /// <summary>
        /// Same paging and extras as GetRelatedArtists, for the artists that influenced the given
        /// one.
        /// </summary>
        public ListModel<Source> GetInfluentialArtists(SelbevioResultCallback<ListModel<Source>> callback,
            ObjectKey artistKey, int? start = null, int? count = null, string extras = null)
        {
            return Invoke<Source>("getInfluentialArtists", QP(true, "artist", artistKey, "start", start,
                "count", count, "extras", GetExtras(extras)), callback);
        }

        /// <summary>
        /// Same paging and extras as GetRelatedArtists, for the artists the given one influenced.
        /// </summary>
        public ListModel<Source> GetInfluencedArtists(SelbevioResultCallback<ListModel<Source>> callback,
            ObjectKey artistKey, int? start = null, int? count = null, string extras = null)
        {
            return Invoke<Source>("getInfluencedArtists", QP(true, "artist", artistKey, "start", start,
                "count", count, "extras", GetExtras(extras)), callback);
        }

        /// <summary>
        /// Asks whether the current account may send invites. No query parameters are sent.
        /// </summary>
        public void CheckInviteAllowed (SelbevioResultCallback<bool> callback)
        {
            var result = new SelbevioResult<bool> ();
            InvokeCore ("checkInviteAllowed", null, result, false, false, o => {
                var json = (JsonObject) o;
                // A missing "allowed" key reads as the default bool, false.
                var allowed_members = json.GetValueOrDefault<bool> ("allowed");
                result.Result = allowed_members;
            }, populateInvoked => {
                // The callback is optional here, unlike in most methods in this class.
                if (callback != null) {
                    callback (result);
                }
            });
        }

        /// <summary>
        /// Checks an email address; the response is expected to be a bare boolean, which is cast
        /// directly. The callback is optional.
        /// </summary>
        public void CheckEmailAddress (string email, SelbevioResultCallback<bool> callback)
        {
            var result = new SelbevioResult<bool> ();
            InvokeCore ("checkEmailAddress", QP ("email", email), result, false, false, o => {
                var email_available = (bool) o;
                result.Result = email_available;
            }, populateInvoked => {
                if (callback != null) {
                    callback (result);
                }
            });
        }

        /// <summary>
        /// Signs an email up for an availability notice; the response is cast directly to bool.
        /// </summary>
        public void LetMeKnowWhenSelbevioIsAvailable (SelbevioResultCallback<bool> callback, string email)
        {
            var result = new SelbevioResult<bool> ();
            InvokeCore ("letMeKnowWhenSelbevioIsAvailable", QP ("email", email), result, false, false, 
                       o => result.Result = (bool)o,
                       populateInvoked => callback (result));
        }

        /// <summary>
        /// Sends a store receipt and product id and hands back the raw JSON response.
        /// </summary>
        public void SetAppStoreSubscription (SelbevioResultCallback<JsonObject> callback, string receiptData, string productId)
        {
            var result = new SelbevioResult<JsonObject> ();
            InvokeCore ("setAppStoreSubscription", QP ("receiptData", receiptData, "productId", productId), result, false, false, 
                       o => result.Result = (JsonObject)o,
                       populateInvoked => callback (result));
        }

        /// <summary>
        /// Shares an item with users through one service. The service is wrapped in a one-element
        /// array because the API takes a "services" list; artistKey is optional. The response is
        /// passed back as an untyped object.
        /// </summary>
        public void ShareItem(SelbevioResultCallback<object> callback, ObjectKey key, string message, string service,
            IEnumerable<ObjectKey> users, ObjectKey? artistKey = null)
        {
            var result = new SelbevioResult<object> ();
            InvokeCore ("shareItem", QP (true, "key", key, "message", message, "services", new string[] { service }, "users", users, "artistKey", artistKey), result, false, false, 
                       o => result.Result = o,
                       populateInvoked => callback (result));
        }

        /// <summary>
        /// Links a Facebook account using an access token obtained by the caller; the response JSON
        /// is returned as is.
        /// </summary>
        public void ConnectFacebook (SelbevioResultCallback<JsonObject> callback, string accessToken)
        {
            var result = new SelbevioResult<JsonObject> ();
            InvokeCore ("connectFacebook", QP ("accessToken", accessToken), result, false, false, 
                       o => result.Result = (JsonObject)o,
                       populateInvoked => callback (result));
        }

        /// <summary>
        /// Links a Twitter account using an OAuth token key and secret obtained by the caller.
        /// </summary>
        public void ConnectTwitter (SelbevioResultCallback<JsonObject> callback, string tokenKey, string tokenSecret)
        {
            var result = new SelbevioResult<JsonObject> ();
            InvokeCore ("connectTwitter", QP ("tokenKey", tokenKey, "tokenSecret", tokenSecret), result, false, false, 
                       o => result.Result = (JsonObject)o,
                       populateInvoked => callback (result));
        }

        /// <summary>
        /// Converts the vote enum to the API's string form before sending it. For a value other
        /// than Skip, Favorite or Ban, an error is logged and vote_string stays null when passed to
        /// QP.
        /// </summary>
        public void VoteForTrackOnStation (SelbevioResultCallback<bool> callback, ObjectKey stationKey, 
            ObjectKey trackKey, StationVote vote)
        {
            string vote_string = null;
            switch (vote) {
                case StationVote.Skip: vote_string = "skip"; break;
                case StationVote.Favorite: vote_string = "favorite"; break;
                case StationVote.Ban: vote_string = "ban"; break;
                default:
                    Log.Error (TAG, "Unknown station vote {0}", vote);
                    break;
            }

            var result = new SelbevioResult<bool> ();
            InvokeCore ("voteForTrackOnStation", QP ("station_key", stationKey, "track_key", trackKey, "vote", vote_string), 
                result, false, false, o => result.Result = (bool)o, populateInvoked => callback (result));
        }

        /// <summary>
        /// Bans any item, not just a track, on a station through a separate API method that takes
        /// camelCase parameter names and always sends the vote "ban".
        /// </summary>
        public void BanItemOnStation (SelbevioResultCallback<bool> callback, ObjectKey stationKey, 
            ObjectKey itemKey)
        {
            var result = new SelbevioResult<bool> ();
            InvokeCore ("voteForItemOnStation", QP ("stationKey", stationKey, "itemKey", itemKey, "vote", "ban"), 
                result, false, false, o => result.Result = (bool)o, populateInvoked => callback (result));
        }

        /// <summary>
        /// Lists users who recently used the keyed object; preferNetwork, start and count are
        /// optional and passed to QP as given, including when null.
        /// </summary>
        public ListModel<User> GetRecentConsumers (SelbevioResultCallback<ListModel<User>> callback, ObjectKey key,
            bool? preferNetwork = null, int? start = null, int? count = null, string extras = null)
        {
            return Invoke<User> ("getRecentConsumers", QP ("key", key, "preferNetwork", preferNetwork, 
                "start", start, "count", count, "extras", GetExtras (extras)), callback);
        }

        /// <summary>
        /// Fetches the recent track history of a live radio stream.
        /// </summary>
        public ListModel<Track> GetLiveRadioStreamHistory (SelbevioResultCallback<ListModel<Track>> callback, ObjectKey liveRadioKey)
        {
            return Invoke<Track> ("getLiveRadioStreamHistory", QP ("key", liveRadioKey), callback);
        }

        /// <summary>
        /// Paged list of playlists that contain the album. Extras are resolved through GetExtras
        /// before the query is built.
        /// </summary>
        public virtual ListModel<Playlist> GetPlaylistsContainingAlbum (SelbevioResultCallback<ListModel<Playlist>> callback,
              ObjectKey album, int? start = null, int? count = null, string extras = null)
        {
            extras = GetExtras (extras);
            return Invoke<Playlist>("getPlaylistsContainingAlbum",
                QP (true, "album", album, "start", start, "count", count,
                "extras", extras), callback);
        }

        /// <summary>
        /// Goes through InvokeCached with the caller's useCache flag, which defaults to false.
        /// </summary>
        public virtual ListModel<ObjectModel> GetStations (SelbevioResultCallback<ListModel<ObjectModel>> callback,
            int? start = null, int? count = null, string extras = null, bool useCache = false)
        {
            extras = GetExtras (extras);
            return InvokeCached<ObjectModel>("getStations", QP (true, "start", start, "count", count,
                "extras", extras), callback, useCache);
        }

        /// <summary>
        /// Same shape as GetStations, for stations of friends and tastemakers.
        /// </summary>
        public virtual ListModel<ObjectModel> GetFriendAndTastemakerStations (SelbevioResultCallback<ListModel<ObjectModel>> callback,
            int? start = null, int? count = null, string extras = null, bool useCache = false)
        {
            extras = GetExtras (extras);
            return InvokeCached<ObjectModel>("getFriendAndTastemakerStations", QP (true, "start", start, "count", count,
                "extras", extras), callback, useCache);
        }

        /// <summary>
        /// Same shape as GetStations, filtered by genre.
        /// </summary>
        public virtual ListModel<ObjectModel> GetGenreStations (SelbevioResultCallback<ListModel<ObjectModel>> callback, string genre,
            int? start = null, int? count = null, string extras = null, bool useCache = false)
        {
            extras = GetExtras (extras);
            return InvokeCached<ObjectModel>("getGenreStations", QP (true, "genre", genre, "start", start, "count", count,
                "extras", extras), callback, useCache);
        }

        /// <summary>
        /// Paged comments on an object.
        /// </summary>
        public virtual ListModel<Comment> GetComments (SelbevioResultCallback<ListModel<Comment>> callback, ObjectKey key, 
                int? start = null, int? count = null, string extras = null)
        {
            extras = GetExtras (extras);
            return Invoke<Comment> ("getComments", 
                QP (true, "object", key, "start", start, "count", count, "extras", extras), callback);
        }
    
        /// <summary>
        /// Reads the comment total without fetching comments, by calling getComments with start 0
        /// and count 0 and reading "total" from the response.
        /// </summary>
        public virtual void GetCommentCount (SelbevioResultCallback<long> callback, ObjectKey key) 
        {
            var extras = GetExtras(string.Empty);
            var result = new SelbevioResult<long>();
            InvokeCore ("getComments", QP(true, "object", key, "start", 0, "count", 0, "extras", extras), result, false, false, o => {
                long count = 0;
                // The count is stored only on a successful result with a numeric "total";
                // otherwise Result keeps its default of 0, so a failure and an object with no
                // comments look alike apart from result.Success.
                if (result != null && result.Success) {
                    JsonObject json = o as JsonObject;
                    if (json != null && json.TryGetValue<long>("total", out count)) {
                        result.Result = count;
                    }
                }
            }, (populateInvoked) => {
                callback (result);
            });
        }
    }
}
