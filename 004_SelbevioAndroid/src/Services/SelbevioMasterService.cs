/*
 * Runs as an exported Android service that owns a fixed set of plugin services: it creates them in
 * OnCreate, passes every start command, session status change and foreground change to each in
 * list order, and destroys them in OnDestroy. A nested binder serves other processes the signed-in
 * user's name and a numeric subscription code, and broadcasts when the session becomes ready. The
 * static Instance is set in OnCreate and cleared in OnDestroy, so it is null whenever the service
 * is not running.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Net;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Secret = Syroza.Selbevio.Net.Secret;

namespace Selbevio.Android.Services
{
	/// <summary>
	/// The service Selbevio uses to track long running tasks in the background (syncing, collection auto-refreshing, etc.)
	/// </summary>
	 
	//NOTE: THIS MUST EXIST IN ALL MANIFESTS INCLUDING CUSTOM REDEFINED MANIFESTS FOR EXTERNAL SYSTEM INTEGRATION
	[Service (Exported=true)]
	[IntentFilter(new [] { "com.selbevio.android.api.services.ISelbevioService" })]
	
	public class SelbevioMasterService : Service
	{
		public const string SELBEVIO_MASTER_SERVICE_INTENT_FILTER = "com.selbevio.android.api.services.ISelbevioService";
		
		private const string TAG = "SelbevioMasterService";
		private const string USER_SIGNED_IN_BROADCAST = "com.selbevio.android.intent.broadcast.UserSignedIn";
		
		private static SelbevioMasterService instance = null;
		
		/// <summary>
		/// Gets the current instance.
		/// </summary>
		/// <value>The instance.</value>
		public static SelbevioMasterService Instance { get { return instance; } }
		
		private Binder api_binder;
		
		private List<ISelbevioPluginService> plugins;

		///<summary>
		/// Enable foreground service mode.
		///</summary>
		public void EnableForeground (int notificationId, Notification notification)
		{
			StartForeground (notificationId, notification);
		}

		///<summary>
		/// Disable foreground service mode.
		///</summary>
		public void DisableForeground (int notificationId)
		{
			// Passing true also removes the notification that StartForeground posted.
			StopForeground(true);
		}
		
		// plugins is only created in OnCreate, so registering earlier fails; the Contains check
		// keeps one entry per plugin.
		public void RegisterPluginService(ISelbevioPluginService plugin){
			if (!plugins.Contains(plugin)) {
				plugins.Add(plugin);
			}
		}
		
		public void UnregisterPluginService(ISelbevioPluginService plugin){
			if (plugins.Contains(plugin)) {
				plugins.Remove(plugin);
			}
		}
		
		void OnSessionStatusChanged(object sender, Secret.SessionStatusArgs args)
		{
			foreach (ISelbevioPluginService plugin in plugins) {
				plugin.OnSessionStatusChanged(sender, args);
			}
		}

		public void OnForegroundStateChanged (bool foreground)
		{
			foreach (ISelbevioPluginService plugin in plugins) {	
				plugin.OnForegroundStateChanged(foreground);
			}
		}

		public override void OnCreate()
		{
			base.OnCreate();
			
			instance = this;
			api_binder = new SelbevioApiBinder(this);

			// Removed again in OnDestroy, so the destroyed service leaves no session handler
			// behind.
			Session.SessionStatusChanged += OnSessionStatusChanged;
			
			// Constructing these starts their work at once: the sync plugin subscribes to the sync
			// engine and the poll plugin schedules its alarm.
			plugins = new List<ISelbevioPluginService>() {
				new SyncService(this),
				new CollectionPollService(this),
				new RemoteViewsPlayerService(this),
			};
		}

		public override IBinder OnBind (Intent intent)
		{
			// Every client gets the same binder instance created in OnCreate.
			return api_binder; 
		}

		public override StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
		{
			// Start commands arriving in the background process throw instead of reaching the
			// plugins.
			if (Session.IsInBackgroundProcess) {
				throw new InvalidOperationException ("SelbevioMasterService should not exist in the backend!");
			}
			foreach (ISelbevioPluginService plugin in plugins) {
				plugin.HandleCommand (intent, startId);
			}
			// We don't want the system to restart this our service since we are not really 'storing' any incomplete state data, the plugin will handle everything.
			return StartCommandResult.NotSticky;
		}

		public override void OnDestroy ()
		{
			instance = null;

			Session.SessionStatusChanged -= OnSessionStatusChanged;

			// Disposing the binder detaches its own session handler; the plugins are destroyed
			// after it.
			api_binder.Dispose ();

			foreach (ISelbevioPluginService plugin in plugins) {
				plugin.OnDestroy ();
			}
		}

		// Answers the cross-process interface from the current Session; its session handler is
		// attached in the constructor and detached by Dispose or, failing that, by the finalizer.
		class SelbevioApiBinder : com.selbevio.android.api.services.ISelbevioServiceStub
		{
			Context context;
			
			public SelbevioApiBinder (Context context)
			{
				this.context  = context;
				
				Session.SessionStatusChanged += OnSessionStatusChanged;
			}
			
			~SelbevioApiBinder()
			{
				Session.SessionStatusChanged -= OnSessionStatusChanged;
			}
			
			protected override void Dispose (bool disposing)
			{
				Session.SessionStatusChanged -= OnSessionStatusChanged;
				base.Dispose (disposing);
			}
			
			void OnSessionStatusChanged (object sender, Secret.SessionStatusArgs args)
			{
				// Only the transition to Ready sends the signed-in broadcast.
				if (args.NewStatus == Secret.SessionStatus.Ready) {
					context.SendBroadcast(new Intent(USER_SIGNED_IN_BROADCAST));	
				}
			}

			public override string GetPlaybackToken (string appKey, string appSecret)
			{
				return null;
			}
			
			public override string GetUsername ()
			{
				string username = null;
				
				// Returns null when nobody is signed in.
				if (Session.CurrentUser != null) {
					username = Session.CurrentUser.Username;
				}
				
				return username;
			}
			
			public override int GetUserSubscriptionType ()
			{
				int type = -1;
				
				if (Session.CurrentUser != null) {
					// Codes: 0 none, 2 trial, 3 ultimate promotion or plus yearly, 4 ultimate
					// hardware; any other type keeps -1, as does having no user. For example, a
					// Trial user gets 2 here, but becomes 1 below when IsInTrial is true.
					switch (Session.CurrentUser.SubscriptionType) {
						case SubscriptionType.None:
							type = 0;
							break;
						case SubscriptionType.Trial:
							type = 2;
							break;
						case SubscriptionType.UltimatePromotion:
						case SubscriptionType.PlusYearly:
							type = 3;
							break;
						case SubscriptionType.UltimateHardware:
							type = 4;
							break;
						}
					
					// Trial people get trail, regardless of subscription type
					if (Session.CurrentUser.IsInTrial) {
						type = 1;
					}
				}
				
				return type;
			}
		}
	}
}
