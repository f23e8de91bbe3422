/*
 * Takes a source off the device's offline storage unless the user is a Plus subscriber. Plus
 * subscribers get a dialog explaining that downloads cannot be removed, with Upgrade and "Got it"
 * buttons, and the command reports false at once. Other users go through SetAvailableOffline with
 * false, followed by a metrics event. If a Plus user upgrades from the dialog and the subscription
 * succeeds, the removal runs then.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.Util;
using Syroza.Selbevio.Local.Sync;

namespace Syroza.Selbevio.Commands
{
    public class RemoveFromMobileCommand : SourceCommand
    {
        public RemoveFromMobileCommand (Source source, string originatingUI, Action<bool> callback = null)
			: base (source, originatingUI, callback)
		{ }
		
		public override void Execute ()
		{
			if (Session.CurrentUser == null) {
				return;
			}

			if (Session.CurrentUser.IsPlusSubscriber) {
				DialogManager.Show(string.Empty, Vernacular.Catalog.GetString("Downloads cannot be removed. New downloads automatically " +
												   "replace older ones. Upgrade to [product_name] Unlimited for more options."), 
					GetSelectDownloadMessageButtons(source));

				// false is reported while the dialog is still open; a removal after a successful
				// upgrade reports again through the SetAvailableOffline delegate, so the callback
				// can run twice.
				if (CommandCallback != null) {
					CommandCallback (false);
				}
			} else {
				SetAvailableOffline ();
				// Metrics are sent only on the removal path, after the removal has been started.
				SendSourceActionMetrics (SegmentIOEventType.RemoveFromMobileClicked);
			}
		}

		private void SetAvailableOffline ()
		{
			// The result goes to CommandCallback first; a failure also shows an error toast.
			Session.CurrentUser.Collection.SetAvailableOffline (source, false, delegate(bool result) {
				if (CommandCallback != null) {
					CommandCallback (result);
				}
				
				if (!result) {
					DialogManager.ShowToast (ToastType.Error, Vernacular.Catalog.GetString ("Error removing from mobile"), true);
				}
			});
		}

		/// <summary>
		/// Does nothing unless pricing has an "unlimited" entry; the removal follows only when the
		/// subscription reports success.
		/// </summary>
		private void UpgradeActivated (object sender, EventArgs args)
		{
			if (Session.PricingInfo != null && Session.PricingInfo.ContainsKey ("unlimited")) {
				SubscriptionHelper.Subscribe ((bool success) => {
					if (success) {
						SetAvailableOffline ();
					}
				}, Session.PricingInfo ["unlimited"]);
			}
		}
		
		/// <summary>
		/// The Neutral button starts the upgrade flow in UpgradeActivated; the Positive button only
		/// closes the dialog.
		/// </summary>
		private Dictionary<DialogButtonType, DialogButtonAttributes> GetSelectDownloadMessageButtons (Source source)
		{
			Dictionary<DialogButtonType, DialogButtonAttributes> buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>() {
				{
					DialogButtonType.Neutral, new DialogButtonAttributes() {
						Title = Vernacular.Catalog.GetString ("Upgrade"), 
						Activated = UpgradeActivated
					}
				}, {
					DialogButtonType.Positive, new DialogButtonAttributes() {
						Title = Vernacular.Catalog.GetString ("Got it")
					}
				}
			};
			return buttons;
		}
    }
}
