/*
 * Wraps account, device, playback, subscription, social and favorites calls of the remote API as
 * methods of the partial service class. Each method turns its typed arguments into named query
 * parameters, mapping enum values to request strings and throwing ArgumentException for a value
 * with no mapping, then hands them to Invoke, InvokeCached or InvokeCore. The InvokeCore callers
 * create one SelbevioResult, fill its Result or Exception in an on_response lambda that reads the
 * raw reply, and pass that same object to the caller's callback when the query completes. The
 * request hook sends requests for the Syrafen host through a fixed proxy, and
 * SetCarrierSubscription depends on that when it targets that host. RegisterDevice encrypts device
 * key material before sending it, and GetPlaybackInfo decrypts the stream address it receives.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Hyena;
using Hyena.Json;
using Hyena.Net.OAuth;
using Syroza;
using Syroza.Crypto;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Net
{
	public abstract partial class SelbevioService : OAuthWebService
	{
		/// <summary>
		/// Requests the followers of user, with optional paging, in-common and in-network filters
		/// and a sort. A null sort leaves the sort parameter null. Extras are normalized by
		/// GetExtras, and useCache is passed on to InvokeCached.
		/// </summary>
		public virtual ListModel<User> GetUserFollowers(
			SelbevioResultCallback<ListModel<User>> callback,
			ObjectKey user,
			int? start = default(int?),
			int? count = default(int?),
			ObjectKey? inCommon = default(ObjectKey?),
			ObjectKey? inNetwork = default(ObjectKey?),
			UserFollowers_Sort? sort = default(UserFollowers_Sort?),
			string extras = default(string),
			bool useCache = false
		)
		{
			string sort__for_request = null;
			if (sort.HasValue)
				switch (sort.Value)
				{
					case UserFollowers_Sort.DateAdded:
						sort__for_request = "dateAdded";
						break;
					case UserFollowers_Sort.Name:
						sort__for_request = "name";
						break;
					default:
						// An enum value outside the listed cases, such as an integer cast to the
						// enum, throws here before any request is built.
						throw new System.ArgumentException("sort", "invalid value: " + sort.ToString());
				}

			extras = GetExtras(extras);
			return this.InvokeCached<User>(
				"userFollowers",
				QP(
					true,
					"user", user,
					"start", start,
					"count", count,
					"inCommon", inCommon,
					"inNetwork", inNetwork,
					"sort", sort__for_request,
					"extras", extras
					),
				callback,
				useCache
			);
		}

		/// <summary>
		/// Same pattern as GetUserFollowers, but with an activity filter and a third sort option.
		/// This call goes through Invoke and is never cached.
		/// </summary>
		public virtual ListModel<User> GetUserFollowing(
			SelbevioResultCallback<ListModel<User>> callback,
			ObjectKey user,
			int? start = default(int?),
			int? count = default(int?),
			bool? interleave = default(bool?),
			ObjectKey? inCommon = default(ObjectKey?),
			UserFollowing_ActivityFilter? activityFilter = default(UserFollowing_ActivityFilter?),
			UserFollowing_Sort? sort = default(UserFollowing_Sort?),
			string extras = default(string)
		)
		{
			string activityFilter__for_request = null;
			if (activityFilter.HasValue)
				switch (activityFilter.Value)
				{
					case UserFollowing_ActivityFilter.Active:
						activityFilter__for_request = "active";
						break;
					case UserFollowing_ActivityFilter.All:
						activityFilter__for_request = "all";
						break;
					case UserFollowing_ActivityFilter.Inactive:
						activityFilter__for_request = "inactive";
						break;
					default:
						throw new System.ArgumentException("activityFilter", "invalid value: " + activityFilter.ToString());
				}

			string sort__for_request = null;
			if (sort.HasValue)
				switch (sort.Value)
				{
					case UserFollowing_Sort.DateAdded:
						sort__for_request = "dateAdded";
						break;
					case UserFollowing_Sort.Name:
						sort__for_request = "name";
						break;
					case UserFollowing_Sort.Recent:
						sort__for_request = "recent";
						break;
					default:
						throw new System.ArgumentException("sort", "invalid value: " + sort.ToString());
				}

			extras = GetExtras(extras);
			// Example: activityFilter = Inactive and sort = Recent send "inactive" and "recent".
			// Leaving both null sends both parameters as null.
			return Invoke<User>("userFollowing", QP(true, "user", user, "start", start, "count", count, "interleave", interleave, "inCommon", inCommon, "activityFilter", activityFilter__for_request, "sort", sort__for_request, "extras", extras), callback, false, null);
		}

		/// <summary>
		/// Runs before every outgoing HTTP request. The host test compares the request URI's host
		/// with syrafen_base_uri's host as plain strings, so requests for every other host are left
		/// as the base class prepared them.
		/// </summary>
		protected override void OnBeforePerformHttpWithRequest(Hyena.Net.HttpRequestState requestState)
		{
			base.OnBeforePerformHttpWithRequest(requestState);
			// Only requests whose host matches the Syrafen base URI go through the proxy.
			// Credentials are reapplied after the proxy is set, once the base class has prepared
			// the request.
			if (requestState.RequestUri.Host == syrafen_base_uri.Host)
			{
				Log.Info(TAG, "Using Syrafen Proxy for request");
				// Each matching request gets its own new WebProxy built from the stored address
				// and port.
				requestState.Request.Proxy = new WebProxy(syrafen_proxy_address, syrafen_proxy_port);
				Credentials.AuthorizeHttpRequestState(requestState);
			}
		}

		/// <summary>
		/// Passes the service name and delivers the server's string reply through the callback.
		/// </summary>
		public virtual void ImportUserPicture(
			SelbevioResultCallback<string> callback,
			string service
		)
		{
			Invoke("importUserPicture", QP(true, "service", service), callback, false, null);
		}

		public virtual void SetUserInfo(
			SelbevioResultCallback<bool> callback,
			string firstName = default(string),
			string lastName = default(string),
			string vanityName = default(string),
			string location = default(string),
			string gender = default(string)
		)
		{
			// Every field is optional, and a field left at its default is passed to QP as null.
			Invoke("setUserInfo", QP(false, "firstName", firstName, "lastName", lastName, "vanityName", vanityName, "location", location, "gender", gender), callback, false, null);
		}

		/// <summary>
		/// Sends the current password with the new value. The boolean outcome comes from Invoke's
		/// own reply handling, as it does in ChangePassword and ForgotPassword.
		/// </summary>
		public virtual void ChangeEmail(
			SelbevioResultCallback<bool> callback,
			string currentPassword,
			string newEmail
		)
		{
			Invoke("changeEmail", QP(true, "currentPassword", currentPassword, "newEmail", newEmail), callback, false, null);
		}

		public virtual void ChangePassword(
			SelbevioResultCallback<bool> callback,
			string currentPassword,
			string newPassword
		)
		{
			Invoke("changePassword", QP(true, "currentPassword", currentPassword, "newPassword", newPassword), callback, false, null);
		}

		public virtual void ForgotPassword(
			SelbevioResultCallback<bool> callback,
			string email
		)
		{
			Invoke("forgotPassword", QP(true, "email", email), callback, false, null);
		}

		/// <summary>
		/// prefs must not be null, because ToString is called on it while the parameters are built.
		/// The JSON object travels as one text parameter.
		/// </summary>
		public void SaveUserPref(SelbevioResultCallback<bool> callback, JsonObject prefs)
		{
			var response = new SelbevioResult<bool>();
			InvokeCore(
				"savePref",
				QP(
					true,
					"prefs", prefs.ToString() 
				),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) =>
				{
					bool state;
					// The reply's text form goes through bool.TryParse, so any text other than
					// true or false in any letter case gives false.
					bool.TryParse(o.ToString(), out state);
					response.Result = state;
				},
				query_completed_delegate: (populateInvoked) => callback(response),
				is_test: false,
				file_data: null
			);
		}

		/// <summary>
		/// coerce_boolean is true here, and the reply is expected to be a JSON object that the
		/// ClientDefaultSettings constructor reads.
		/// </summary>
		public void GetClientDefaultSettings(SelbevioResultCallback<ClientDefaultSettings> callback)
		{
			var response = new SelbevioResult<ClientDefaultSettings>();
			InvokeCore(
				"getClientDefaultSettings",
				QP(),
				response,
				populate: false,
				coerce_boolean: true,
				on_response: (o) => { response.Result = new ClientDefaultSettings((JsonObject)o); },
				query_completed_delegate: (populatedInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// The returned int is the parsed reply. For example, a reply of 1500 gives 1500, and a
		/// reply that does not parse as an int gives 0.
		/// </summary>
		public void GetTermsOfService(SelbevioResultCallback<int> callback)
		{
			var response = new SelbevioResult<int>();
			InvokeCore(
				"getTOSVersion",
				QP(),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) =>
				{
					int timestamp = 0;
					int.TryParse(o.ToString(), out timestamp);
					response.Result = timestamp;
				},
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// Sends the given timestamp and reads the reply as a boolean the same way SaveUserPref
		/// does.
		/// </summary>
		public void SetTermsOfService(SelbevioResultCallback<bool> callback, int timestamp)
		{
			var response = new SelbevioResult<bool>();
			InvokeCore(
				"setUserTOSVersion",
				QP(
					true,
					"timestamp", timestamp
				),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) =>
				{
					bool ok;
					bool.TryParse(o.ToString(), out ok);
					response.Result = ok;
				},
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// Sends short_code as the "path" parameter and loads the reply's "content" object as an
		/// ObjectModel.
		/// </summary>
		public void ResolveAffiliateLink(SelbevioResultCallback<ObjectModel> callback, string short_code)
		{
			var response = new SelbevioResult<ObjectModel>();
			InvokeCore(
				"resolveAffiliateLink",
				QP(
					true,
					"path", short_code,
					"extras", GetExtras(string.Empty)
				),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) =>
				{
					try
					{
						JsonObject obj = (JsonObject)o;
						var content = obj.GetValueOrDefault<JsonObject>("content");
					    response.Result = ModelFactory.Load<ObjectModel>(content);
					}
					catch (System.Exception e)
					{
						// Any failure in casting or loading is only logged. Result keeps its
						// initial value, and the callback still receives the response.
						Log.Error(TAG, e, "Failed to resolve affiliate link {0}", short_code);
					}
				},
                query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// The encryption key is the SHA-256 hash of the UTF-8 ClientSecret, which is always 32
		/// bytes. The plaintext is the UTF-8 ObjectKey immediately followed by userKey, with no
		/// separator or length field.
		/// </summary>
		public void RegisterDevice(SelbevioResultCallback<bool> callback, User user, byte[] userKey)
		{
			string base64Data;
			byte[] managedKey;
			using (var sha256 = new SHA256Managed())
				managedKey = sha256.ComputeHash(Encoding.UTF8.GetBytes(Credentials.ClientSecret));
			var key = Encoding.UTF8.GetBytes(user.ObjectKey);
			// Example: a 3-byte ObjectKey and a 16-byte userKey give a 19-byte buffer, with
			// userKey starting at offset 3.
			var buffer = new byte[key.Length + userKey.Length];

			System.Buffer.BlockCopy(key, 0, buffer, 0, key.Length);
			System.Buffer.BlockCopy(userKey, 0, buffer, key.Length, userKey.Length);

			using (var ms = new MemoryStream(500))
			{
				using (var bw = new BinaryWriter(ms))
				{
					// BinaryWriter.Write(byte[]) writes the ciphertext bytes as they are, with no
					// length prefix. The stream's initial capacity of 500 grows as needed.
					bw.Write(CryptoHelper.Encrypt(managedKey, buffer));
					base64Data = System.Convert.ToBase64String(ms.ToArray());
				}
			}

			var response = new SelbevioResult<bool>();
			InvokeCore(
				"registerDevice",
				QP(
					"deviceId", Syroza.Selbevio.Session.DeviceId,
					"base64Data", base64Data
				),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) =>
				{
					// A null reply records an exception only when the response is not already
					// successful. A non-null reply must be a boolean, and Result is true only when
					// that value and Success are both true.
					if (o == null)
					{
						if (!response.Success)
							response.Exception = new SelbevioServiceException("registerDevice", "Response was null!", null, null);
					}
					else
						response.Result = (bool)o && response.Success;
				},
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

	    /// <summary>
	    /// Reports the session's device, app and system fields. SystemExtendedInfo is converted to
	    /// a string only when it is present and is otherwise sent as null.
	    /// </summary>
	    public void UpdateDevice(SelbevioResultCallback<bool> callback)
		{
			string system_extended = null;
			if (Syroza.Selbevio.Session.SystemExtendedInfo != null)
				system_extended = Syroza.Selbevio.Session.SystemExtendedInfo.ToString();

			var response = new SelbevioResult<bool>();
			InvokeCore(
				"updateDevice",
				QP(true,
					"device_id", Syroza.Selbevio.Session.DeviceId,
					"app_id", Syroza.Selbevio.Session.AppId,
					"app_version", Syroza.Selbevio.Session.AppVersion,
					"brand", Syroza.Selbevio.Session.AppBrand,
					"system_model", Syroza.Selbevio.Session.SystemModel,
					"system_version", Syroza.Selbevio.Session.SystemVersion,
					"system_extended", system_extended
				),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) =>
				{
					// The cast sits outside the try block. Inside the block, a missing "success"
					// key or a failing lookup is stored as response.Exception instead of being
					// thrown.
					JsonObject json = (JsonObject)o;
					try
					{
						bool success;
						if (json.TryGetValue("success", out success))
							response.Result = success;
						else
							response.Exception = new SelbevioServiceException("updateDevice", "'success' key not found", json);
					}
					catch (System.Exception e)
					{
						response.Exception = new SelbevioServiceException("updateDevice", json, e);
					}
				},
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// Requests stream details for one track. manualPlay and encrypted are sent as the literal
		/// strings "true" or "false".
		/// </summary>
		public void GetPlaybackInfo(ObjectKey trackKey, ObjectKey parentObjectkey, string type, bool manualPlay, bool encrypted, SelbevioResultCallback<TrackPlaybackInfo> callback)
		{
			var qp = QP(
				"key", trackKey,
				"type", type,
				"manualPlay", manualPlay ? "true" : "false",
				"encrypted", encrypted ? "true" : "false",
				"playerName", PubSubConnection.Instance.PlayerName,
				"deviceId", Syroza.Selbevio.Session.DeviceId,
				"extras", GetExtras(string.Empty)
			);

			// sourceKey is added only when a parent key other than ObjectKey.Empty is given.
			if(parentObjectkey != Syroza.Data.ObjectKey.Empty) {
                qp.Add("sourceKey", parentObjectkey);
            }
			// The preset Result carries Error = Network and StreamQuality = Unknown. The callback
			// receives these values unless on_response replaces or updates them.
			var response = new SelbevioResult<TrackPlaybackInfo>()
			{
				Result = new TrackPlaybackInfo()
				{
					TrackKey = trackKey,
					IsManualPlay = manualPlay,
					StreamType = type,
					StreamQuality = StreamQuality.Unknown,
					Error = TrackPlaybackInfoError.Network
				}
			};
			InvokeCore(
				"getPlaybackInfo",
				qp,
				response,
				populate: false,
				coerce_boolean: true,
				on_response: (o) =>
				{
					// The whole reply object is loaded as the Track. The other fields are read
					// from the same object, and each is null when its key is missing.
					JsonObject obj = (JsonObject)o;
					Track track = ModelFactory.Load<Track>(obj);
					string error_info = obj.GetValueOrDefault<string>("serror");
					string stream_url = obj.GetValueOrDefault<string>("surl");
					string stream_type = obj.GetValueOrDefault<string>("streamType");
					string stream_format = obj.GetValueOrDefault<string>("format");
					// A missing or empty streamType falls back to MP3's server string.
					if (string.IsNullOrEmpty(stream_type))
						stream_type = MediaType.MP3.ToServerString();

					// The starting error code depends only on whether "surl" is present.
					var error = (TrackPlaybackInfoError)(stream_url == null ? 4 : 3);

					// A HighAdDebt server response code overrides that choice whether or not a URL
					// came back.
					if (response.ServerResponseCode == ResponseCode.HighAdDebt)
						error = TrackPlaybackInfoError.HighAdDebt;

					// With no URL, Result is replaced by a new info object that carries the chosen
					// error, and an exception is thrown out of on_response. Example: no "serror"
					// and a HighAdDebt code give the message "unknown error (HighAdDebt)".
					if (stream_url == null)
					{
						response.Result = new TrackPlaybackInfo()
						{
							TrackKey = trackKey,
							IsManualPlay = manualPlay,
							StreamType = stream_type,
							StreamQuality = stream_format.FromStreamFormat(),
							Error = error
						};
						throw new SelbevioServiceException(
							"getPlaybackInfo", string.Format("{0} ({1})", error_info ?? "unknown error", response.Result.Error
						), obj);
					}

					// Error is set to Unknown before decoding, so a failure that is not
					// cryptographic leaves Unknown in place.
					response.Result.Error = TrackPlaybackInfoError.Unknown;
					try
					{
						// "surl" holds base64 ciphertext, which is decrypted with the session
						// UserKey and must decode as UTF-8 to an absolute URI. Bad base64 or a bad
						// URI ends in the catch block below.
						var uri = CryptoHelper.Decrypt(Syroza.Selbevio.Session.UserKey, System.Convert.FromBase64String(stream_url));
						response.Result.TrackUri = new System.Uri(Encoding.UTF8.GetString(uri));
						// A missing keyVersion becomes -1, and a missing playbackKey leaves
						// EncryptedPlaybackKey null.
						response.Result.PlaybackKeyVersion = obj.GetValueOrFallback<long>(-1L, "keyVersion");
						string pbkey = obj.GetValueOrDefault<string>("playbackKey");
						response.Result.EncryptedPlaybackKey = pbkey != null ? System.Convert.FromBase64String(pbkey) : null;
						response.Result.Track = track;
						response.Result.ShouldGetAd = obj.GetValueOrFallback<bool>(false, "shouldGetAd");
						response.Result.StreamType = stream_type;
						response.Result.StreamQuality = stream_format.FromStreamFormat();
					}
					catch (System.Exception e)
					{
						// Only a CryptographicException changes the error code to
						// UriDecryptionFailure.
						if (e is System.Security.Cryptography.CryptographicException)
						{
							response.Result.Error = TrackPlaybackInfoError.UriDecryptionFailure;
						}

						// The copy for the log is reparsed from obj's text, so removing "key" and
						// "surl" leaves obj untouched when it is passed to the exception.
						var log = JsonObject.FromString(obj.ToString());
						log.Remove("key");
						log.Remove("surl");
						Log.Error(TAG, e, "GetPlaybackInfo Failure: Json={0}", log);
						throw new SelbevioServiceException("getPlaybackInfo", obj, e);
					}

					// Success is set only after every field above has been assigned without an
					// exception.
					response.Result.Error = TrackPlaybackInfoError.Success;
				},
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// Delivers the reply object unchanged.
		/// </summary>
		public void GetAutoLoginParams(SelbevioResultCallback<JsonObject> callback)
		{
			var response = new SelbevioResult<JsonObject>();
			InvokeCore(
				"getAutologinParams",
				QP(),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) => response.Result = (JsonObject)o,
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// The reply body is examined only when the response is not successful. On a successful
		/// response, Result is never assigned here.
		/// </summary>
		public void Invite(SelbevioResultCallback<bool> callback, string email)
		{
			var response = new SelbevioResult<bool>();
			InvokeCore(
				"selfInvite",
				QP("email", email),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) =>
				{
					if (!response.Success)
					{
						JsonObject result = (JsonObject)o;
						try
						{
							bool success;
							if (result.TryGetValue("success", out success))
							{
								response.Result = success;
								string error_message;
								// A missing "error" key leaves UserFriendlyErrorMessage null.
								result.TryGetValue("error", out error_message);
								response.UserFriendlyErrorMessage = error_message;
							}
							else
								response.Exception = new SelbevioServiceException("selfInvite", "'success' key not found", result);
						}
						catch (System.Exception e)
						{
							response.Exception = new SelbevioServiceException("selfInvite", result, e);
						}
					}
				},
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// subscriptionType defaults to "unlimited". Any failure reading the "url" entry is wrapped
		/// under the name "getSubscriptionUrl".
		/// </summary>
		public void GetSubscriptionUrl(SelbevioResultCallback<System.Uri> callback, string subscriptionType = "unlimited")
		{
			var response = new SelbevioResult<System.Uri>();
			InvokeCore(
				"generateMobileSubscribeLink",
				QP(
					"deviceid", Syroza.Selbevio.Session.DeviceId,
					"subscriptionType", subscriptionType
				),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) =>
					{
						JsonObject result = (JsonObject)o;
						try
						{
							response.Result = result.GetUri("url");
						}
						catch (System.Exception e)
						{
							response.Exception = new SelbevioServiceException(
								"getSubscriptionUrl",
								result,
								e
							);
						}
					},
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// Sends the code and delivers the reply object unchanged.
		/// </summary>
		public void ApplyRedemptionCode(SelbevioResultCallback<JsonObject> callback, string code)
		{
			var response = new SelbevioResult<JsonObject>();
			InvokeCore(
				"applyRedemptionCode",
				QP("code", code),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) => response.Result = (JsonObject)o,
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// Sends only QP(false) and delivers the reply object unchanged.
		/// </summary>
		public void StartMobileTrial(SelbevioResultCallback<JsonObject> callback, User user)
		{
			var response = new SelbevioResult<JsonObject>();
			InvokeCore(
				"createMobileTrial",
				QP(false),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) => response.Result = (JsonObject)o,
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		public void SetCarrierSubscription(SelbevioResultCallback<JsonObject> callback, SubscriptionOperation operation, IDictionary<string, object> subscriptionInfo)
		{
			var response = new SelbevioResult<JsonObject>();

			// The dictionary entries are copied into a JsonObject so that they can be sent as one
			// JSON text parameter.
			var info = new JsonObject();
			foreach (var pair in subscriptionInfo)
				info.Add(pair.Key, pair.Value);

			System.Uri uri = ApiInvokeUri;
			SubscriptionProvider carrier;
			// The carrier entry chooses the endpoint: Syrafen subscriptions go to
			// syrafen_base_uri (the developer server's when one is chosen), which the request hook
			// above routes through the proxy. Any other carrier, or no carrier, uses ApiInvokeUri.
			if (info.TryGetValue("carrier", out carrier) && carrier == SubscriptionProvider.Syrafen)
				uri = Secret.SelbevioOAuth2Service.ServerUri (syrafen_base_uri);

			// operation is sent as its integer value, and the call uses the overload of InvokeCore
			// that takes an explicit URI.
			InvokeCore(
				uri,
				"setCarrierSubscription",
				QP(
					"operation", (int)operation,
					"subscriptionInfo", info.ToString()
				),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) => response.Result = (JsonObject)o,
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// The password is sent under "password1", seenTOS under "acceptTerms", and provider as its
		/// integer value. The reply object is delivered unchanged.
		/// </summary>
		public void SignUp(string email, string firstName, string lastName, string birthdate, string gender, string password, bool seenTOS, SubscriptionProvider provider, SelbevioResultCallback<JsonObject> callback)
		{
			var response = new SelbevioResult<JsonObject>();
			InvokeCore(
				"signUp",
				QP(
					"email", email,
					"firstName", firstName,
					"lastName", lastName,
					"birthdate", birthdate,
					"gender", gender,
					"password1", password,
					"acceptTerms", seenTOS,
					"carrier", (int)provider
				),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) => response.Result = (JsonObject)o,
				query_completed_delegate: (populatedInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// The raw event bytes travel base64 encoded. The reply must be an object with a boolean
		/// "success", and it is handled the way UpdateDevice handles its reply.
		/// </summary>
		public void UploadEvents(SelbevioResultCallback<bool> callback, byte[] events)
		{
			var data = System.Convert.ToBase64String(events);
			var response = new SelbevioResult<bool>();
			InvokeCore(
				"uploadEvents",
				QP(
					"deviceid", Syroza.Selbevio.Session.DeviceId,
					"event_data", data
				),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) =>
				{
					JsonObject obj = (JsonObject)o;
					try
					{
						bool success;
						if (obj.TryGetValue("success", out success))
							response.Result = success;
						else
							response.Exception = new SelbevioServiceException("uploadEvents", "'success' key not found", obj);
					}
					catch (System.Exception e)
					{
						response.Exception = new SelbevioServiceException("uploadEvents", obj, e);
					}
				},
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// playerName is sent under the "deviceid" key. A missing "activePlayer" entry gives false.
		/// </summary>
		public void UpdateActivePlayer(SelbevioResultCallback<bool> callback, string playerName, bool manualPlay)
		{
			var response = new SelbevioResult<bool>();
			InvokeCore(
				"updateActivePlayer",
				QP("deviceid", playerName, "manual", manualPlay),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) =>
				{
					JsonObject result = (JsonObject)o;
					bool activePlayer = result.GetValueOrDefault<bool>("activePlayer");
					response.Result = activePlayer;
				},
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// A null timestamp is passed to QP as null.
		/// </summary>
		public void GetOfflineKeysForSync(SelbevioResultCallback<JsonObject> callback, long? timestamp = null)
		{
			var response = new SelbevioResult<JsonObject>();
			InvokeCore(
				"getKeysForOfflineSync",
				QP(true, "timestamp", timestamp),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) => response.Result = (JsonObject)o,
				query_completed_delegate: (populatedInvoke) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// lastVersion is sent as "version", and the reply object is delivered unchanged.
		/// </summary>
		public void GetKeysInFavoritesAndSynced(SelbevioResultCallback<JsonObject> callback, int lastVersion)
		{
			var response = new SelbevioResult<JsonObject>();
			InvokeCore(
				"getKeysInFavoritesAndSynced",
				QP(true, "version", lastVersion),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) => response.Result = (JsonObject)o,
				query_completed_delegate: (populatedInvoke) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// Every entry of the reply's "items" array must be a string, because the foreach casts
		/// each one.
		/// </summary>
		public void GetFavoritesTypes(SelbevioResultCallback<List<GetFavorites_Types>> callback, ObjectKey userKey)
		{
			var response = new SelbevioResult<List<GetFavorites_Types>>();
			InvokeCore(
				"getFavoritesTypes",
				QP(true, "user", userKey),
				response,
				populate: false,
				coerce_boolean: false,
				on_response: (o) =>
				{
					var list = new List<GetFavorites_Types>();
		            JsonObject jsonObj = (JsonObject)o;
		            object items = jsonObj["items"];
		            var items_list = (JsonArray)items;
		            foreach (string item in items_list)
		            {
		                // Unknown names become TracksAndAlbums, so the list can hold that value
		                // more than once.
		                GetFavorites_Types values = GetFavoritesTypeFromString(item);
		                list.Add(values);
		            }
					response.Result = list;
				},
				query_completed_delegate: (populateInvoked) => callback(response),
                is_test: false,
                file_data: null
			);
		}

		/// <summary>
		/// Maps the server names back to enum values. A null or unknown string is logged and
		/// returns TracksAndAlbums.
		/// </summary>
		public GetFavorites_Types GetFavoritesTypeFromString(string value)
		{
			switch (value)
			{
				case "tracksAndAlbums" :
					return GetFavorites_Types.TracksAndAlbums;
				case "stations" :
					return GetFavorites_Types.Stations;
				case "playlists" :
					return GetFavorites_Types.Playlists;
				case "artists" :
					return GetFavorites_Types.Artists;
				case "labels" :
					return GetFavorites_Types.Labels;
				default :
					Log.Error(TAG, "Unknown value {0} parsing GetFavorites_Type returning TracksAndAlbums", value);
					return GetFavorites_Types.TracksAndAlbums;
			}
		}

        /// <summary>
        /// Fetches favorites through InvokeCached with optional user, type filter, sort and paging.
        /// </summary>
        public virtual ListModel<ObjectModel> GetFavorites(
        	SelbevioResultCallback<ListModel<ObjectModel>> callback,
        	ObjectKey? user = default(ObjectKey?),
        	IEnumerable<GetFavorites_Types> types = default(IEnumerable<GetFavorites_Types>),
        	GetFavorites_Sort? sort = default(GetFavorites_Sort?),
        	int? start = default(int?),
        	int? count = default(int?),
        	JsonArray extras = default(JsonArray),
        	bool useCache = false
        )
        {
            string types__for_request_working = null;
            var types__for_request = new List<string>();
            // A null types is read as an empty sequence. The names are comma-joined into one
            // parameter, and an empty sequence sends an empty string.
            foreach (GetFavorites_Types type in types ?? new GetFavorites_Types[0])
            {
                switch (type)
                {
                    case GetFavorites_Types.Artists:
                        types__for_request_working = "artists";
                        break;
                    case GetFavorites_Types.Playlists:
                        types__for_request_working = "playlists";
                        break;
                    case GetFavorites_Types.Stations:
                        types__for_request_working = "stations";
                        break;
                    case GetFavorites_Types.TracksAndAlbums:
                        types__for_request_working = "tracksAndAlbums";
                        break;
                    case GetFavorites_Types.Labels:
                        types__for_request_working = "labels";
                        break;
                    default:
                        throw new System.ArgumentException("types", "invalid value: " + type.ToString());
                }
                if (types__for_request_working != null)
                {
                    types__for_request.Add(types__for_request_working);
                }
            }

            string sort__for_request = null;
            if (sort.HasValue)
                switch (sort.Value)
                {
                    case GetFavorites_Sort.DateAdded:
                        sort__for_request = "dateAdded";
                        break;
                    case GetFavorites_Sort.Name:
                        sort__for_request = "name";
                        break;
                    default:
                        throw new System.ArgumentException("sort", "invalid value: " + sort.ToString());
                }

            // The JsonArray overload of GetExtras normalizes extras, which are then sent as JSON
            // text.
            extras = GetExtras(extras);
            return this.InvokeCached<ObjectModel>(
                "getFavorites",
                QP(
                    true,
                    "user", user,
                    "types", types__for_request.Join(","),
                    "sort", sort__for_request,
                    "start", start,
                    "count", count,
                    "extras", extras.ToString()
                    ),
                callback,
                useCache
            );
        }

		/// <summary>
		/// This overload takes count and string extras but sends no start parameter. Like the next
		/// overload, it goes through Invoke and is never cached.
		/// </summary>
		public ListModel<User> GetFollowSuggestions(
			SelbevioResultCallback<ListModel<User>> callback,
			int count,
			string extras = default(string)
		)
		{
			return this.Invoke<User>(
				"getFollowSuggestions",
				QP(
					true,
					"count", count,
					"extras", GetExtras(extras)
				),
				callback,
				false,
				null
			);
		}

		/// <summary>
		/// This overload sends start as well, and its extras are a JsonArray that is serialized
		/// after GetExtras.
		/// </summary>
		public ListModel<User> GetFollowSuggestions(
			SelbevioResultCallback<ListModel<User>> callback,
			int start,
			int count,
			JsonArray extras = default(JsonArray)
		)
		{
			extras = GetExtras(extras);
			return this.Invoke<User>(
				"getFollowSuggestions",
				QP(
					true,
					"start", start,
					"count", count,
					"extras", extras.ToString()
				),
				callback,
				false,
				null
			);
		}
	}
}
