/*
 * Asks the web service for a carrier-billed subscription and drives the dialogs and links around
 * subscribing. When Wi-Fi is connected and the dev server is not in use, the request is deferred.
 * Wi-Fi is switched off, the caller's details are stored in fields, and a connection-status
 * handler waits for a non-Wi-Fi network before sending. A 65-second timer restores Wi-Fi and
 * answers with an empty result if no such network appears.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Net.Wifi;
using Android.OS;
using Android.Telephony;

using Hyena;
using Hyena.Json;

using MobileCarrier.Subscription;

using Syroza.Selbevio;
using Syroza.Selbevio.MobileCarrier.Subscription;

using Selbevio.Android.UI;


using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.MobileCarrier;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;

using Vernacular;

namespace Selbevio.Android.MobileCarrier.Subscription
{
	/// <summary>
	/// Handles Syrafen carrier billing. The server must see the request arrive over the carrier
	/// network, so Wi-Fi is turned off until mobile data connects.
	/// </summary>
	public class AndroidSubscriptionHelper : BaseSubscriptionHelper, ISubscriptionHelper
	{
		Context context;
		/// <summary>
		/// Caller details saved by SetTelusCarrierSubscription, so the status handler can send the
		/// request later and reply to the original callback.
		/// </summary>
		SelbevioResultCallback<JsonObject> caller_subscription_callback;
		SubscriptionOperation caller_operation;
		SubscriptionProvider caller_subscription_provider;
		ICancelable connection_wait_timeout_future;
		/// <summary>
		/// Set while a web request is in flight and cleared when it answers or by the timeout.
		/// While it is set, new requests and status changes are ignored.
		/// </summary>
		bool is_subscribing = false;
		WifiManager wifi_manager;
		
		public AndroidSubscriptionHelper (Context context) : base()
		{
			this.context = context;
		}
		
		public override bool ShouldReferUserToWebsite
		{
			get
			{
				return true;
			}
		}
		
		public override void SetTelusCarrierSubscription (SelbevioResultCallback<JsonObject> callback, SubscriptionOperation operation)
		{
			if (is_subscribing)
			{
				return;
			}
			if (!Session.UseDevServer && Session.IsWifiConnectionAvailable)
			{
				caller_subscription_callback = callback;
				caller_operation = operation;
				caller_subscription_provider = SubscriptionProvider.Syrafen;
				wifi_manager = context.GetSystemService (Context.WifiService) as WifiManager;
				wifi_manager.SetWifiEnabled (false);
				Session.ConnectionStatusChanged += Session_ConnectionStatusChanged;
				// The timer callback runs on the main thread. It turns Wi-Fi back on, clears the
				// flag and reports an empty result to the original callback.
				connection_wait_timeout_future = Future.ScheduleOnce (new TimeSpan(0, 0, 65), () => {
					wifi_manager.SetWifiEnabled (true);
					is_subscribing = false;
					callback(new SelbevioResult<JsonObject>());
				}, ThreadAssist.ProxyToMain);
			}
			else
			{
				// With no Wi-Fi to switch off, or against the dev server, the request goes out at
				// once over whatever connection is up.
				SetCarrierSubscription (callback, SubscriptionProvider.Syrafen, operation);
			}
		}
		
		public override void ShowTelusGiftCardDialog()
		{
			EventHandler<DialogButtonEventArgs> handleRedeem =
		            delegate(object sender, DialogButtonEventArgs e) {
						var parameters = new Dictionary<string, string> () { { "show_redeem_dialog", "true" } };
						NavigationManager.Navigate(typeof(ISettingsView), parameters);
		            };
		
		    var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes> (2) {
		        {
		            DialogButtonType.Positive,
		            new DialogButtonAttributes {
		                Title = Catalog.GetString ("Redeem", null),
		                Activated = handleRedeem
		            }
		        }, {
		            DialogButtonType.Close,
		            new DialogButtonAttributes {
		                Title = Catalog.GetString ("Dismiss", null),
		                Activated = delegate {
							// Only Dismiss clears SuppressNagEvents; Redeem leaves it as it was
							// and opens settings with the redeem dialog requested.
							Session.SubscriptionMonitor.SuppressNagEvents = false;
		                }
		            }
		        }
		    };
		
		    DialogManager.Show (
		        Catalog.GetString ("Welcome to [product_name]", null),
		        Catalog.GetString ("You can redeem your gift card now.", null),
		        buttons,
		        true);
		}
		
		void Session_ConnectionStatusChanged (object sender, ConnectionStatusArgs e)
		{
			if (is_subscribing)
			{
				return;
			}
			// Acts only on the change where a network becomes available, not on every status
			// change, and then only when that network is not Wi-Fi.
			if (!e.PreviousStatus.HasFlag(ConnectionStatus.NetworkConnectionAvailable) && e.CurrentStatus.HasFlag(ConnectionStatus.NetworkConnectionAvailable))
			{
				if (!Session.IsWifiConnectionAvailable)
				{
					// We are switching from WIFI to carrier networks, so go through with setting the subscription
					SetCarrierSubscription (result => {
						// Cleanup runs when the server answers. Wi-Fi comes back, the timeout is
						// cancelled so it cannot send a second reply, and the handler detaches
						// before the caller gets the result.
						if (null != wifi_manager)
						{
							wifi_manager.SetWifiEnabled (true);
						}
						connection_wait_timeout_future.Cancel();
						Session.ConnectionStatusChanged -= Session_ConnectionStatusChanged;
						caller_subscription_callback(result);
					}, caller_subscription_provider, caller_operation);
				}
			}
		}
		
		void SetCarrierSubscription (SelbevioResultCallback<JsonObject> callback, SubscriptionProvider subscriptionProvider, SubscriptionOperation operation)
		{
			if (is_subscribing)
			{
				return;
			}
			// Set before the request and cleared in the service callback. A second call made while
			// waiting is dropped without its callback ever being called.
			is_subscribing = true;
			TelephonyManager telephonyManager = context.GetSystemService (Context.TelephonyService) as TelephonyManager;
						
			var parameters = new Dictionary<string, object> (6) { 
                { "carrier", subscriptionProvider },
                { "subType", SubscriptionType.Unlimited },
                { "deviceModel", Build.Model },
                { "deviceId", Session.DeviceId },
                { "deviceManufacturer", Build.Manufacturer },
                { "phoneNumber", telephonyManager.Line1Number }
            };
			SelbevioServices.WebService.SetCarrierSubscription (result => {
				is_subscribing = false;
				callback (result);
			}, operation, parameters);
		}
		
		public static void OnSubscriptionButtonActivated ()
		{
			DialogManager.ShowProgress (Catalog.GetString ("Loading...", null));
			OpenSubscriptionPage ();
		}
		
		public static void OpenSubscriptionPage ()
		{
			SelbevioServices.WebService.GetSubscriptionUrl (result => {
				// This also closes the progress dialog opened by OnSubscriptionButtonActivated. If
				// the result or its URL is null, an error dialog is shown instead.
				DialogManager.Cancel ();
				if (null != result && null != result.Result)
				{
					NavigationManager.NavigateToExternalUri (result.Result);
				}
				else
				{
					DialogManager.Show (Catalog.GetString ("Error", null),
				                        Catalog.GetString ("An error occurred, please try again.", null),
				                        true);
				}
			}, "unlimited");
		}
		
		#region ISubscriptionHelper implementation
		void ISubscriptionHelper.CheckSubscription (Action OnSubscriptionButtonActivated)
		{
			// The parameter shadows the static OnSubscriptionButtonActivated method, so the
			// caller's action is what gets passed to the base, not that method.
			base.CheckSubscription(OnSubscriptionButtonActivated);
		}
		
		#endregion
	}
}
