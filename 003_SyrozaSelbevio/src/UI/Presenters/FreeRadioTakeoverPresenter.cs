/*
 * Shows an upgrade prompt for a source that free radio has taken over, and starts a tracked
 * subscription when the user chooses to upgrade. The constructor hooks the view's upgrade event
 * and starts a cache-preferring load of the source. That load fills the view's image and messages
 * and stores the source type, which the upgrade handler later turns into a tracking location.
 */
using System;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Local;

namespace Syroza.Selbevio.UI.Presenters
{
	public class FreeRadioTakeoverPresenter : Presenter<IFreeRadioTakeoverView>
	{
		private const string TAG = "FreeRadioTakeoverPresenter";
		ObjectType source_type;

		public FreeRadioTakeoverPresenter(IFreeRadioTakeoverView view, ObjectKey key) : base (view, null)
		{
			View.UpgradeActivated += ViewUpgradeActivated;
			LoadTakeoverSource (key);

			// Set as soon as the presenter is built, whether or not the source ever loads.
			Session.HasSeenFreeRadioStationTakeoverMessage = true;
		}

		public override void Dispose ()
		{
			View.UpgradeActivated -= ViewUpgradeActivated;
			base.Dispose ();
		}

		public void ViewUpgradeActivated (object sender, EventArgs e)
		{
			string trackingLocation = string.Empty;

			// Any type other than album, playlist or track leaves the tracking location empty.
			// That includes the case where the source has not loaded yet.
			switch (source_type) {
			case ObjectType.Album:
			case ObjectType.Playlist:
				trackingLocation = source_type == ObjectType.Playlist ? "play_playlist" : "play_album";
				break;
			case ObjectType.Track:
				trackingLocation = "play_song";
				break;
			}

			SubscriptionHelper.TrackedSubscribe (sender, e, trackingLocation, false);
		}

		void LoadTakeoverSource (ObjectKey key)
		{
			if (key != ObjectKey.Empty){
				Session.ObjectModels.Get<Source> (key, source => {
					// The load can finish after the presenter is disposed, so the callback drops a
					// late or null result.
					if (Disposed || source == null) {
						return;
					}

					source_type = source.Type;
					View.SetImageUri (source.IconUri);
					View.SetTakeoverMessage (source.GetTakeoverMessage ());
					View.SetUpgradePrimaryMessage (SelbevioCatalog.FreeRadioTakeoverPrimaryText);
					View.SetUpgradeSecondaryMessage (source.GetTakeoverSecondaryMessage ());
				}, ObjectModelLoadBehavior.PreferCache);
			}
		}
	}
}
