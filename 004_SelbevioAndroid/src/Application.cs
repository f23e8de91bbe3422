/*
 * Boots the app process. OnCreate sends Hyena logging to Android logcat, sets the process umask
 * and deletes a stray directory. It then registers platform implementations in shared static
 * containers and branches on whether this process is the player service. The frontend process gets
 * navigation, dialogs, local and remote player frontends, subscriptions, Chromecast, a
 * deauthentication receiver and the master service. The player-service process gets the player
 * backend and the ad stream player. File storage is set up in two stages: providers now, and the
 * external provider's storage driver only once the session exists and is authenticated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Java.Lang;
using Java.Util.Concurrent;

using Hyena;
using Vernacular;
using Syroza;
using Syroza.Selbevio;
using Syroza.Selbevio.AdPlayer;
using Syroza.Selbevio.Connect;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.MobileCarrier;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Player.StateManagement;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;

using Selbevio.Android;
using Selbevio.Android.Chromecast;
using Selbevio.Android.Local;
using Selbevio.Android.MobileCarrier;
using Selbevio.Android.MobileCarrier.Subscription;
using Selbevio.Android.Player;
using Selbevio.Android.Services;
using Selbevio.Android.UI;

using Log = Hyena.Log;

namespace Selbevio.Android
{
/// <summary>
/// Top level application for Android.
/// </summary>
[Application (Debuggable = false,
    HardwareAccelerated = true, //necessary for PartnerScrollView - not sure why!
    Theme = "@style/Theme.BaseTheme",
    Label = "Selbevio",
    //since we share AndroidManifest.xml file between all flavors, we have the
    //icon pointing to théme_selbevio, which we then overwrite with the correct launcher icon!
    Icon = "@drawable/theme_selbevio_launcher_icon")]
[MetaData ("android.app.default_searchable", Value = "selbevio.android.activities.SearchResultsActivity")]
[MetaData ("com.facebook.sdk.ApplicationId", Value = "@string/facebook_app_id")]
[MetaData ("APP_NAME", Value = "com.selbevio.android.ui")] // for Facebook to uniquely identify the app
[MetaData ("com.google.android.gms.version", Value = "@integer/google_play_services_version")]
class Application : global::Android.App.Application
{
	/// <summary>
	/// Also used as the log tag by both nested receivers.
	/// </summary>
	const string TAG = "Application";

	/// <summary>
	/// Last state passed to SetForeground; it starts false, so an initial SetForeground (false)
	/// does nothing.
	/// </summary>
	bool in_foreground;

	string app_version;

	/// <summary>
	/// Only assigned in the frontend process; Shutdown unregisters it when non-null.
	/// </summary>
	global::Android.Content.BroadcastReceiver deauth_receiver;

	global::Android.App.Activity foreground_activity;

	public global::Android.App.Activity ForegroundActivity
	{
		get { return foreground_activity; }
		// Forwards the activity to the dialog manager so dialogs attach to it; when no dialog
		// manager is registered, as in the player-service branch of OnCreate, only the field
		// changes. The cast throws if a manager of another type was installed.
		set {
			foreground_activity = value;
			if (ImplementationContainer<DialogManagerImplementationBase>.Implementation != null) {
				((AndroidDialogManager)ImplementationContainer<DialogManagerImplementationBase>.Implementation).CurrentActivity = value;
			}
		}
	}

	public Application (IntPtr handle, JniHandleOwnership transfer)
		: base (handle, transfer)
	{
	}

	/// <summary>
	/// Assigned partway through OnCreate and cleared by Shutdown; the nested receivers read it.
	/// </summary>
	public static Application Instance { get; private set; }

	public string AppVersion
	{
		get {
			// Read from the package manager on first access, then cached for later calls.
			if (app_version == null) {
				app_version = PackageManager.GetPackageInfo (PackageName, 0).VersionName;
			}
			return app_version;
		}
	}

	public bool IsPlayerService
	{
		// Relies on ApplicationProcess.Current being the AndroidApplicationProcess that OnCreate
		// constructs.
		get { return ((AndroidApplicationProcess)ApplicationProcess.Current).IsPlayerService; }
	}

	public static WifiMode WifiLockMode
	{
		// Honeycomb and earlier get WifiMode.Full; every later SDK level gets FullHighPerf.
		get { return Build.VERSION.SdkInt <= BuildVersionCodes.Honeycomb ? WifiMode.Full : WifiMode.FullHighPerf; }
	}

	/// <summary>
	/// Native libc call; it sets the mask and returns the previous one.
	/// </summary>
	[DllImport("libc", CallingConvention=CallingConvention.Cdecl)]
	static extern int umask (int cmask);

	/// <summary>
	/// Maps Hyena priorities onto Android ones, with Info for anything unmatched. Every line is
	/// written under the fixed tag "SELBEVIO", and the Hyena tag goes inside the message text.
	/// </summary>
	void AndroidLogging (LogEntry entry)
	{
		global::Android.Util.LogPriority logger_priority;
		switch (entry.Priority) {
		case Hyena.LogPriority.Debug:
			logger_priority = global::Android.Util.LogPriority.Debug;
			break;
		case Hyena.LogPriority.Verbose:
			logger_priority = global::Android.Util.LogPriority.Verbose;
			break;
		case Hyena.LogPriority.Info:
			logger_priority = global::Android.Util.LogPriority.Info;
			break;
		case Hyena.LogPriority.Warning:
			logger_priority = global::Android.Util.LogPriority.Warn;
			break;
		case Hyena.LogPriority.Error:
			logger_priority = global::Android.Util.LogPriority.Error;
			break;
		case Hyena.LogPriority.Assert:
			logger_priority = global::Android.Util.LogPriority.Assert;
			break;
		// Critical has no Android equivalent, so it is logged as Assert and also submitted as a
		// wtf report.
		case Hyena.LogPriority.Critical:
			logger_priority = global::Android.Util.LogPriority.Assert;
			LogSubmitter.SubmitWtfLog (entry.MessageSubject, entry.FormattedMessage);
			break;
		default:
			logger_priority = global::Android.Util.LogPriority.Info;
			break;
		}

		var tag = entry.Tag;
		// In the background process, a tag such as "Player" becomes "Player.BG".
		if (Session.Implementation != null && Session.IsInBackgroundProcess) {
			tag += ".BG";
		}

		// For example, the OnCreate entry prints as "[Application] MainThread: OnCreate".
		global::Android.Util.Log.WriteLine (logger_priority, "SELBEVIO",
						string.Format ("[{0}] {1}: {2}", tag, entry.FormattedThreadName, entry.FormattedMessage));
	}

	public override void OnCreate ()
	{
		base.OnCreate ();
		// Installed before anything else so all later startup logging reaches logcat.
		Log.Handler = AndroidLogging;
		Log.Info (TAG, "OnCreate");

		try {
			const int OPEN_MASK = 22;
			// OPEN_MASK is passed as is; a failure is logged and startup continues.
			int old_mask = umask (OPEN_MASK);
			if (old_mask != OPEN_MASK) {
				Log.Info (TAG, "Changed umask from {0} to {1}", old_mask, OPEN_MASK);
			}
		} catch (System.Exception e) {
			Log.Info (TAG, e, "Failed to set umask");
		}

		// MonoDroid thinks this file should exist when it really shouldn't.
		// Kill it.
		// (we don't even use this shared asset directory)
		try {
			// Directory.Delete without recursion throws if the directory has contents; the catch
			// logs that and continues.
			string file = Path.Combine (Application.Context.FilesDir.ToString(), ".__override__");
			if (Directory.Exists (file)) {
				Directory.Delete (file);
			}
		} catch (System.Exception e) {
			Log.Info (TAG, e, "Failed to delete .__override__");
		}

		Instance = this;

		// Added to any existing callbacks; it returns true only when there are no policy errors,
		// so any name or chain error rejects the connection.
		ServicePointManager.ServerCertificateValidationCallback +=
			(sender, cert, chain, policyErrors) => policyErrors == SslPolicyErrors.None;

		//kick off our process tracking
		new AndroidApplicationProcess (this);

		System.Threading.Thread.CurrentThread.Name = "MainThread";
		// A parameterless Handler binds to this thread's looper, so actions posted through
		// ThreadAssist run on the thread just named MainThread.
		var handler = new Handler ();
		ThreadAssist.InitializeMainThread (x => handler.Post (x), false);

		// Runs before Session.Implementation is assigned below, so it can subscribe to
		// Session.ImplementationReady first.
		SetupFileStorage ();

		var cat = new AndroidCatalog (Resources, typeof (Resource.String));
		// Every catalog lookup is passed through Partner.GetBrandedString.
		cat.MessageFilter = Syroza.Selbevio.Partner.GetBrandedString;
		Catalog.Implementation = cat;

		Session.Implementation = new AndroidSession (this);

		ImplementationContainer<Syroza.Selbevio.MobileCarrier.MobileCarrierHelperBase>.Implementation =
				new Selbevio.Android.MobileCarrier.AndroidMobileCarrierHelper (this);

		var log_submitter = new AndroidLogSubmitter ();
		// One submitter receives both Java-side and .NET unhandled exceptions.
		Java.Lang.Thread.DefaultUncaughtExceptionHandler = log_submitter.JavaUncaughtExceptionHandler;
		AppDomain.CurrentDomain.UnhandledException += log_submitter.UnhandledException;
		ImplementationContainer<LogSubmitterBase>.Implementation = log_submitter;

		if (!IsPlayerService) {
			// frontend singletons
			ImplementationContainer<NavigationManagerImplementationBase>.Implementation = new AndroidNavigationManager (this);
			ImplementationContainer<DialogManagerImplementationBase>.Implementation = new AndroidDialogManager();
			ImplementationContainer<DialogManagerImplementationBase>.ImplementationMutable = true;

			// The local and remote frontends share this one state manager.
			var state_manager = new PlayerStateManager (true);
			SelbevioPlayerFrontend.SetPlayerImplementation (new AndroidPlayerFrontendLocal (this, state_manager), PlayerImplementationType.Local);
			SelbevioPlayerFrontend.SetPlayerImplementation (new SelbevioPlayerFrontendRemote (state_manager), PlayerImplementationType.Remote);

			ImplementationContainer<ISubscriptionHelper>.Implementation = new AndroidSubscriptionHelper (this);

			ImplementationContainer<IConnectSession>.Implementation = new AndroidChromecastSession ();

			// Handle partial deauthentication or full deauthentication
			deauth_receiver = new DeauthenticationReceiver ();
			// Only partial deauthentication arrives here; the backend's partial and full
			// broadcasts go to BackendDeauthenticationReceiver.
			RegisterReceiver (deauth_receiver,  new IntentFilter ("com.selbevio.android.ui.session.PartialDeauth"));
			((AndroidMetrics)Session.Metrics).Configure (this);

			// Stopped again in Shutdown.
			StartService (new Intent (this, typeof (SelbevioMasterService)));
		} else {
			ImplementationContainer<SelbevioPlayerBackend>.Implementation = new AndroidPlayerBackend (this,
				new ComponentName (this, Java.Lang.Class.FromType (typeof (RemoteControlReceiver))));

			AdPlayerBackend.Instance.Player = new AndroidUriStreamPlayer ();
		}

		// Created in both processes, unlike the other player backends.
		SelbevioPlayerBackendLive.Instance = new AndroidLivePlayerBackend (this,
			new ComponentName (this, Java.Lang.Class.FromType (typeof (RemoteControlReceiver))));
	}

	public void SetupFileStorage ()
	{
		// Both providers exist from here, but the external provider gets no storage driver until
		// SetupWrappedFileStorage succeeds.
		FileStorage.Initialize (new AndroidFileStorageProvider (this), new AndroidInternalFileStorageProvider (this));

		Action handler = null;
		handler = () => {
			// The handler removes itself, so the wrapped setup is scheduled only once.
			Session.ImplementationReady -= handler;
			SetupWrappedFileStorage ();
		};
		Session.ImplementationReady += handler;
	}

	void SetupWrappedFileStorage ()
	{
		// Serialises set_wrap between the status-change callback and the direct call at the end.
		object mutex = new object ();
		Action set_wrap = () => {
			lock (mutex) {
				var provider = FileStorage.ExternalStorageProvider as AndroidFileStorageProvider;
				var session = Session.Implementation as AndroidSession;
				// These guards make set_wrap idempotent. Once the provider is initialized, every
				// further call returns early.
				if (!Session.IsAuthenticated || provider == null || provider.IsInitialized) {
					return;
				}
				
				IAndroidStorageDriver custom_driver;
				// Internal and Custom pick their own drivers; any other location falls back to
				// external storage.
				switch (session.StorageLocation) {
					case AndroidStorage.Internal:
						custom_driver = new AndroidInternalStorageDriver (this);
						break;
					case AndroidStorage.Custom:
						custom_driver = new AndroidCustomStorageDriver (this, session.CustomStoragePath);
						break;
					default:
						custom_driver = new AndroidExternalStorageDriver (this);
						break;
				}
				provider.Initialize (custom_driver);
			}
		};

		EventHandler<SessionStatusArgs> status_change = null;
		// Stays subscribed through unauthenticated status changes and unsubscribes after the first
		// authenticated one.
		status_change = delegate {
			if (Session.IsAuthenticated) {
				set_wrap ();
				Session.SessionStatusChanged -= status_change;
			}
		};
		Session.SessionStatusChanged += status_change;

		// just in case we miss it
		set_wrap ();
	}

	public override void OnLowMemory ()
	{
		base.OnLowMemory ();
		Log.Info (TAG, "Memory Warning: OnLowMemory");

		// kick main cache
		SelbevioServices.WebService.ClearCacheItems ();
	}

	public override void OnTerminate ()
	{
		Log.Info (TAG, "OnTerminate");
		// Tears down the receiver and master service before the base class finishes.
		Shutdown ();
		base.OnTerminate ();
	}

	public void SetForeground (bool foreground)
	{
		// Repeated calls with the same value are ignored. A change notifies the master service if
		// it is running, then the session.
		if (in_foreground != foreground) {
			in_foreground = foreground;
			var master = SelbevioMasterService.Instance;
			if (master != null) {
				master.OnForegroundStateChanged (foreground);
			}
			Session.IsApplicationForeground = in_foreground;
		}
	}

	public void Shutdown ()
	{
		// Only the frontend process registered the receiver and started the master service.
		if (!IsPlayerService) {
			if (deauth_receiver != null) {
				UnregisterReceiver (deauth_receiver);
			}

			StopService (new Intent (this, typeof (SelbevioMasterService)));
		}

		Instance = null;
	}

	// These will be called off of the main thread
	class DeauthenticationReceiver : BroadcastReceiver
	{
		public DeauthenticationReceiver ()
		{
		}

		public override void OnReceive (Context context, Intent intent)
		{
			Log.Error (TAG, "Received deauth broadcast");

			string auth_message = null;
			// A missing extra or an unlisted reason leaves auth_message null, and null is then
			// passed as the navigation parameter.
			if (intent.HasExtra ("deauthReasonExtra")) {
				switch ((DeauthenticationReason)intent.GetIntExtra ("deauthReasonExtra", 0))
				{
				  case DeauthenticationReason.UserMadePending:
					auth_message = Catalog.GetString ("You have been logged out because you started playing from another location. You can resume from this location by logging in again.");
					break; 
				  case DeauthenticationReason.UserDeauthorized:
				  case DeauthenticationReason.RenewalFailure:
				  case DeauthenticationReason.CouldntRenew:
				  case DeauthenticationReason.MissingUser:
				  case DeauthenticationReason.SessionExpired:
					auth_message = Catalog.GetString ("Your authentication has expired, please log in again.");
					break;
				}
			}

			// if signing out, remove from manual mode and resign in.
			if (Session.Implementation != null && Session.OfflineSync != null) {
				// Leaves manual sync mode before the user is sent back to sign in.
				Session.OfflineSync.SyncEngine.Controller.SetManualSyncMode (false);
			}

		    // HACK: force showing signin screen as our root screen
		    if (Instance.ForegroundActivity != null) {
			  var parms = new Dictionary<string, string> (1);
              parms.Add ("showDeauthedMessage", auth_message);
		      NavigationManager.Navigate (typeof (ISignInView), parms);
			}
		}
	}

    /// <summary>
    /// Declared in the manifest and not exported, so only broadcasts from inside the app reach it.
    /// </summary>
    [BroadcastReceiver (Exported = false)]
	[IntentFilter (new string[] { "com.selbevio.android.ui.session.backend.PartialDeauth", "com.selbevio.android.ui.session.backend.FullDeauth" })]
	class BackendDeauthenticationReceiver : BroadcastReceiver
	{
		public BackendDeauthenticationReceiver ()
		{
		}

		public override void OnReceive (Context context, Intent intent)
		{
			Log.Error (TAG, "Received deauth from backend!");

			// Falls back to 0 when the extra is missing.
			var deauthReason = (DeauthenticationReason)intent.GetIntExtra ("deauthReasonExtra", 0);
			// Acts only in the frontend process once a session exists. The second argument is true
			// only for the FullDeauth action.
			if (!Application.Instance.IsPlayerService && Session.Implementation != null) {
				Log.Error (TAG, "Deauthenticating the frontend");
				Session.Deauthenticate (deauthReason, intent.Action == "com.selbevio.android.ui.session.backend.FullDeauth");
			}
		}
	}

}
}
