/*
 * Drives the offline-download screen by turning the sync engine's state, track totals and progress
 * into status texts, a progress bar and a single sync button, and by listing the sources queued
 * for sync. The constructor loads the list, which also paints the first status, then subscribes to
 * engine property changes, controller updates, the button and connection changes. Dispose removes
 * each of those handlers. Every engine notification ends in UpdateSyncState or UpdateProgress,
 * which re-read the engine directly rather than keeping their own copy of state. The only state
 * held here is the last progress percentage shown.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using Hyena;
using Vernacular;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class SyncManagerPresenter : ListModelPresenter<Source, ISyncManagerView>
    {
        private const string TAG = "SyncManagerPresenter";
        private readonly SyncEngine sync_engine;
        /// <summary>
        /// Last percentage shown on the bar. It is kept between calls so that a paused download
        /// keeps showing where it stopped instead of the engine's current value.
        /// </summary>
        private int progress = 0;
        
        public SyncManagerPresenter(ISyncManagerView view) : base(view, false)
        {
            sync_engine = Session.OfflineSync.SyncEngine;
            
            view.HeaderView.Title = SelbevioCatalog.ManageDownloads;
            // Blank empty-list texts, because the status area explains an empty queue through
            // NoSongsToDownload and the last-check text.
            view.SetEmptyText(String.Empty, String.Empty);
            // Runs the Load override, which fills the status area before any engine event handlers
            // are attached below.
            Load();
            
            sync_engine.PropertyChanged += OnSyncEnginePropertyChanged;
            sync_engine.Controller.Updated += OnSyncControllerUpdated;
            
            view.SyncButtonActivated += OnSyncButtonActivated;
            
            Session.ConnectionStatusChanged += ConnectionChangeHandler;
            // The footer is shown only while the service is reachable; ConnectionChangeHandler
            // re-applies the same rule on each connection change.
            view.SetFooterHidden(!Session.IsSelbevioServiceAccessible);
        }

        void ConnectionChangeHandler (object sender, EventArgs e)
        {
            View.SetFooterHidden(!Session.IsSelbevioServiceAccessible);
        }

        public override void Dispose()
        {
            sync_engine.PropertyChanged -= OnSyncEnginePropertyChanged;
            sync_engine.Controller.Updated -= OnSyncControllerUpdated;
            
            View.SyncButtonActivated -= OnSyncButtonActivated;
            
            Session.ConnectionStatusChanged -= ConnectionChangeHandler;

            base.Dispose();
        }

        /// <summary>
        /// The button action depends on the engine state: Idle forces a fresh check, Waiting starts
        /// a manual sync, and GettingModels or Syncing turns manual mode off, matching the Pause
        /// label set for those states. Unavailable does nothing, since UpdateSyncState disables the
        /// button in that state.
        /// </summary>
        private void OnSyncButtonActivated(object sender, EventArgs e)
        {
            switch(sync_engine.State) {
                case SyncState.Unavailable:
                    break;
                case SyncState.Idle:
                    // Reset the sync_list so we really check
                    sync_engine.ClearSyncList();
                    // The check result arrives later through the callback, which clears this
                    // progress display and repaints the status.
                    View.SetProgress(false, true);
                    View.SetPrimaryStatusText(SelbevioCatalog.CheckingForSongs);
                    
                    // Check for updates
                    Session.OfflineSync.CheckSyncNeeded(success => {
                        // The check can finish after the screen is closed, so the view is only
                        // touched if this presenter has not been disposed.
                        if(!Disposed) {
                            View.SetProgress(false, false);
                            UpdateSyncState();
                        }
                    }, true);
                    break;
                case SyncState.Waiting:
                    // We're not doing anything; make it so! (if it's possible to do anything)
                    string alert_description = null;

                    // Disabled and NeedsWiFi each get a dialog with a shortcut to Settings. Any
                    // other reason, or none, shows no dialog.
                    if (sync_engine.Controller.SyncPreventedReason == SyncPreventedReason.Disabled)
                    {
                        alert_description = "Downloading is currently disabled.".Translate ();
                    }
                    else if (sync_engine.Controller.SyncPreventedReason == SyncPreventedReason.NeedsWiFi)
                    {
                        alert_description = "Downloading is currently only enabled for Wi-Fi connections.".Translate ();
                    }

                    if (alert_description != null)
                    {
                        DialogManager.Show (
                                string.Empty,
                                alert_description,
                                new Dictionary<DialogButtonType, DialogButtonAttributes> {
                            { DialogButtonType.Positive,  new DialogButtonAttributes {
                                Title = "Settings".Translate (),
                                Activated = (o, args) => 
                                    {
                                        NavigationManager.Navigate (typeof(ISettingsView));
                                    }
                            }},
                            { DialogButtonType.Neutral, new DialogButtonAttributes {
                                Title = "OK".Translate()
                            }}
                                });
                    }

                    // Manual sync mode is requested whether or not the dialog was shown.
                    sync_engine.Controller.SetManualSyncMode(true);
                    break;
                case SyncState.GettingModels:
                case SyncState.Syncing:
                    sync_engine.Controller.SetManualSyncMode(false);
                    break;
                default:
                    Log.Warning(TAG, "Sync button activated with unknown state: {0}", sync_engine.State);
                    break;
            }
        }

        /// <summary>
        /// Builds the primary text, the button label and, in some states, the secondary text from
        /// one snapshot of state, total and progress. The local progress here is the engine's
        /// value, not the field. For GettingModels and Syncing, and for a paused Waiting state, the
        /// secondary line comes from UpdateProgress as a percentage. For example, Waiting paused
        /// with 12 tracks shows the 12-song downloading text marked Paused and a Resume button.
        /// </summary>
        private void UpdateSyncState()
        {
            var state       = sync_engine.State;
            var total       = sync_engine.TotalTracks;
            var progress    = sync_engine.Progress;

            string primaryText = null;
            string secondaryText;
            string buttonText = null;
            
            switch(state) {
            
                case SyncState.Unavailable:
                    if(total > 0) {
                        primaryText = SelbevioCatalog.GetUnableToDownloadCountSongs(total);
                        secondaryText = GetSyncPreventedReasonText();

                        // Unavailable with a queue that reports 100% is shown as complete with
                        // Check Now. Any other value gives Resume when progress is above zero and
                        // Begin at zero.
                        if(progress == 100) { 
                            primaryText = SelbevioCatalog.DownloadComplete;
                            buttonText = SelbevioCatalog.CheckNow;
                        } else {
                            buttonText = progress > 0 ? SelbevioCatalog.ResumeDownloads : SelbevioCatalog.BeginDownloads;
                        }
                    } else {
                        primaryText = "Unable to download".Translate("Shown when can't download and nothing waiting to download");
                        buttonText = SelbevioCatalog.CheckNow;
                        secondaryText = GetSyncPreventedReasonText();
                    }
                    View.SetSecondaryStatusText(secondaryText);
                    break;

                case SyncState.Idle:
                    primaryText = SelbevioCatalog.DownloadComplete;
                    buttonText = SelbevioCatalog.CheckNow;
                    secondaryText = SelbevioCatalog.GetDownloadedCountSongs(sync_engine.TotalTracksSynced);
                    View.SetSecondaryStatusText(secondaryText);
                    break;
                
                case SyncState.Waiting:
                    
                    if(sync_engine.Controller.SyncPreventedReason == SyncPreventedReason.Paused) {
                        primaryText = Catalog.Format("{0} ({1})", SelbevioCatalog.GetDownloadingCountSongs(total), SelbevioCatalog.Paused);
                        buttonText = SelbevioCatalog.ResumeDownloads;
                    } else {
                        primaryText = SelbevioCatalog.GetWaitingToDownloadCountSongs(total);
                        buttonText = SelbevioCatalog.BeginDownloads;
                        secondaryText = GetSyncPreventedReasonText();
                        View.SetSecondaryStatusText(secondaryText);
                    }

                    break;
                
                case SyncState.GettingModels:
                    primaryText = SelbevioCatalog.StartingDownload;
                    buttonText = SelbevioCatalog.PauseDownloads;
                    break;
                    
                case SyncState.Syncing:
                    primaryText = SelbevioCatalog.GetDownloadingCountSongs(total);
                    buttonText = SelbevioCatalog.PauseDownloads;
                    break;
                
                default:
                    Log.Warning(TAG, "Unknown sync state: {0}", state);
                    // Unknown states return early and leave the whole view unchanged.
                    return;
            }

            // An empty queue in Idle or Waiting replaces the text chosen above with No Songs and
            // the last-check time. For a paused Waiting state, UpdateProgress then overwrites that
            // secondary line with a percentage.
            if(total == 0 && (state == SyncState.Idle || state == SyncState.Waiting)) {
                View.SetPrimaryStatusText(SelbevioCatalog.NoSongsToDownload);
                View.SetSecondaryStatusText(GetLastSyncText());
            } else {
                View.SetPrimaryStatusText(primaryText);
            }
            
            UpdateProgress();
            
            // Unavailable is the only state that disables the button.
            var buttonState = state != SyncState.Unavailable;
            View.SetSyncButtonEnabled(buttonState);
            View.SetSyncButtonText(buttonText);
        }

        /// <summary>
        /// While paused, the engine's progress is not read, so the bar and percentage stay at the
        /// last value stored in the field. The value is then clamped to 0–100: an engine value of
        /// 130 is logged and shown as 100%, and -5 is shown as 0%. The percentage text is written
        /// only while a download is in progress or paused.
        /// </summary>
        private void UpdateProgress() {
            var paused = sync_engine.State == SyncState.Waiting 
                && sync_engine.Controller.SyncPreventedReason == SyncPreventedReason.Paused;
            
            var in_progress = paused 
                || sync_engine.State == SyncState.GettingModels
                || sync_engine.State == SyncState.Syncing;

            if(!paused) {
                progress = sync_engine.Progress;
            }

            if(progress < 0) {
                Log.Warning(TAG, "Crazy progress value of: {0}%", progress);
                progress = 0;
            } else if(progress > 100) {
                Log.Warning(TAG, "Crazy progress value of: {0}%", progress);
                progress = 100;
            }

            View.SetProgress(in_progress, false, progress);
            
            if(in_progress) {
                string percent = Catalog.Format(SelbevioCatalog.PercentDoneFormat, progress);
                View.SetSecondaryStatusText(percent);
            }
        }

        /// <summary>
        /// Maps the controller's reason to a localized phrase. An unrecognised reason is logged as
        /// an error and shown as a generic error message rather than throwing.
        /// </summary>
        private string GetSyncPreventedReasonText() {
            var reason = sync_engine.Controller.SyncPreventedReason;

            switch(reason) {
                case SyncPreventedReason.Paused:
                    return SelbevioCatalog.Paused;
                case SyncPreventedReason.NeedsWiFi:
                    return SelbevioCatalog.WiFiConnectionNeeded;
                case SyncPreventedReason.NotConnected:
                    return SelbevioCatalog.NoNetworkConnection;
                case SyncPreventedReason.Disabled:
                    return SelbevioCatalog.AutoDownloadingDisabled;
                case SyncPreventedReason.NoStorage:
                    return SelbevioCatalog.NoStorageAvailable;
                case SyncPreventedReason.StorageFull:
                    return SelbevioCatalog.YourDeviceIsFull;
                case SyncPreventedReason.NotReady:
                    return SelbevioCatalog.Initializing;
                case SyncPreventedReason.Playing:
                    return SelbevioCatalog.CantDownloadWhilePlaying;
                case SyncPreventedReason.Migrating:
                    return "Migrating".Translate ();
                default:
                    Log.Error(TAG, "Unknown sync prevented reason: {0}", reason);
                    return SelbevioCatalog.AnErrorOccurred;
            }
        }
        
        string GetLastSyncText ()
        {
            DateTime lastCheck = Session.OfflineSync.LastSyncTime;
            var since = SelbevioCatalog.GetWhenString (DateTime.Now - lastCheck);
            // A last sync time in 1970 or earlier selects the Never wording, which covers a sync
            // time that has never been set.
            var lastCheckFormat = lastCheck.Year <= 1970 ? SelbevioCatalog.LastCheckedNever : SelbevioCatalog.LastCheckedFormat;
            
            return Catalog.Format (lastCheckFormat, since);    
        }
        
        /// <summary>
        /// The callback and paging arguments are ignored. The list is the engine's current
        /// SourcesToSync, returned straight away, and refreshing the status here keeps it in step
        /// with every reload.
        /// </summary>
        protected override ListModel<Source> Load(SelbevioResultCallback<ListModel<Source>> callback, int index = 0, bool useCache = false)
        {
            UpdateSyncState();
            return sync_engine.SourcesToSync;
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, Source item, object userData)
        {
            View.ShowSourceMenu(item, index, userData);
        }

        protected override void view_ItemActivated(object sender, int index, int section, Source item)
        {
            NavigationManager.Navigate(typeof(ISourceListView), item);
        }

        private void OnSyncEnginePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two property names get a response; any other engine property change is
            // ignored.
            switch(e.PropertyName) {
                case "SyncState":
                    UpdateSyncState();
                    break;
                case "Progress":
                    UpdateProgress();
                    break;
            }
        }

        private void OnSyncControllerUpdated()
        {
            UpdateSyncState();
        }
    }
}
