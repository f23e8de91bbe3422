using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

using Hyena;

using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net.Secret;
using Syroza.Settings;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// A session of the core with nothing of a device behind it: settings in memory, no offline
	/// store (so it runs as the background process), the real web service. Session takes one
	/// implementation per process, so every test that needs a session calls Start.
	/// </summary>
	public class CoreTestSession : SessionImplementationBase
	{
		static readonly object start_lock = new object ();

		static readonly BlockingCollection<Action> main_queue = new BlockingCollection<Action> ();

		/// <summary>
		/// Starts the session once, on a main thread of its own that runs whatever is posted to it.
		/// </summary>
		public static void Start ()
		{
			lock (start_lock) {
				if (Session.Implementation != null) {
					return;
				}
				var started = new ManualResetEventSlim ();
				new Thread (() => {
					ThreadAssist.InitializeMainThread (main_queue.Add, false);
					try {
						Session.Implementation = new CoreTestSession ();
					} finally {
						started.Set ();
					}
					foreach (var action in main_queue.GetConsumingEnumerable ()) {
						action ();
					}
				}) { IsBackground = true, Name = "main" }.Start ();
				started.Wait ();
			}
		}

		/// <summary>
		/// The signed-in user, put where the session keeps it once loaded.
		/// </summary>
		public static User SetCurrentUser (User user)
		{
			typeof (SessionImplementationBase).GetField ("current_user", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue (Session.Implementation, user);
			return user;
		}

		public static void WaitFor (Func<bool> condition)
		{
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!condition ()) {
				Assert.True (DateTime.UtcNow < until, "timed out");
				Thread.Sleep (20);
			}
		}

		/// <summary>
		/// Runs the action on the session's main thread after everything already posted there, as
		/// the app's own calls run.
		/// </summary>
		public static void OnMain (Action action)
		{
			Exception error = null;
			var done = new ManualResetEventSlim ();
			ThreadAssist.ProxyToMainAlways (() => {
				try {
					action ();
				} catch (Exception e) {
					error = e;
				} finally {
					done.Set ();
				}
			});
			done.Wait ();
			Assert.Null (error);
		}

		class MemorySettings : Syroza.Settings.Settings
		{
			// What a settings file would hold: the last saved values, read back on a reload.
			Dictionary<string, object> saved = new Dictionary<string, object> ();

			public MemorySettings ()
			{
				InvalidateCache ();
			}

			protected override void OnReloadFromDisk (out IDictionary<string, object> settings, out bool isMigration)
			{
				settings = new Dictionary<string, object> (saved);
				isMigration = false;
			}

			protected override void OnSave ()
			{
				saved = Snapshot ();
			}
		}

		CoreTestSession ()
		{
			// The desktop provider under a temporary folder (an absolute app id is taken as the root).
			FileStorage.Initialize (new DesktopFileStorageProvider (this,
				System.IO.Path.Combine (System.IO.Path.GetTempPath (), "selbevio-tests-" + Guid.NewGuid ().ToString ("N"))));
		}

		readonly ISettings settings = new MemorySettings ();
		readonly IMessageBus message_bus = new PseudoMessageBus ();

		public override IMessageBus MessageBus { get { return message_bus; } }
		protected override SelbevioOAuth2Service CreateWebService () { return new SelbevioOAuth2Service (); }
		protected override IObjectModels CreateObjectModels () { return new ObjectModels (null); }
		protected override Images CreateImages () { return null; }
		protected override SubscriptionMonitor CreateSubscriptionMonitor () { return null; }
		protected override IOfflineAudio CreateOfflineAudio () { return null; }
		protected override OfflineSync CreateOfflineSync () { return null; }
		protected override IOfflineAudioDatabase CreateOfflineAudioDatabase () { return null; }
		protected override IMetrics CreateMetrics () { return null; }
		protected override IBillingNotificationService CreateBillingNotificationService () { return null; }
		public override Collection CreateCollectionForUser (User user) { return null; }
		public override string AppId { get { return "Selbevio.Tests"; } }
		public override string AppVersion { get { return "1.0"; } }
		public override string AppIdentifier { get { return "selbevio.tests"; } }
		public override string SystemModel { get { return "test"; } }
		public override string SystemVersion { get { return "1"; } }
		public override SelbevioDeviceType DeviceType { get { return SelbevioDeviceType.Android; } }
		public override string DeviceId { get; set; } = "test-device";
		protected override string OAuthClientId { get { return "test-client"; } }
		protected override string OAuthClientSecret { get { return "test-secret"; } }
		public override bool AdvertisingEnabled { get { return false; } }
		public override bool IsTablet { get { return false; } }
		// A device runs the player in a background process of its own, as this session does.
		public override bool HasBackgroundProcess { get { return true; } }
		protected override ISettings Settings { get { return settings; } }
		public override void ExitApplication () { }
	}
}
