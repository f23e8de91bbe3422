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

		/// <summary>Waits until the server's log holds the text (a method it answered).</summary>
		internal static void WaitForServer (DeviceSession device, string text, int seconds = 30)
		{
			var until = DateTime.UtcNow.AddSeconds (seconds);
			while (!device.ServerLog.Contains (text)) {
				if (DateTime.UtcNow > until)
					throw new Xunit.Sdk.XunitException ("The server never logged \"" + text + "\":\n" + device.ServerLog);
				System.Threading.Thread.Sleep (100);
			}
		}

		/// <summary>
		/// A free-radio listener's album play becomes a station with its takeover; its upgrade
		/// offers Unlimited for a playlist, whose button asks the server for the subscribe page.
		/// Downloads are refused to the free listener first.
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

				device.Send ("tap Playlists");
				device.WaitFor ("Road Static");
				device.Send ("long-tap Road Static");
				device.Send ("tap Play now");
				device.WaitFor ("#upgrade_container");
				Assert.Contains ("We've started a station.", device.Screen ());

				device.Send ("tap upgrade_container");
				device.WaitFor ("Upgrade to Selbevio Unlimited");
				device.Send ("tap trial_button");
				WaitForServer (device, "generateMobileSubscribeLink -> 200");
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
				WaitForServer (device, "generateMobileSubscribeLink -> 200");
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
				WaitForServer (device, "generateMobileSubscribeLink -> 200");
			}
		}
	}
}
