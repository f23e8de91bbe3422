/*
 * Handles a request to keep a source available offline on the device. Execute records a metrics
 * event, then either shows an upgrade or trial prompt to users without download access or calls
 * Download. Download starts two collection calls: one stores the size of the current select
 * downloads in currentDownloadCount, the other marks the source offline and passes
 * ShowDailyLimitReachedDialogIfNeeded as its limit callback. That limit callback reads
 * currentDownloadCount and may open a dialog whose Upgrade button subscribes and then runs
 * Download again. After a successful change, a dialog about the auto-sync setting may follow.
 */
using System;
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Util;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Local.Sync;

namespace Syroza.Selbevio.Commands
{
    public class DownloadToMobileCommand : SourceCommand
    {
        private static string TAG = "DownloadToMobileCommand";
		/// <summary>
		/// Number of items in the user's select downloads, stored by the GetSelectDownloads
		/// callback in Download; it stays at its previous value (0 at first) when the result or its
		/// list is null, and it is added to source.Length for the first-day limit check.
		/// </summary>
		private int currentDownloadCount;

        public DownloadToMobileCommand (Source source, string originatingUI, Action<bool> callback = null)
			: base (source, originatingUI, callback)
		{ }
		
		private string DefaultUpgradeMessage
		{
			get
			{
				return Vernacular.Catalog.GetString("From now on, new downloads will automatically replace the oldest ones. " +
					"Upgrade to [product_name] Unlimited, and keep as much music as you want.");
			}
		}

		/// <summary>
		/// Without a signed-in user nothing happens, not even metrics; free radio users and free
		/// users with no access get a notification instead of a download.
		/// </summary>
		public override void Execute ()
		{
			if (Session.CurrentUser == null) {
				return;
			}
			
			// Sent before the access check, so blocked attempts are counted too.
			SendSourceActionMetrics (SegmentIOEventType.DownloadToMobileClicked);

			if(Session.CurrentUser.IsFreeRadio || Session.CurrentUser.IsFreeUserWithNoAccess) {
				string title = Vernacular.Catalog.GetString("Play even when you're offline.");
				// The trial wording is offered only when the user can still get a negative-option
				// trial; otherwise the prompt asks for an upgrade.
				string message = Session.CurrentUser.CanGetNegativeOptionTrial ? 
					Vernacular.Catalog.GetString("Start a free trial to download music.") : 
					Vernacular.Catalog.GetString("Upgrade to download music.");
				Syroza.Selbevio.MobileCarrier.Subscription.SubscriptionHelper.ShowTrackedNotification (
					message, title, "attempt to download");
			} else {
				Download();
			}
		}
		
		/// <summary>
		/// Tells the user when the auto-sync setting will delay or block the download just
		/// requested. WifiOnly without a Wi-Fi connection gives a titled "added" message, None
		/// gives an untitled one, and any other setting, or a source that is not a Track, Album or
		/// Playlist, leaves message null so no dialog appears.
		/// </summary>
		private void ShowSyncSettingDialog()
		{
			Dictionary<DialogButtonType, DialogButtonAttributes> buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>()
			{
			   {DialogButtonType.Neutral, new DialogButtonAttributes() { Title = Vernacular.Catalog.GetString("Download settings"), Activated = delegate (object sender, DialogButtonEventArgs args) {
						// The Neutral button opens the settings view; the Positive button only
						// closes the dialog.
						NavigationManager.Navigate(typeof(Syroza.Selbevio.UI.Views.ISettingsView));
					}
				}
			   	
			   },
			   { DialogButtonType.Positive, new DialogButtonAttributes(){Title = Vernacular.Catalog.GetString("OK")} }
			};

            AutoSyncSetting autoSyncSetting = Session.EnableAutoSyncing;
			// title starts empty rather than null because the None branches set only a message.
			string title = string.Empty, message = null;

			if(source is Track) {
                if (autoSyncSetting == AutoSyncSetting.WifiOnly && !Session.IsWifiConnectionAvailable) {
                    message = Vernacular.Catalog.GetString("This song will be downloaded when you're " +
                            "connected to Wi-Fi, but you can listen to it now.");
					title = Localization.SelbevioCatalog.AddedToDownloads;
                } else if (autoSyncSetting == AutoSyncSetting.None) {
                    message = Vernacular.Catalog.GetString("Your settings will not allow this song to be " +
                        "downloaded, but you can listen to it now.");
                }
			} else if(source is Album) {
                if (autoSyncSetting == AutoSyncSetting.WifiOnly && !Session.IsWifiConnectionAvailable) {
                    message = Vernacular.Catalog.GetString("This album will be downloaded when you're " +
                        "connected to Wi-Fi, but you can listen to it now."); 
					title = Localization.SelbevioCatalog.AddedToDownloads;
                } else if (autoSyncSetting == AutoSyncSetting.None) {
                    message = Vernacular.Catalog.GetString("Your settings will not allow this album to be " +
                        "downloaded, but you can listen to it now."); 
                }
			} else if(source is Playlist) {
                if (autoSyncSetting == AutoSyncSetting.WifiOnly && !Session.IsWifiConnectionAvailable) {
                    message = Vernacular.Catalog.GetString("This playlist will be downloaded when you're " +
                        "connected to Wi-Fi, but you can listen to it now.");
					title = Localization.SelbevioCatalog.AddedToDownloads;
                } else if (autoSyncSetting == AutoSyncSetting.None) {
                    message = Vernacular.Catalog.GetString("Your settings will not allow this playlist to be " + 
                        "downloaded, but you can listen to it now."); 
                }
			}

			if (message != null) {
				DialogManager.Show(title, message, buttons);
			}
		}
		
		/// <summary>
		/// Returns silently without a user or collection. Plus subscribers may download a playlist
		/// only when its CanTether is true; otherwise they get an upgrade notification and nothing
		/// is marked offline.
		/// </summary>
		private void Download()
		{
			if (Session.CurrentUser == null || Session.CurrentUser.Collection == null) {
				return;
			}

			if (Session.CurrentUser.IsPlusSubscriber && (source is Playlist) && !source.CanTether) {
                SubscriptionHelper.ShowTrackedNotification (Localization.SelbevioCatalog.OnlyPromotedPlaylistsCanBeDownloaded, 
				                           Localization.SelbevioCatalog.UpgradeToSelbevioUnlimitedToDownloadAnyPlaylist, 
				                           "attempt to download non-sponsored playlist");
				return;
			}
			
			// Neither call waits for the other, so currentDownloadCount holds whatever the
			// select-downloads callback has stored by the time the limit callback reads it.
			Session.CurrentUser.Collection.GetSelectDownloads (delegate(
				SelbevioResult<ListModel<ObjectModel>> result) {
					
				if (result != null && result.Result != null) {
					currentDownloadCount = (int)result.Result.Count;
				}
			});
			
			// The completion delegate reports the result to CommandCallback first, then on success
			// shows the sync-setting dialog only to Unlimited users, and on failure shows an error
			// toast.
			Session.CurrentUser.Collection.SetAvailableOffline(source, true, delegate(bool result) {
				
				if (CommandCallback != null) {
					CommandCallback(result);
				}
				
				if (result) {
					if (Session.CurrentUser.HasUnlimited) {
						ShowSyncSettingDialog();
					}
				} else {
					DialogManager.ShowToast(ToastType.Error, Vernacular.Catalog.GetString("Error downloading to mobile"), true);
				}
			}, ShowDailyLimitReachedDialogIfNeeded);
		}

        /// <summary>
        /// Neutral-button handler from GetSelectDownloadMessageButtons: when pricing has an
        /// "unlimited" entry, it starts a subscription with it and calls Download again from the
        /// subscription callback; with no pricing or no such entry the click does nothing.
        /// </summary>
        private void UpgradeActivated(object sender, EventArgs args)
        {
            if (Session.PricingInfo != null && Session.PricingInfo.ContainsKey("unlimited"))
            {
                SubscriptionHelper.Subscribe((bool success) => 
                {
                    Download();
                }, Session.PricingInfo ["unlimited"]);
            }
        }
		
	 	/// <summary>
	 	/// Always has an OK (Positive) button; an Upgrade (Neutral) button wired to
	 	/// UpgradeActivated is added only when upgrade is true.
	 	/// </summary>
	 	private Dictionary<DialogButtonType, DialogButtonAttributes> GetSelectDownloadMessageButtons(bool upgrade)
		{
			Dictionary<DialogButtonType, DialogButtonAttributes> buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>()
			{
			   {DialogButtonType.Positive, new DialogButtonAttributes(){Title = SelbevioCatalog.Ok} }
			};
			
			if(upgrade) {
				buttons.Add(DialogButtonType.Neutral, new DialogButtonAttributes() { Title = SelbevioCatalog.Upgrade, 
						Activated = UpgradeActivated});
			}
			
			return buttons;
		}
		
		/// <summary>
		/// Limit callback passed to SetAvailableOffline. The first branch needs the first day, a
		/// select-limit message still due, and existing downloads plus this source reaching
		/// SelectDownloadLimits: with 8 stored downloads, a source of Length 3 and a limit of 10,
		/// 11 &gt;= 10, so the exceeded-N message shows without an upgrade hint and is marked as
		/// seen. Otherwise a reached daily limit shows the limit message with an upgrade hint.
		/// </summary>
		private void ShowDailyLimitReachedDialogIfNeeded(bool isFirstDay, bool dailyLimitReached, int tracksDownloadedCount)
		{
			string title = SelbevioCatalog.ThisSongCantBeDownloaded;
			string message = SelbevioCatalog.YouHaveReachedYourDailyDownloadLimit;
			// upgrade stays true outside the first-day branch, so the upgrade text is appended
			// even when no dialog will be shown.
			bool upgrade = true;
			var shouldShowMessage = false;
			
			Hyena.Log.Info(TAG, "ShowDailyLimitReachedDialogIfNeeded: isFirstDay: {0}, dailyLimitReached: {1}, Session.ShouldShowSelectLimitMessage: {2}, currentDownloadCount: {3} + source.Length: {4} = {5}", isFirstDay, dailyLimitReached, Session.ShouldShowSelectLimitMessage, currentDownloadCount, source.Length, currentDownloadCount + source.Length);
			
			if(isFirstDay && Session.ShouldShowSelectLimitMessage && ((currentDownloadCount + source.Length) >= Session.SelectDownloadLimits)) {
				title = SelbevioCatalog.GetYouveExceededNDownloads((int)Session.StandardDownloadLimit);
				message = SelbevioCatalog.YouCanReplaceYourNDownloadsOnceADay((int)Session.StandardDownloadLimit);
				upgrade = false;
				shouldShowMessage = true;
				Session.UpdateHasSeenSelectLimitMessage(true);
			} else if(dailyLimitReached) {
				shouldShowMessage = true;
				
				// For any other source type the default daily-limit message set above is kept and
				// the case is logged.
				if(source is Album || source is Track || source is Playlist) {
					int downloadLimit = (int)Session.StandardDownloadLimit;
					message = SelbevioCatalog.GetYouHaveReachedYourNSongDownloadLimit(downloadLimit);
				} else {
					Hyena.Log.Wtf(TAG, "Select user downloaded something else than an album, song, or playlist. " +
						"Using default daily limit string.");
				}
			}
			
			if(upgrade) {
				message += string.Format("\n\n{0}", SelbevioCatalog.UpgradeForUnlimitedDownloads);
			}

			var buttons = GetSelectDownloadMessageButtons(upgrade);
			if(shouldShowMessage) {
				DialogManager.Show(title, message, buttons);
			}

			// Separate from the limit dialog: whenever any track was downloaded, the sync-setting
			// dialog follows.
			if(tracksDownloadedCount > 0) {
				ShowSyncSettingDialog();
			}
		}
    }
}
