/*
 * Checks a per-app JSON version file on a remote server at most once an hour and prompts the user
 * to update when the running app version is older than the advertised latest one. CheckForUpdate
 * queues CheckForUpdateCore through ThreadAssist, which schedules a delayed WebClient download.
 * The completion handler parses the JSON, caches it, stamps the check time in settings and passes
 * it to HandleVersionInformation. That method chooses between an optional and a required update,
 * and ShowUpdateDialog opens the matching dialog, whose Update button calls the subclass's
 * InstallLatestVersion. A running flag and a prompted flag are shared across these calls on each
 * instance.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Text;

using Hyena;
using Hyena.Json;

using Syroza.Selbevio.UI;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Net.Secret
{
	/// <summary>
	/// Carries the parsed version file fields to the dialogs and on to InstallLatestVersion; the
	/// versions stay as the raw strings read from the JSON.
	/// </summary>
	public sealed class UpdateAvailableEventArgs : EventArgs
	{
		public UpdateAvailableEventArgs(string[] marketplaceIdentifiers, string latestVersion, string minimumRequiredVersion, bool isUpdateRequired)
		{
			this.MarketplaceIdentifiers = marketplaceIdentifiers;
			this.LatestVersion = latestVersion;
			this.MinimumRequiredVersion = minimumRequiredVersion;
			this.IsUpdateRequired = isUpdateRequired;
		}

		public string[] MarketplaceIdentifiers { get; private set; }
		public string LatestVersion { get; private set; }
		public string MinimumRequiredVersion { get; private set; }
		public bool IsUpdateRequired { get; private set; }
	}
	
	public abstract class UpdateMonitor
	{
		/// <summary>
		/// Subclasses perform the actual install here; the Update button of either dialog calls it.
		/// </summary>
		protected abstract void InstallLatestVersion (UpdateAvailableEventArgs args);
				
		public const string LAST_CHECK_FOR_UPDATES = "LastCheckForUpdates";
		private const string TAG = "UpdateMonitor";

		/// <summary>
		/// Delay between accepting a check and issuing the download; with 2 seconds, the
		/// start-of-check log reports 2.
		/// </summary>
		static TimeSpan UPDATE_DEFFERAL = TimeSpan.FromSeconds (2);
		
		string app_id;
		/// <summary>
		/// Set when a download is scheduled and cleared in the completion handler's finally, so
		/// overlapping calls return early instead of starting a second request.
		/// </summary>
		bool is_check_for_update_running;
		/// <summary>
		/// Once an optional update has been offered, later checks on this instance stay silent;
		/// required updates ignore this flag.
		/// </summary>
		bool have_prompted_user_about_update;
		
		public UpdateMonitor(string appId)
		{
			app_id = appId;
		}
		
		/// <summary>
		/// Holds the last version file that parsed successfully; CheckCachedVersionInfoForUpdate
		/// reruns the decision on it without network access.
		/// </summary>
		public JsonObject CachedVersionInfo { get; set; }

		/// <summary>
		/// A missing minimum allows the update, and a system version or minimum that fails to parse
		/// blocks it; for example, system 7.1 against minimum 8.0 gives false.
		/// </summary>
		protected virtual bool OperatingSystemVersionCanUpdate (string min_required_os_version_string)
		{
			if (string.IsNullOrEmpty (min_required_os_version_string)) {
				return true;
			}
			
			Version running_os_version = null;
			Version min_os_version = null;

			if (VersionUtil.TryParse (Session.SystemVersion, out running_os_version) 
			    && VersionUtil.TryParse (min_required_os_version_string, out min_os_version)) {
				return running_os_version >= min_os_version;
			}

			return false;
		}
		
		public void CheckForUpdate ()
		{
			// Exceptions from the check are logged here rather than propagated to the caller.
			ThreadAssist.ProxyToMainAlways (() => {
				try {
					CheckForUpdateCore();
				} catch (Exception e) {
					Log.Error (TAG, e, "CheckForUpdate: Unexpected exception.");
				}
			});
		}
		
		void CheckForUpdateCore()
		{
			// A check already in flight wins, and this call is dropped rather than queued.
			if (is_check_for_update_running) {
				return;
			}
			
			if (string.IsNullOrEmpty (app_id)) {
				is_check_for_update_running = false;
				Log.Info (TAG, "CheckForUpdate: skipping while uninitialized(app_id is null or empty)");
				return;
			}
			
			long ticks = 0;
			// With no stored time, ticks stays 0, which is the first day of year 1 in UTC, so the
			// first check always passes the one-hour throttle.
			if (!Services.Settings.TryGetValue (LAST_CHECK_FOR_UPDATES, out ticks)) {
				ticks = 0;
			}
			DateTime last_update_check = new DateTime (ticks, DateTimeKind.Utc);
			Log.Info (TAG, "CheckForUpdate: last check was {0}", last_update_check);
			var time_since_last_check = (DateTime.UtcNow - last_update_check);
			// Example: a check stamped 40 minutes ago returns here, while one stamped 61 minutes
			// ago goes ahead.
			if (time_since_last_check < TimeSpan.FromHours (1)) {
				Log.Info (TAG, "CheckForUpdate: skipping(last was less than 1 hour ago)");
				return;
			}		
			is_check_for_update_running = true;

			Log.Info (TAG, "CheckForUpdate: Checking in about {0} seconds.", UPDATE_DEFFERAL.Seconds);
			// The app id is escaped so that it forms a single file name in the path.
			string json_uri = String.Format ("https://www.updates.example/media/static/mobile/app-versions/{0}.json", Uri.EscapeDataString (app_id));
			WebClient client = new WebClient ();
			client.Headers [HttpRequestHeader.UserAgent] = SelbevioServices.WebService.UserAgent;
			client.Headers [HttpRequestHeader.AcceptEncoding] = "gzip,deflate";
			client.DownloadStringCompleted += (o, e) => {
				try {
					if (e.Error != null) {
						Log.Warning (TAG, "Could not fetch update file {0}. Error: {1}", json_uri, e.Error.Message);
						return;
					}

					// Cancelled is tested before Result is read, because reading Result on a
					// cancelled operation throws.
					if (e.Cancelled || e.Result == null) {
						Log.Warning (TAG, "Invalid HTTP response: {0}", e.Error);
						return;
					}

					var version_info = Deserializer.Deserialize<JsonObject> (e.Result);
					this.CachedVersionInfo = version_info;
					// The timestamp is written only after the JSON deserializes, so a failed fetch
					// or parse leaves the throttle unchanged and the next call can retry.
					Services.Settings [LAST_CHECK_FOR_UPDATES] = DateTime.UtcNow.Ticks;
					this.HandleVersionInformation (version_info);
				} catch (Exception ex) {
					Log.Error (TAG, ex, "Exception when trying to get latest version information({0})", json_uri);
				} finally {
					// Cleared on every outcome, errors included, so later checks are not blocked.
					this.is_check_for_update_running = false;
				}
			};

			// The handler is attached before the download starts, and the download itself begins
			// only after UPDATE_DEFFERAL.
			Future.ScheduleOnce (UPDATE_DEFFERAL, () => client.DownloadStringAsync (new Uri (json_uri)), ThreadAssist.ProxyToMain);
		}
		
		public void CheckCachedVersionInfoForUpdate()
		{
			if (CachedVersionInfo != null) {
				HandleVersionInformation(CachedVersionInfo);
			}
		}
		
		void HandleVersionInformation(JsonObject versionInfo)
		{
			// If MarketplaceIdentifiers is missing or is not an array, the result is an empty
			// array; entries that are not strings are skipped.
			object marketplace_identifiers_json;
			versionInfo.TryGetValue<object>("MarketplaceIdentifiers", out marketplace_identifiers_json);

			string[] marketplace_identifiers;
			string latest_version_string;
			versionInfo.TryGetValue<string>("LatestVersion", out latest_version_string);
			string min_required_version_string;
			versionInfo.TryGetValue<string>("MinimumRequiredVersion", out min_required_version_string);

			var marketplace_identifiers_json_array = marketplace_identifiers_json as JsonArray;
			if (marketplace_identifiers_json_array != null) {
				var list = new List<string>();
				for (int i = 0; i < marketplace_identifiers_json_array.Count; ++i) {
					try {
						var marketplace_identifier = marketplace_identifiers_json_array[i] as String;
						if (marketplace_identifier != null) {
							list.Add(marketplace_identifier);
						}
					} catch (Exception ex) {
						Log.Error(TAG, ex,  "Malformed array for MarketplaceIdentifiers");
					}
				}
				marketplace_identifiers = list.ToArray();
			} else {
				marketplace_identifiers = new string[0];
			}

			Version running_version = null;
			VersionUtil.TryParse(Session.AppVersion, out running_version);

			Version latest_version = null;
			VersionUtil.TryParse(latest_version_string, out latest_version);

			Version min_required_version = null;
			VersionUtil.TryParse(min_required_version_string, out min_required_version);
			var MarketplaceIdentifiers_string = String.Join(", ", marketplace_identifiers);

			Log.Info(TAG, "HandleVersionInformation: MarketplaceIdentifiers=[{0}], RunningVersion={1}, LatestVersion={2}, MinimumRequiredVersion={3}", 
			            MarketplaceIdentifiers_string, 
			            running_version,
			            latest_version, 
			            min_required_version);
		
			// Example: running 1.2, latest 1.4 and minimum 1.3 give a required update, while
			// minimum 1.1 makes it optional; a running version equal to or newer than the latest
			// does nothing.
			if (running_version < latest_version) {
				bool required_update_pending = (min_required_version != null) && (running_version < min_required_version);
				
				if (required_update_pending) {
					// 'MinimumRequiredOperatingSystemVersion' exists and RunningOSVersion is less than it.
					// NOT(RunningOSVersion >= MinimumRequiredOperatingSystemVersion)
					string min_os_version_str;

					// The operating system check applies only to required updates; if it fails,
					// the method returns without prompting.
					if (versionInfo.TryGetValue("MinimumRequiredOperatingSystemVersion", out min_os_version_str)) {
						if (!OperatingSystemVersionCanUpdate(min_os_version_str)) {
							Log.Info(TAG, "Ignoring update. MinimumRequiredOperatingSystemVersion: {0}", min_os_version_str);
							return;
						}
					}

					// Removing the timestamp means the next CheckForUpdate is not held back by the
					// one-hour throttle while a required update is outstanding.
					Services.Settings.Remove(LAST_CHECK_FOR_UPDATES);
				}
				
				// Optional updates prompt once per instance, and required ones prompt on every
				// check.
				if (have_prompted_user_about_update && !required_update_pending) {
					return;
				}
				
				var args = new UpdateAvailableEventArgs(marketplace_identifiers, latest_version_string, min_required_version_string, required_update_pending);
				Log.Info(TAG, "HandleVersionInformation: raising UpdateAvailable(update required = {0}, RunningVersion = {1}, LatestVersion = {2}, MinimumRequiredVersion = {3})",
				            required_update_pending, 
				            running_version,
				            latest_version, 
				            min_required_version);
				
				ThreadAssist.ProxyToMainAlways(() => ShowUpdateDialog(args));
				// The flag is set right after the dialog is queued, not after it is shown.
				have_prompted_user_about_update = true;
			}
		}
		
		void ShowUpdateDialog(UpdateAvailableEventArgs args)
		{
			// Before the required-update dialog, playback is stopped and the player is closed.
			if (args.IsUpdateRequired) {
				SelbevioPlayerFrontend.Stop();
				SelbevioPlayerFrontend.Close();
				ShowUpdateRequiredDialog(args);
			} else {
				ShowUpdateAvailableDialog(args);
			}
		}
		
		/// <summary>
		/// The default button installs the update, and the secondary button only dismisses the
		/// dialog.
		/// </summary>
		public virtual void ShowUpdateAvailableDialog (UpdateAvailableEventArgs args)
		{
			var button_definitions = new Dictionary<DialogButtonType, DialogButtonAttributes> ();
			button_definitions.Add (DialogButtonType.Default, new DialogButtonAttributes {
				Title = Vernacular.Catalog.GetString ("Update"),
				Activated = (o, e) => InstallLatestVersion (args)
			});
			button_definitions.Add (DialogButtonType.Secondary, new DialogButtonAttributes {
				Title = Vernacular.Catalog.GetString ("Not Now")
			});

			DialogManager.Show (
				Vernacular.Catalog.GetString ("Update Available"),
				Vernacular.Catalog.GetString ("A new version of [product_name] is available. Would you like to update now?"),
				button_definitions, true);
		}
		
		/// <summary>
		/// This dialog has only one button, which calls InstallLatestVersion and then exits the
		/// application.
		/// </summary>
		public virtual void ShowUpdateRequiredDialog (UpdateAvailableEventArgs args)
		{
			var button_definitions = new Dictionary<DialogButtonType, DialogButtonAttributes> ();
			button_definitions.Add (DialogButtonType.Default, new DialogButtonAttributes {
			    Title = Vernacular.Catalog.GetString ("Update"),
			    Activated = (o, e) => {
					InstallLatestVersion (args);
					Session.ExitApplication ();
				}
			});

			DialogManager.Show (
			    Vernacular.Catalog.GetString ("Required Update Available"),
			    Vernacular.Catalog.GetString ("A new version of [product_name] is available and must be installed in order for [product_name] to continue working."),
			    button_definitions, false);
		}
	}
}
