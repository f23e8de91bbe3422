/*
 * Presents the upsell screen for the "plus" pricing tier, filling its copy with the monthly price
 * and the download limit, and starts a subscription when the user chooses to upgrade. The copy
 * depends on whether the current user's mobile takeover is the negative-option one; that version
 * adds a free-trial length from the user's subscription timeline. Opening the screen records the
 * takeover as seen when preferences say it has not been. Both buttons close the screen.
 */
using System;
using Syroza.Selbevio.UI.Views;
using Vernacular;
using Syroza.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Hyena;
using Util;

using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.UI.Presenters
{
	public class SelbevioSelectTakeoverPresenter : Presenter<ISelbevioSelectTakeoverView>
	{
		const string TAG = "SelbevioSelectTakeoverPresenter";
		
		public SelbevioSelectTakeoverPresenter (ISelbevioSelectTakeoverView view) : base(view)
		{
			View.DismissTakeoverActivated += view_DismissTakeoverActivated;
			View.UpgradeActivated += view_UpgradeActivated;
			
			// The price stays empty when no "plus" pricing entry exists, so the copy shows no
			// amount.
			string price = String.Empty;
			if (Session.PricingInfo != null && Session.PricingInfo.ContainsKey("plus"))
			{
				// Android uses StandardPrice; every other device type uses Price.
				price = Session.DeviceType == SelbevioDeviceType.Android ? Session.PricingInfo["plus"].StandardPrice :
				                                                        Session.PricingInfo["plus"].Price;
			}
			
			// Without a current user, the no-trial copy is used.
			if (Session.CurrentUser != null && Session.CurrentUser.MobileTakeover == Session.SelbevioSelectNegativeOptionMobileTakeover)
			{
				SetupCopyWith30dayOption(price, Session.SelectDownloadLimits);
			} else
			{
				SetupCopyWithout30dayOption(price, Session.SelectDownloadLimits);
			}
	      
			View.SetButtonText(Catalog.GetString ("Upgrade to [product_name] Select"));
			
			// Updates only while the preference says the takeover is unseen, so later openings
			// skip the call once it is recorded.
			if (Session.CurrentUser != null && Session.CurrentUser.UserPrefs != null && !Session.CurrentUser.UserPrefs.HasSeenMobileTakeover)
			{
				Session.UpdateTakeoversSeen(Session.CurrentUser.MobileTakeover);
			}
		}
		
		private void SetupCopyWithout30dayOption(string price, int numberOfDownloads)
		{
			var numberOfDownloadsFormatted = SelbevioCatalog.GetFormattedNumber(numberOfDownloads);
			
			View.SetHeaderText(Catalog.GetString ("Introducing [product_name] Select."),
			                   Catalog.Format(Catalog.GetString("Enhanced stations and your choice of songs to play anytime. Only {0}/month.", "{0} is a price"), price));
			View.SetStationsText(Catalog.GetString("No ads or skip limits."), Catalog.GetString ("Listen to endless stations without interruptions on mobile."));
			View.SetDownloadsText(Catalog.Format(Catalog.GetString ("{0} downloads.", "{0} is the number of downloads"), numberOfDownloadsFormatted),
			                      Catalog.Format(Catalog.GetString ("Keep {0} songs to play anywhere, even offline.", "{0} is the number of downloads"), numberOfDownloadsFormatted));
			View.SetAudioQualityText(Catalog.GetString ("Higher quality audio."), Catalog.GetString ("Listen at pristine 320 kbps."));
		}
		
		/// <summary>
		/// Same copy as the no-trial version except the header, which names the trial days as well
		/// as the price.
		/// </summary>
		private void SetupCopyWith30dayOption(string price, int numberOfDownloads)
		{
			EligibleTrialInformation trialInformation = GetTrialInformation();
			// Falls back to 0 when no information exists or the length is not positive. For
			// example, TrialLength 14 gives "14 days free, then {price}/month", while -3 gives "0
			// days free".
			int trialLength = (trialInformation != null && trialInformation.TrialLength > 0) ? trialInformation.TrialLength : 0;
			
			var numberOfDownloadsFormatted = SelbevioCatalog.GetFormattedNumber(numberOfDownloads);
			View.SetHeaderText(Catalog.GetString ("Introducing [product_name] Select."),
			                   Catalog.Format(Catalog.GetString("Enhanced stations and your choice of songs to play anytime. {0} days free, then {1}/month.", "{0} is a number of days. {1} is a price."), trialLength, price));
			View.SetStationsText(Catalog.GetString("No ads or skip limits."), Catalog.GetString ("Listen to endless stations without interruptions on mobile."));
			View.SetDownloadsText(Catalog.Format(Catalog.GetString ("{0} downloads.", "{0} is the number of downloads"), numberOfDownloadsFormatted),
			                      Catalog.Format(Catalog.GetString ("Keep {0} songs to play anywhere, even offline.", "{0} is the number of downloads"), numberOfDownloadsFormatted));
			View.SetAudioQualityText(Catalog.GetString ("Higher quality audio."), Catalog.GetString ("Listen at pristine 320 kbps."));
		}
		
		public override void Dispose ()
		{
			View.DismissTakeoverActivated -= view_DismissTakeoverActivated;
			View.UpgradeActivated -= view_UpgradeActivated;
			base.Dispose ();
		}
		
		private void view_DismissTakeoverActivated(object sender, EventArgs e)
		{
			View.Close();
		}
		
		private void view_UpgradeActivated(object sender, EventArgs e)
		{
			// Upgrading needs the same "plus" pricing entry; without it an error is logged and the
			// screen stays open.
			if (Session.PricingInfo == null || !Session.PricingInfo.ContainsKey("plus"))
			{
				Log.Error(TAG, "UpgradeActivated called but no plus pricing info");
				return;
			}
			// The completion callback is empty and the screen closes at once, without waiting for
			// the subscription result.
			SubscriptionHelper.Subscribe (delegate {}, Session.PricingInfo["plus"]);
			View.Close();
		}
		
		/// <summary>
		/// Walks from the current user to the future subscription timeline; a missing user or
		/// timeline gives null.
		/// </summary>
		private EligibleTrialInformation GetTrialInformation()
		{
			if (Session.CurrentUser != null)
			{
				FutureSubscriptionTimeline fst = Session.CurrentUser.FutureSubscriptionTimeline;
				if (fst != null)
				{
					return fst.GetSelectNegativeOptionTrialInformation();
				}
			}
			
			return null;
		}
	}
}
