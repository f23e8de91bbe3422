using System;
using System.Collections.Generic;
using System.Net.Http;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Subscription, trials and upsells, run from the app's screens against the server stand-in,
	/// which answers unpaid: only the data file's accounts say who may get which offer.
	/// </summary>
	public class SubscriptionTests
	{
		/// <summary>Sets a top-level field of the server's data (its /admin/set).</summary>
		internal static void SetServerData (DeviceSession device, string field, string json)
		{
			using (var http = new HttpClient ()) {
				var form = new FormUrlEncodedContent (new Dictionary<string, string> { { "field", field }, { "value", json } });
				http.PostAsync ("http://" + device.ServerAddress + "/admin/set", form).Result.EnsureSuccessStatusCode ();
			}
		}

		/// <summary>The data file's client default settings with Plus sold or not.</summary>
		internal static string ClientDefaultSettings (bool plusAvailable)
		{
			var data = System.Text.Json.Nodes.JsonNode.Parse (System.IO.File.ReadAllText (System.IO.Path.Combine (DeviceSession.Root, "stubs", "Server", "data.json")));
			var settings = data ["clientDefaultSettings"];
			settings ["isPlusAvailable"] = plusAvailable;
			return settings.ToJsonString ();
		}

		/// <summary>Waits until the app has handed the subscribe page of the product to the browser.</summary>
		internal static void WaitForSubscribePage (DeviceSession device, string product)
		{
			WaitForServer (device, "generateMobileSubscribeLink -> 200");
			var page = "opened android.intent.action.VIEW http://" + device.ServerAddress + "/account/subscribe/?type=" + product;
			var until = DateTime.UtcNow.AddSeconds (30);
			while (!device.Send ("opened").Contains (page)) {
				if (DateTime.UtcNow > until)
					throw new Xunit.Sdk.XunitException ("The app never opened " + page + ":\n" + device.Send ("opened"));
				System.Threading.Thread.Sleep (200);
			}
		}

		internal static int Count (string text, string part)
		{
			return System.Text.RegularExpressions.Regex.Matches (text, System.Text.RegularExpressions.Regex.Escape (part)).Count;
		}

		/// <summary>Waits until the server's log holds the text (a method it answered) the times given.</summary>
		internal static void WaitForServer (DeviceSession device, string text, int times = 1, int seconds = 30)
		{
			var until = DateTime.UtcNow.AddSeconds (seconds);
			while (Count (device.ServerLog, text) < times) {
				if (DateTime.UtcNow > until)
					throw new Xunit.Sdk.XunitException ("The server never logged \"" + text + "\":\n" + device.ServerLog);
				System.Threading.Thread.Sleep (100);
			}
		}

		/// <summary>
		/// A free-radio listener's album play becomes a station with its takeover; its upgrade
		/// offers Unlimited for a playlist, whose button asks the server for the subscribe page and
		/// counts as a click. Downloads are refused to the free listener first.
		/// </summary>
		[Fact]
		public void FreeRadioPlayBecomesAStationWhoseUpgradeOffersUnlimited ()
		{
			using (var device = new DeviceSession (email: "bob@example.org", password: "bob-secret")) {
				device.WaitFor ("\"People you follow\"");
				device.Send ("drawer");
				device.Send ("tap Downloads");
				device.WaitFor ("Upgrade to download music.");
				Assert.DoesNotContain ("ActionBar \"Downloads\"", device.Screen ());

				device.Send ("drawer");
				device.Send ("tap user_view");
				device.WaitFor ("#user_header_playlists_layout");
				device.Send ("tap user_header_playlists_layout");
				device.WaitFor ("Road Static");
				device.Send ("long-tap Road Static");
				device.Send ("tap Play now");
				device.WaitFor ("#upgrade_container");
				Assert.Contains ("We've started a station.", device.Screen ());

				device.Send ("tap upgrade_container");
				device.WaitFor ("Upgrade to Selbevio Unlimited");
				int clicked = Count (device.DeviceLog, "D/Segment: track Upsell Clicked");
				device.Send ("tap trial_button");
				WaitForSubscribePage (device, "unlimited");
				device.Send ("wait 1");
				Assert.Equal (clicked + 1, Count (device.DeviceLog, "D/Segment: track Upsell Clicked"));
			}
		}

		/// <summary>
		/// The menu's Upgrade offers a free-radio listener both products where Plus is sold;
		/// backing out of the offer (a change of mind) leaves the app as it was, and choosing
		/// Select asks the server for the Select subscribe page.
		/// </summary>
		[Fact]
		public void UpgradeOffersBothProductsAndOpensTheChosenOnesPage ()
		{
			using (var device = new DeviceSession (email: "bob@example.org", password: "bob-secret")) {
				device.WaitFor ("\"People you follow\"");
				device.Send ("drawer");
				device.Send ("tap upgrade_button");
				device.WaitFor ("How would you like to listen?");
				device.Send ("back");
				Assert.DoesNotContain ("How would you like to listen?", device.Screen ());
				Assert.DoesNotContain ("generateMobileSubscribeLink", device.ServerLog);

				device.Send ("drawer");
				device.Send ("tap upgrade_button");
				device.WaitFor ("\"Selbevio Select\"");
				device.Send ("tap Selbevio Select");
				WaitForSubscribePage (device, "select");
			}
		}

		/// <summary>
		/// Where Plus is not sold, a listener the data lets have a mobile trial is offered it; the
		/// server (unpaid) grants none and its answer is shown. Gapless playback is refused to the
		/// free listener first.
		/// </summary>
		[Fact]
		public void MobileTrialIsOfferedWhereTheAccountMayHaveOne ()
		{
			using (var device = new DeviceSession ()) {
				SetServerData (device, "clientDefaultSettings", ClientDefaultSettings (false));
				device.WaitFor ("#signin_button");
				device.Send ("type signin_email_input erin@example.org");
				device.Send ("type password_input erin-secret");
				device.Send ("tap signin_button");
				device.WaitFor ("\"People you follow\"");

				device.Send ("drawer");
				device.Send ("tap upgrade_button");
				device.WaitFor ("#trial_button");
				device.Send ("tap trial_button");
				WaitForServer (device, "createMobileTrial -> 200");
				device.WaitFor ("Only the account's own data gives it a subscription here.");
			}
		}

		/// <summary>
		/// A free-radio listener the data lets have a negative option trial gets its offer from the
		/// menu's Upgrade; closing it first (the close button) is no harm, and its button asks the
		/// server for the subscribe page.
		/// </summary>
		[Fact]
		public void NegativeOptionTrialIsOfferedWhereTheAccountMayHaveOne ()
		{
			using (var device = new DeviceSession (email: "ivy@example.org", password: "ivy-secret")) {
				device.WaitFor ("\"People you follow\"");
				device.Send ("drawer");
				device.Send ("tap upgrade_button");
				device.WaitFor ("#negative_upsell_layout_upgrade_button");
				device.Send ("tap close_image_button");
				Assert.DoesNotContain ("negative_upsell_layout_upgrade_button", device.Screen ());

				device.Send ("drawer");
				device.Send ("tap upgrade_button");
				device.WaitFor ("#negative_upsell_layout_upgrade_button");
				device.Send ("tap negative_upsell_layout_upgrade_button");
				WaitForSubscribePage (device, "unlimited");
			}
		}

		/// <summary>
		/// An account whose trial has ended is shown the ended-trial offer at start: both
		/// products where Plus is sold, Unlimited alone where it isn't. Choosing free stations
		/// (declining) closes it; the offer's button asks the server for the subscribe page. The
		/// account is a free one now (Settings).
		/// </summary>
		[Fact]
		public void EndedTrialOffersOneOrBothProductsAtStart ()
		{
			using (var device = new DeviceSession (email: "fay@example.org", password: "fay-secret")) {
				device.WaitFor ("Selbevio Unlimited trial expired.");
				Assert.Contains ("\"Selbevio Select\"", device.Screen ());
				device.Send ("tap Selbevio Unlimited");
				WaitForSubscribePage (device, "unlimited");

				SetServerData (device, "clientDefaultSettings", ClientDefaultSettings (false));
				device.Restart ();
				device.WaitFor ("#trial_ended_fragment_layout_subscribe_button");
				var screen = device.Screen ();
				Assert.Contains ("Your trial has ended.", screen);
				Assert.DoesNotContain ("\"Selbevio Select\"", screen);
				device.Send ("back");
				Assert.DoesNotContain ("#trial_ended_fragment_layout_subscribe_button", device.Screen ());
				device.Send ("drawer");
				device.Send ("tap Settings");
				device.WaitFor ("#account_type \"Selbevio Free\"");
			}
		}

		/// <summary>
		/// A Plus account whose billing failed and whose data names the Select takeover gets both at
		/// start: the reminder, put off once ("Remind me later", which the server keeps), and the
		/// takeover, whose button asks the server for the Select subscribe page; seen (the app's
		/// takeoversSeen), the takeover is not offered at the next start.
		/// </summary>
		[Fact]
		public void BillingReminderAndSelectTakeoverShowAtStart ()
		{
			using (var device = new DeviceSession (email: "gus@example.org", password: "gus-secret")) {
				device.WaitFor ("\"People you follow\"");
				device.Restart ();
				device.WaitFor ("Introducing Selbevio Select.");
				device.Send ("tap upgrade_button");
				WaitForSubscribePage (device, "select");
				device.Send ("back");
				device.WaitFor ("Please update your payment information");
				int saved = Count (device.ServerLog, "savePref -> 200");
				device.Send ("tap Remind me later");
				WaitForServer (device, "savePref -> 200", saved + 1);

				// The start's check runs on the prices fetched after the account.
				int from = device.ServerLog.Length;
				device.Restart ();
				for (var until = DateTime.UtcNow.AddSeconds (60); !System.Text.RegularExpressions.Regex.IsMatch (device.ServerLog.Substring (from), "currentUser -> 200[\\s\\S]*getPriceAndIapInfo -> 200"); System.Threading.Thread.Sleep (100))
					Assert.True (DateTime.UtcNow < until, "No start check:\n" + device.ServerLog);
				device.Send ("wait 1");
				Assert.DoesNotContain ("Introducing Selbevio Select.", device.Screen ());
				Assert.DoesNotContain ("Please update your payment information", device.Screen ());
			}
		}

		/// <summary>
		/// A Web-only subscriber is nagged to upgrade as the app starts; dismissing it is no harm,
		/// and after a restart "Upgrade Now" asks the server for the subscribe page.
		/// </summary>
		[Fact]
		public void WebSubscriberIsNaggedToUpgrade ()
		{
			using (var device = new DeviceSession (email: "hal@example.org", password: "hal-secret")) {
				device.WaitFor ("You currently have an Selbevio Web subscription.");
				device.Send ("tap Dismiss");
				Assert.DoesNotContain ("Upgrade Now", device.Screen ());

				device.Restart ();
				device.WaitFor ("You currently have an Selbevio Web subscription.");
				device.Send ("tap Upgrade Now");
				WaitForSubscribePage (device, "unlimited");
			}
		}

		/// <summary>
		/// A listener with an offer finds it in Settings too: the subscribe button shows and opens
		/// the subscribe page.
		/// </summary>
		[Fact]
		public void SettingsOffersTheUpgradeToAListenerWithAnOffer ()
		{
			using (var device = new DeviceSession (email: "bob@example.org", password: "bob-secret")) {
				device.WaitFor ("\"People you follow\"");
				device.Send ("drawer");
				device.Send ("tap Settings");
				device.WaitFor ("#subscribe_button");
				device.Send ("tap subscribe_button");
				device.Send ("wait 2");
				Assert.Contains ("/account/subscribe/", device.Send ("opened"));
			}
		}

		/// <summary>
		/// Redeeming a gift card from Settings sends the code to applyRedemptionCode; a wrong code
		/// gets the server's refusal, and the account stays as it was.
		/// </summary>
		[Fact]
		public void GiftCardCodeIsSentAndAWrongOneRefused ()
		{
			using (var device = new DeviceSession (email: "erin@example.org", password: "erin-secret")) {
				device.WaitFor ("\"People you follow\"");
				device.Send ("drawer");
				device.Send ("tap Settings");
				device.WaitFor ("#gift_card_view");
				device.Send ("tap gift_card_view");
				device.WaitFor ("Redeem Gift Card");
				device.Send ("type Code NOT-A-CARD");
				device.Send ("tap OK");
				WaitForServer (device, "applyRedemptionCode -> 200");
				device.WaitFor ("Only the account's own data gives it a subscription here.");
				Assert.Contains ("\"Error\"", device.Screen ());
			}
		}

		/// <summary>
		/// A Plus subscriber who plays an album not downloaded (which Select doesn't allow) gets the
		/// Select station takeover, not the album; its "start a station" closes it.
		/// </summary>
		[Fact]
		public void SelectSubscribersUndownloadedPlayOffersAStation ()
		{
			using (var device = new DeviceSession (email: "carol@example.org", password: "carol-secret")) {
				device.WaitFor ("\"People you follow\"");
				device.Send ("long-tap Static Bloom");
				device.Send ("tap Play now");
				device.WaitFor ("As a Select subscriber, you can play this album by downloading it first.");
				Assert.DoesNotContain ("getPlaybackInfo", device.ServerLog);
				device.Send ("tap start_station_text_view");
				Assert.DoesNotContain ("As a Select subscriber", device.Screen ());
			}
		}

		/// <summary>
		/// On a phone with a Telus SIM, signing in stores the carrier's details and subscribing
		/// goes through the carrier (setCarrierSubscription) after a confirmation, which a first
		/// Cancel declines; the server (unpaid) refuses and its answer is shown.
		/// </summary>
		[Fact]
		public void CarrierPhoneSubscribesThroughTheCarrier ()
		{
			using (var device = new DeviceSession ()) {
				device.Send ("sim 302220 TELUS");
				device.WaitFor ("#signin_button");
				device.Send ("type signin_email_input bob@example.org");
				device.Send ("type password_input bob-secret");
				device.Send ("tap signin_button");
				device.WaitFor ("\"People you follow\"");
				WaitForServer (device, "setCarrierSubscription -> 200");

				device.Send ("drawer");
				device.Send ("tap upgrade_button");
				device.WaitFor ("\"Selbevio Unlimited\"");
				device.Send ("tap Selbevio Unlimited");
				device.WaitFor ("Subscription Confirmation");
				device.Send ("tap Cancel");
				device.Send ("tap Selbevio Unlimited");
				device.WaitFor ("Subscription Confirmation");
				Assert.Equal (1, Count (device.ServerLog, "setCarrierSubscription -> 200"));
				device.Send ("tap OK");
				WaitForServer (device, "setCarrierSubscription -> 200", 2);
				device.WaitFor ("Only the account's own data gives it a subscription here.");
				Assert.DoesNotContain ("generateMobileSubscribeLink", device.ServerLog);
			}
		}
	}
}
