/*
 * Each test constructor starts the shared core session, signs in a user and, under a lock, opens
 * one SQLite database and one offline audio store that every test in the class then shares; it
 * also stores the user key and gives the web service a token that looks current. Tests that reach
 * the network point the core at a StandInServer whose replies come from Downloads or SyncService.
 * The sync test swaps session members through reflection and puts the old ones back in a finally
 * block, and Dispose clears the user after every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

using Hyena.Json;
using Hyena.Net.OAuth;
using Syroza;
using Syroza.Android.UI.Drawables;
using Syroza.Crypto;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Local.Sqlite;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Settings;
using Xunit;
using static Selbevio.Tests.CoreTestSession;

namespace Selbevio.Tests
{
	/// <summary>
	/// Local storage in the test session's temporary folder: the SQLite object database, its
	/// schema, the collection keys, offline audio and the sync engine.
	/// </summary>
	[Collection ("Session")]
	public class LocalTests : IDisposable
	{
		/// <summary>
		/// Given to the Images constructor in the sync test, which needs a Context.
		/// </summary>
		class DeviceContext : Android.Content.Context
		{
		}

		/// <summary>
		/// The fields below are static, so they outlive one test; this lock makes sure only one
		/// database and one audio store are ever created.
		/// </summary>
		static readonly object setup_lock = new object ();
		static SqliteObjectDatabase database;
		static OfflineAudio audio;
		/// <summary>
		/// Made once per run. Downloads seals the stream address and playback key with it, and the
		/// constructor stores it in settings so the core reads them with the same key.
		/// </summary>
		static readonly byte [] user_key = CryptoHelper.MakeKey ();

		public LocalTests ()
		{
			// Start returns at once when a session implementation already exists, so calling it
			// from every constructor creates the session only once.
			CoreTestSession.Start ();
			SetCurrentUser (new User ((ObjectKey)"s9001") {
				SubscriptionType = SubscriptionType.Unlimited,
				SubscriptionAccessType = SubscriptionAccessType.Subscription
			});
			lock (setup_lock) {
				// The null check sits inside the lock, so two test classes built at once still
				// open a single database; each WaitFor fails the test after 30 seconds.
				if (database == null) {
					database = new SqliteObjectDatabase (Session.Implementation, false);
					WaitFor (() => database.IsOfflineAvailable);
					audio = new OfflineAudio (Session.Implementation, Services.Settings, FileStorage.GetStorage ("audio"), database);
					WaitFor (() => audio.IsReady);
				}
			}
			// The authorization string holds two token values and a tick count one hour ahead, so
			// the credentials are not yet expired when a test runs.
			Services.Settings.SecureSet (SessionImplementationBase.SETTINGS_USERKEY, user_key);
			((OAuth2Credentials)SelbevioServices.WebService.Credentials).SetAuthorizationString ("access1:refresh1:" + DateTime.UtcNow.AddHours (1).Ticks);
			((SelbevioOAuth2Service)SelbevioServices.WebService).IsConnectionAvailable = true;
			SelbevioServices.WebService.ResetMaintenanceMode ();
		}

		public void Dispose ()
		{
			// The next constructor sets the user again, so no test begins with the previous test's
			// user.
			SetCurrentUser (null);
		}

		/// <summary>
		/// The service as far as downloads go: playback info with the stream address and playback
		/// key sealed with the user key, and the audio file itself.
		/// </summary>
		static StandInServer.Reply Downloads (StandInServer server, StandInServer.Request request)
		{
			if (request.Path.StartsWith ("/audio/")) {
				return new StandInServer.Reply (200, "encrypted audio of " + request.Path);
			}
			var key = request.Form ["key"];
			var surl = CryptoHelper.Encrypt (user_key, Encoding.UTF8.GetBytes ("http://" + server.Address + "/audio/" + key));
			var playback_key = CryptoHelper.Encrypt (user_key, Guid.NewGuid ().ToByteArray ());
			return StandInServer.Ok ("{\"type\":\"t\",\"key\":\"" + key + "\",\"surl\":\"" + Convert.ToBase64String (surl) +
				"\",\"keyVersion\":2,\"playbackKey\":\"" + Convert.ToBase64String (playback_key) + "\",\"streamType\":\"mp3\",\"format\":\"mp3-high\"}");
		}




		/// <summary>
		/// Parses the JSON and builds the model type that T names.
		/// </summary>
		static T Load<T> (string json) where T : ObjectModel
		{
			return ModelFactory.Load<T> (JsonObject.FromString (json));
		}

		/// <summary>
		/// The database file under the internal root, which is the session's temporary folder.
		/// </summary>
		static string DatabasePath {
			get { return FileStorage.GetRootStorage (FileStorageType.Internal).GetPath ("objects.sqlite"); }
		}

		[Fact]
		public void EmptyFileGetsTheCurrentSchema ()
		{
			Assert.True (SchemaMigrations.VerifySchema ());
			using (var connection = new Sqlite.SqliteConnection (DatabasePath)) {
				Assert.Equal (SchemaMigrations.CurrentSchemaVersion, connection.CreateCommand ("PRAGMA user_version").ExecuteScalar<int> ());
				var names = connection.CreateCommand ("SELECT group_concat(name) FROM (SELECT name FROM sqlite_master WHERE type IN ('table', 'view') ORDER BY name)").ExecuteScalar<string> ().Split (',');
				// Assert.Subset checks that the listed names all appear among the names read back;
				// other tables or views may exist.
				Assert.Subset (names.ToHashSet (), new [] { "FavoriteKeys", "ObjectKeys", "ObjectModels", "OfflineAudio", "SyncKeys",
					"InferredSyncedArtists", "SyncedAlbums", "SyncedArtists", "SyncedPlaylists", "SyncedTracks" }.ToHashSet ());
			}
		}

		/// <summary>
		/// glibc's mallinfo2, whose fields are size_t, hence nuint in the struct below in the same
		/// order.
		/// </summary>
		[System.Runtime.InteropServices.DllImport ("libc")]
		static extern MallInfo mallinfo2 ();

		struct MallInfo
		{
			public nuint arena, ordblks, smblks, hblks, hblkhd, usmblks, fsmblks, uordblks, fordblks, keepcost;
		}

		/// <summary>
		/// Running a statement again and again leaves none of its SQL text behind in native memory.
		/// </summary>
		[Fact]
		public void StatementsLeaveNoNativeMemoryBehind ()
		{
			// A 512 KiB comment makes each statement's text large: 40 leftover copies would add
			// about 20 MiB, twice the 10 MiB allowed. The first run before the baseline keeps
			// one-time allocations out of the count.
			var sql = "SELECT 1 -- " + new string ('x', 512 * 1024);
			using (var connection = new Sqlite.SqliteConnection (DatabasePath)) {
				connection.CreateCommand (sql).ExecuteScalar<int> ();
				var before = mallinfo2 ();
				for (int i = 0; i < 40; i++) {
					Assert.Equal (1, connection.CreateCommand (sql).ExecuteScalar<int> ());
				}
				var after = mallinfo2 ();
				// uordblks counts heap bytes in use and hblkhd bytes in mmapped blocks, where
				// glibc puts large allocations.
				Assert.True (after.uordblks + after.hblkhd < before.uordblks + before.hblkhd + 10 * 1024 * 1024,
					String.Format ("{0} bytes more in use", (long)(after.uordblks + after.hblkhd) - (long)(before.uordblks + before.hblkhd)));
			}
		}

		[Fact]
		public void ModelsAreStoredAndLoadedBack ()
		{
			var album = Load<Album> (@"{""type"":""a"",""key"":""a7001"",""name"":""Blue"",""artistKey"":""r7001"",""artist"":""Ann"",""trackKeys"":[""t7001"",""t7002""]}");
			var track = Load<Track> (@"{""type"":""t"",""key"":""t7001"",""name"":""One"",""albumKey"":""a7001"",""artistKey"":""r7001""}");
			// Starts non-null, so the assert below passes only if the callback ran and reported no
			// error.
			Exception error = new Exception ();
			database.Insert (new ObjectModel [] { album, track }, e => error = e);
			Assert.Null (error);

			album.Name = "Changed in memory";
			ObjectModel loaded = null;
			// The callback can run more than once; the ?? keeps the last model it got. Passing the
			// test needs Select to return the instance already in memory, refilled from the stored
			// row.
			database.Select ((ObjectKey)"a7001", (model, e) => loaded = model ?? loaded);

			Assert.Same (album, loaded);
			Assert.Equal ("Blue", album.Name);
			Assert.Equal ("Ann", album.ArtistName);
			Assert.Equal (new [] { "t7001", "t7002" }, album.TrackKeys.Select (k => (string)k));
			Assert.True (database.Exists ((ObjectKey)"t7001"));
			// The track's albumKey links it back to a7001.
			Assert.Equal ((ObjectKey)"a7001", ((IObjectModelQueriesInternal)database).GetParentKeysForTrack (track).Single ());

			database.Delete ((ObjectKey)"t7001");
			Assert.False (database.Exists ((ObjectKey)"t7001"));
		}

		[Fact]
		public void CollectionKeysKeepFavoritesAndSyncedApartWithVersions ()
		{
			var keys = (ICollectionKeyDatabase)database;
			var added = new DateTime (2015, 6, 1, 19, 0, 0, DateTimeKind.Utc);
			keys.InsertOrReplaceFavorite (new [] {
				new CollectionEntry { ObjectKey = (ObjectKey)"a7101", DateTimeAdded = added, Version = 1 },
				new CollectionEntry { ObjectKey = (ObjectKey)"p7101", DateTimeAdded = added, Version = 1 } });
			keys.InsertOrReplaceSynced (new [] { new CollectionEntry { ObjectKey = (ObjectKey)"a7101", DateTimeAdded = added, SortId = 3, Version = 1 } });

			CollectionEntry entry;
			Assert.True (keys.SelectSynced ((ObjectKey)"a7101", out entry));
			// The stored time may come back in another DateTimeKind, so it is compared in UTC.
			Assert.Equal (added, entry.DateTimeAdded.ToUniversalTime ());
			Assert.False (keys.SyncedExists ((ObjectKey)"p7101"));
			Assert.True (keys.FavoriteExists ((ObjectKey)"p7101"));

			// Favorites move to version 2 while synced a7101 stays at 1, so the delete below drops
			// only a7101 and the new t7101 survives.
			keys.UpdateAllFavoritesToVersion (2);
			keys.InsertOrReplaceSynced (new [] { new CollectionEntry { ObjectKey = (ObjectKey)"t7101", DateTimeAdded = added, Version = 2 } });
			keys.DeleteAllWithVersionLessThan (2);

			Assert.Equal (new [] { "a7101", "p7101" }, keys.SelectAllFavorites ().Select (e => (string)e.ObjectKey).OrderBy (k => k));
			Assert.Equal (new [] { "t7101" }, keys.SelectAllSynced ().Select (e => (string)e.ObjectKey));

			keys.DeleteFavorites (new [] { (ObjectKey)"p7101" });
			Assert.False (keys.FavoriteExists ((ObjectKey)"p7101"));
			keys.DeleteAllSynced ();
			Assert.Empty (keys.SelectAllSynced ());
		}

		[Fact]
		public void DownloadedTrackIsIndexedAndRemovalDropsIt ()
		{
			var key = (ObjectKey)"t7301";
			var storage = FileStorage.GetStorage ("audio");
			using (var server = new StandInServer (null)) {
				server.Answer = request => Downloads (server, request);
				var done = new System.Threading.Tasks.TaskCompletionSource<bool> ();
				// Whichever event comes first settles the task; true means the download finished.
				Action<ObjectKey> completed = k => done.TrySetResult (true);
				Action<ObjectKey, bool> failed = (k, again) => done.TrySetResult (false);
				audio.DownloadCompleted += completed;
				audio.DownloadFailed += failed;
				try {
					audio.StartDownloadForTrackKey (key);
					Assert.True (done.Task.Wait (TimeSpan.FromSeconds (30)) && done.Task.Result, "download failed");
				} finally {
					audio.DownloadCompleted -= completed;
					audio.DownloadFailed -= failed;
				}
				// Two requests: the playback info post, then the audio fetch with no method field.
				Assert.Equal (new [] { "getPlaybackInfo", null }, server.Requests.Select (r => r.Form.ContainsKey ("method") ? r.Form ["method"] : null));
			}

			int version;
			byte [] playback_key;
			string media_type;
			StreamQuality quality;
			Assert.True (((IOfflineAudioDatabase)database).Select (key, out version, out playback_key, out media_type, out quality));
			Assert.Equal (new object [] { 2, "mp3", StreamQuality.High }, new object [] { version, media_type, quality });
			// The playback key is a Guid, so once opened it must be 16 bytes.
			Assert.Equal (16, CryptoHelper.Decrypt (user_key, playback_key).Length);
			Assert.True (storage.Has ("v2.t7301"));
			// The .downloading file must be gone once the download completes.
			Assert.False (storage.Has ("v2.t7301.downloading"));
			Assert.True (audio.CanStreamTrack (key, true));

			Assert.True (audio.RemoveTrack (key));
			Assert.False (((IOfflineAudioDatabase)database).Exists (key));
			Assert.False (storage.Has ("v2.t7301"));
			Assert.False (audio.CanStreamTrack (key));
		}

		[Fact]
		public void AlbumAddedBeforeAnAlbumAlreadyQueuedIsQueued ()
		{
			var list = new SyncList ();
			var queued = new Album ((ObjectKey)"a7401");
			var added = new Album ((ObjectKey)"a7402");
			list.Add (new Source [] { queued });
			// The later list puts a7402 ahead of a7401, and a7401 is not added a second time.
			list.Add (new Source [] { added, queued });

			Assert.Equal (new Source [] { added, queued }, list.AlbumsAndPlaylists);
			Assert.Contains ((ObjectKey)"a7402", list.RemainingKeysToSync);
		}

		/// <summary>
		/// The catalog of the set the test downloads: an album, its two tracks and their artwork.
		/// </summary>
		static string Catalog (string address, string key)
		{
			// r7201 is the artist and a7201 the album, whose icon points back at this server; any
			// other key turns into a track of that album.
			var album = "{\"type\":\"a\",\"key\":\"a7201\",\"name\":\"Blue\",\"artistKey\":\"r7201\",\"artist\":\"Ann\",\"icon\":\"http://" + address +
				"/art/a7201.jpg?c=1\",\"trackKeys\":[\"t7201\",\"t7202\"]}";
			if (key == "r7201") {
				return "{\"type\":\"r\",\"key\":\"r7201\",\"name\":\"Ann\"}";
			}
			return key == "a7201" ? album : "{\"type\":\"t\",\"key\":\"" + key + "\",\"name\":\"Song\",\"albumKey\":\"a7201\",\"artistKey\":\"r7201\"}";
		}

		static StandInServer.Reply SyncService (StandInServer server, StandInServer.Request request)
		{
			if (request.Path.StartsWith ("/art/")) {
				// A few bytes starting with a GIF signature, enough to count as an image file.
				return new StandInServer.Reply (200, "GIF89a\u0001\u0000\u0001\u0000");
			} else if (request.Path.StartsWith ("/audio/")) {
				return Downloads (server, request);
			}
			switch (request.Form.ContainsKey ("method") ? request.Form ["method"] : null) {
			case "getKeysInSetType":
				// The timestamp 77 is what the sync test later expects in LastSyncTimestamp.
				return StandInServer.Ok ("{\"keys\":[\"a7201\",\"t7201\",\"t7202\"],\"timestamp\":77}");
			case "get":
				// Answers each comma-separated key: "a7201,t7201" gives
				// {"a7201":<album>,"t7201":<track>}.
				return StandInServer.Ok ("{" + string.Join (",", request.Form ["keys"].Split (',').Select (k => "\"" + k + "\":" + Catalog (server.Address, k))) + "}");
			case "getSetContentsWithMetadata":
				return StandInServer.Ok ("{" + string.Join (",", request.Form ["keys"].Split (',').Select (k => "\"" + k + "\":{\"object\":" +
					Catalog (server.Address, k) + ",\"timestamp\":\"2015-06-01T19:00:00Z\",\"sortId\":1}")) + "}");
			case "getPlaybackInfo":
				return Downloads (server, request);
			default:
				// Any method the sync is not expected to call is refused with 400.
				return new StandInServer.Reply (400, "{\"status\":\"error\",\"message\":\"not here\"}");
			}
		}

		static void SetSessionMember (string name, object value)
		{
			// Sets a named property of the session through reflection.
			typeof (SessionImplementationBase).GetProperty (name).SetValue (Session.Implementation, value);
		}

		static void SetNetwork (bool available)
		{
			// Passes the same flag as both arguments.
			typeof (SessionImplementationBase).GetMethod ("SetNetworkConnectionAvailability", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke (Session.Implementation, new object [] { available, available });
		}

		[Fact]
		public void SyncEngineLoadsAChangedSetAndDownloadsIt ()
		{
			var user = new User ((ObjectKey)"s9001") { ProductAccessName = "plus" };
			SetCurrentUser (user);
			// The old setting, models and images are kept so the finally block can restore them
			// for other tests.
			var auto_sync = Session.Implementation.EnableAutoSyncing;
			using (var server = new StandInServer (null)) {
				server.Answer = request => SyncService (server, request);
				// Runs the session's own handler, then waits until it reports the connection
				// status as set.
				typeof (SessionImplementationBase).GetMethod ("OnConnectionStatusInitialized", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke (Session.Implementation, null);
				WaitFor (() => Session.Implementation.IsConnectionStatusInitialized);
				var object_models = Session.ObjectModels;
				var session_images = Session.Images;
				// A fresh cache with a single size of 200, so the artwork stored can be checked on
				// its own.
				var images = new Images (new DeviceContext (), new Dictionary<Uri, SelfDisposingBitmapDrawable> (), new [] { 200 });
				SetSessionMember ("ObjectModels", new ObjectModels (database));
				SetSessionMember ("Images", images);
				Session.Implementation.EnableAutoSyncing = AutoSyncSetting.Always;
				SetNetwork (true);
				try {
					OfflineSync sync = null;
					var moves = new List<string> ();
					var checked_set = new System.Threading.Tasks.TaskCompletionSource<bool> ();
					// The sync is built and started on the main thread, where the app's calls run;
					// the lock guards the list, which this test thread reads as well.
					OnMain (() => {
						sync = new OfflineSync (audio);
						Assert.Equal (SyncState.Idle, sync.SyncEngine.State);
						sync.SyncEngine.SyncStateChanged += (from, to) => { lock (moves) moves.Add (from + ">" + to); };
						sync.CheckSyncNeeded (ok => checked_set.TrySetResult (ok), true);
					});

					Assert.True (checked_set.Task.Wait (TimeSpan.FromSeconds (30)) && checked_set.Task.Result);
					WaitFor (() => { lock (moves) return moves.LastOrDefault () == "Syncing>Idle"; });
					// Exactly three moves: fetching models, downloading, then back to idle.
					Assert.Equal (new [] { "Idle>GettingModels", "GettingModels>Syncing", "Syncing>Idle" }, moves);
					Assert.True (audio.CanStreamTrack ((ObjectKey)"t7201", true) && audio.CanStreamTrack ((ObjectKey)"t7202", true));
					Assert.True (database.Exists ((ObjectKey)"a7201"));
					Assert.True (images.StoreAvailable && FileStorage.GetStorage ("images").Any ());
					Assert.Equal (77, Session.LastSyncTimestamp);
					// The models the download marked playable are still being fetched; let that finish.
					int seen;
					// Stops once no new request arrives in half a second.
					do {
						seen = server.Requests.Count;
						Thread.Sleep (500);
					} while (server.Requests.Count != seen);
				} finally {
					// Network off and flags reset first, so the sync is not started again, then
					// the saved members go back.
					SetNetwork (false);
					OnMain (() => SetSessionMember ("IsConnectionStatusInitialized", false));
					SetSessionMember ("ObjectModels", object_models);
					SetSessionMember ("Images", session_images);
					Session.Implementation.EnableAutoSyncing = auto_sync;
				}
			}
		}
	}
}
