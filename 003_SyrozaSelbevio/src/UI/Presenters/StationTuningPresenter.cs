/*
 * Drives a short-lived popup that appears after a vote on a station track. A thumbs-up vote wires
 * favorite, an optional download and undo; a thumbs-down vote wires ban song, ban artist and undo.
 * A one-shot scheduled callback closes the view after five seconds, and each handled action
 * reschedules it to the time still left plus a per-action delay. Each handler unsubscribes itself
 * when it fires, and Dispose removes the same subscriptions under the same flags. In thumbs-up
 * mode the view also closes when the player moves to a different track.
 */
using System;

using Hyena;

using Syroza.Data;
using Syroza.Selbevio.Commands;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;


namespace Syroza.Selbevio.UI.Presenters
{
	public class StationTuningPresenter : Presenter<IStationTuningView>
	{
		const string TAG = "StationTuningPresenter";

		ObjectKey track_key;
		ObjectKey artist_key;

		/// <summary>
		/// Picks which set of view actions is wired up; Dispose branches on it so it removes
		/// exactly the same set.
		/// </summary>
		bool is_thumbs_up;
		bool is_favorited; // Tell us what the user did before dismissing
		/// <summary>
		/// Set once the download command has been issued, so a later favorite tap skips the extra
		/// delay.
		/// </summary>
		bool is_downloaded;

		bool show_download_option;

		/// <summary>
		/// Handle of the pending close callback; it is replaced on every reschedule and cancelled
		/// in Dispose.
		/// </summary>
		ICancelable auto_close_future;
		/// <summary>
		/// The countdown fires auto_close_time seconds after auto_close_start_time, and
		/// RemainingSeconds reads both values.
		/// </summary>
		DateTime auto_close_start_time;
		float auto_close_time;

		const string METRICS_ORIGINATING_UI = "MobileStationTuning";

		const float AUTO_CLOSE_SECONDS = 5.0f;
		const float ACTION_CLOSE_NO_DELAY = 0.0f;
		const float ACTION_CLOSE_SHORT_DELAY = 0.5f;
		const float ACTION_CLOSE_LONG_DELAY = 1.0f;

		public StationTuningPresenter(IStationTuningView view, bool isThumbsUp, ObjectKey trackKey,
			ObjectKey artistKey, bool isFavorited, bool isDownloaded, bool showDownloadOption) : base(view)
		{
			this.is_thumbs_up = isThumbsUp;
			this.track_key = trackKey;
			this.artist_key = artistKey;
			this.show_download_option = showDownloadOption;

			// The two modes expose separate action sets, and Dispose must mirror this branching.
			if (is_thumbs_up) {
				View.FavoriteActivated += view_FavoriteActivated;

				if (showDownloadOption) {
					View.DownloadActivated += view_DownloadActivated;
				}

				View.ThumbsUpActivated += view_ThumbsUpActivated;

				// Removed again in Dispose; only thumbs-up mode tracks player changes.
				SelbevioPlayerFrontend.PlayerStateDataChanged += OnPlayerStateDataChanged;
			} else {
				View.BanSongActivated += view_BanSongActivated;
				View.BanArtistActivated += view_BanArtistActivated;
				View.ThumbsDownActivated += view_ThumbsDownActivated;
			}

			auto_close_time = AUTO_CLOSE_SECONDS;

			InitializeAutoCloseEvents();
		}

		#region Properties

		/// <summary>
		/// Seconds left on the current countdown, clamped at zero. For example, auto_close_time 5
		/// with 3.2 s elapsed gives 1.8, and 6 s elapsed gives 0 rather than -1.
		/// </summary>
		float RemainingSeconds
		{
			get {
				TimeSpan elapsedTime = DateTime.Now - auto_close_start_time;
				double time = elapsedTime.TotalSeconds;
				float remaining = (float)Math.Max(auto_close_time - time, 0);
				return remaining;
			}
		}

		#endregion

		#region Overrides

		public override void Dispose()
		{
			if (is_thumbs_up) {
				View.FavoriteActivated -= view_FavoriteActivated;

				if (show_download_option) {
					View.DownloadActivated -= view_DownloadActivated;
				}

				View.ThumbsUpActivated -= view_ThumbsUpActivated;

				SelbevioPlayerFrontend.PlayerStateDataChanged -= OnPlayerStateDataChanged;
			} else {
				View.BanSongActivated -= view_BanSongActivated;
				View.BanArtistActivated -= view_BanArtistActivated;
				View.ThumbsDownActivated -= view_ThumbsDownActivated;
			}

			// Cancels the pending close so it does not fire after disposal.
			if (auto_close_future != null) {
				auto_close_future.Cancel();
				auto_close_future = null;
			}

			base.Dispose();
		}

		#endregion

		#region View Event Handlers

		void view_FavoriteActivated(object sender, EventArgs args)
		{
			if (View != null) {
				View.FavoriteActivated -= view_FavoriteActivated;
			}

			// The track's Source is loaded asynchronously, so the presenter may already be
			// disposed when the callback runs.
			Session.ObjectModels.Get<Source>(track_key, delegate(Source source) {
				if (!Disposed) {
					AddToFavorites(source);
					is_favorited = true;

					// If a download is still on offer, one extra second is added; otherwise the
					// timer keeps only its remaining time. For example, 3 s left with no download
					// yet gives a 4 s timer.
					float delayAdjustment = (show_download_option && !is_downloaded)
						? ACTION_CLOSE_LONG_DELAY
						: ACTION_CLOSE_NO_DELAY;
					ActionAutoClose(delayAdjustment);
				}
			}, ObjectModelLoadBehavior.PreferCache);
		}

		void view_DownloadActivated(object sender, EventArgs args)
		{
			if (View != null) {
				View.DownloadActivated -= view_DownloadActivated;
			}

			Session.ObjectModels.Get<Source>(track_key, delegate(Source source) {
				if (!Disposed) {
					DownloadSource(source);
					is_downloaded = true;

					float delayAdjustment = is_favorited ? ACTION_CLOSE_NO_DELAY : ACTION_CLOSE_LONG_DELAY;
					ActionAutoClose(delayAdjustment);
				}
			}, ObjectModelLoadBehavior.PreferCache);
		}

		void view_ThumbsUpActivated(object sender, EventArgs args)
		{
			if (View != null) {
				View.ThumbsUpActivated -= view_ThumbsUpActivated;
			}

			// Undoing a thumbs up goes through the same path as undoing a thumbs down.
			UndoVote();
		}

		void view_BanSongActivated(object sender, EventArgs args)
		{
			if (View != null) {
				View.BanSongActivated -= view_BanSongActivated;
			}

			BanItem(track_key);

			float delayAdjustment = ACTION_CLOSE_SHORT_DELAY;
			ActionAutoClose(delayAdjustment);
		}

		void view_BanArtistActivated(object sender, EventArgs args)
		{
			if (View != null) {
				View.BanArtistActivated -= view_BanArtistActivated;
			}

			BanItem(artist_key);

			float delayAdjustment = ACTION_CLOSE_SHORT_DELAY;
			ActionAutoClose(delayAdjustment);
		}

		/// <summary>
		/// Extends the countdown rather than restarting it. For example, 2.5 s left plus 0.5 s
		/// after a ban gives a new 3 s timer. The old future is cancelled first so only one close
		/// stays pending.
		/// </summary>
		void ActionAutoClose(float delayAdjustment)
		{
			// This must be read before InitializeAutoCloseEvents resets auto_close_start_time.
			auto_close_time = RemainingSeconds + delayAdjustment;

			if (auto_close_future != null) {
				auto_close_future.Cancel();
			}

			InitializeAutoCloseEvents();
		}

		void view_ThumbsDownActivated(object sender, EventArgs args)
		{
			if (View != null) {
				View.ThumbsDownActivated -= view_ThumbsDownActivated;
			}

			UndoVote();
		}

		#endregion

		#region Utilities

		void AddToFavorites(Source source)
		{
			if (source == null) { return; }

			// Ensure the metrics use the same originatingUI regardless of entry point
			AddToFavoritesCommand command = new AddToFavoritesCommand(source, METRICS_ORIGINATING_UI);
			command.Execute();
		}

		void DownloadSource(Source source)
		{
			if (source == null) { return; }

			// Ensure the metrics use the same originatingUI regardless of entry point
			DownloadToMobileCommand command = new DownloadToMobileCommand(source, METRICS_ORIGINATING_UI);
			command.Execute();
		}

		/// <summary>
		/// Sends a Skip vote for this track on the current station, then closes on the remaining
		/// time. The close still happens if the track or station is missing.
		/// </summary>
		void UndoVote()
		{
			Session.ObjectModels.Get<Track>(track_key, delegate(Track track) {
				if (!Disposed) {
					Station station = SelbevioPlayerFrontend.CurrentSource as Station;
					if (track != null && station != null) {
						// We can't rely on the PlayerController's CurrentPlaybackKey due to
						// the ability to launch a vote from Recent Tracks.
						PlaybackKey playback_key = new PlaybackKey(track_key, station.ObjectKey, 0);

						// The undo is sent as a Skip vote.
						StationVote vote = StationVote.Skip;

						StationVoteCommand command = new StationVoteCommand(station, track, playback_key, vote,
							METRICS_ORIGINATING_UI);
						command.Execute();
					}

					float delayAdjustment = ACTION_CLOSE_NO_DELAY;
					ActionAutoClose(delayAdjustment);
				}
			}, ObjectModelLoadBehavior.PreferCache);
		}

		void InitializeAutoCloseEvents()
		{
			auto_close_future = Future.ScheduleOnce(TimeSpan.FromSeconds(auto_close_time),
				delegate {
					OnAutoCloseTimerFired();
				}
			);

			// RemainingSeconds measures elapsed time from this moment.
			auto_close_start_time = DateTime.Now;
		}

		void OnAutoCloseTimerFired()
		{
			if (Disposed) { return; }

			View.Close();
		}

		void OnPlayerStateDataChanged(object sender, EventArgs e)
		{
			if (Disposed) { return; }

			Track currentTrack = SelbevioPlayerFrontend.CurrentTrack;
			// A null current track counts as a change, so when no track is current the popup also
			// closes.
			bool isDifferentTrack = currentTrack == null || currentTrack.ObjectKey != track_key;

			if (isDifferentTrack) {
				View.Close();
			}
		}

		/// <summary>
		/// Bans a track or artist key on the current station and does nothing if the current source
		/// is not a Station. The result is only logged, and closing does not wait for it.
		/// </summary>
		void BanItem(ObjectKey itemKey)
		{
			Station station = SelbevioPlayerFrontend.CurrentSource as Station;
			if (station == null) { return; }

			ObjectKey stationKey = station.ObjectKey;

			SelbevioServices.WebService.BanItemOnStation(response => {
				// Success needs both a successful response and a true result.
				bool success = response.Success && response.Result;
				string message = success
					? "Successfully banned {0} from {1}"
					: "Failed to ban {0} from {1}";
				Log.Info(TAG, message, itemKey, stationKey);
			}, stationKey, itemKey);
		}

		#endregion
	} // class StationTuningPresenter
} // namespace Syroza.Selbevio.UI.Presenters
