/*
 * Adapts the shared player screen for the car. For sources that need station-style metadata, it
 * shows the track as "track - artist" and the source as "name Station"; other sources use the base
 * layout. Scrubbing is always disabled, and ad events do nothing except on live radio streams.
 */
using System;

using Syroza.Selbevio.Player;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters {
	
	public class AutomotivePlayerPresenter : PlayerPresenter {

		public AutomotivePlayerPresenter (IPlayerView view, bool supportsStationCatalog = false) : base (view, supportsStationCatalog, false) {
		}

		/// <summary>
		/// Example: track "Song" by "Band" on a station source named "Rock" shows "Song - Band" as
		/// the track line and "Rock Station" as the artist line, keeping the album name and images.
		/// Other cases fall back to the base display.
		/// </summary>
		protected override void UpdatePlayerTrack ()
		{
			var current_track = SelbevioPlayerFrontend.CurrentTrack;
			var current_source = SelbevioPlayerFrontend.CurrentSource;
			bool stationPlayer = current_source != null ?
				current_source.ShouldReformatStationPlayerMetadata() :
				false;

			if (current_source != null && current_track != null && stationPlayer) {

				var trackName = Vernacular.Catalog.Format("{0} - {1}", current_track.Name, current_track.ArtistName);
				var artistName = Vernacular.Catalog.Format("{0} Station", current_source.Name);

				var trackInfo = new TrackInfo {
					TrackName = trackName,
					ArtistName = artistName,
					AlbumName = current_track.AlbumName,
					IconUri = current_track.IconUri,
					BackgroundImageUrlString = current_track.BackgroundImageUrlString,
				};

				View.SetTrackInfo (trackInfo);
			} else
				base.UpdatePlayerTrack ();
		}

		/// <summary>
		/// Scrubbing is disabled after the base update runs, so that whatever the base enabled is
		/// overridden.
		/// </summary>
		protected override void UpdateSubscriptionInfo ()
		{
			base.UpdateSubscriptionInfo ();

			// Disable AutomotivePlayerPresenter scrubbing
			View.SetScrubbingEnabled(false);
		}

		/// <summary>
		/// Only live radio streams react to an ad starting, by switching to the unknown live-stream
		/// state; ad end and ad change are ignored.
		/// </summary>
		protected override void adplayer_AdsStarted (object sender, EventArgs args)
		{
			if (SelbevioPlayerFrontend.CurrentSource is LiveRadioStream) {
				SetUnknownLiveStreamState ();
			}
		}

		protected override void adplayer_AdsFinished (object sender, EventArgs args)
		{
		}

		protected override void adplayer_CurrentAdChanged (object sender, EventArgs args)
		{
		}
	}
}
