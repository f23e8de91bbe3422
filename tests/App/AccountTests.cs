using System;
using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The account's jobs run from the app's screens against the server stand-in: terms of
	/// service, going offline by hand, maintenance, the help links.
	/// </summary>
	public class AccountTests
	{
		/// <summary>
		/// A newer terms of service version on the server shows its dialog at the next start;
		/// the full terms are a step away, and accepting sends the version to setUserTOSVersion.
		/// </summary>
		[Fact]
		public void NewTermsOfServiceAreShownAndAcceptedAtStart ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				Assert.DoesNotContain ("setUserTOSVersion", device.ServerLog);
				var settings = System.Text.Json.Nodes.JsonNode.Parse (SubscriptionTests.ClientDefaultSettings (true));
				settings ["tosVersion"] = 2;
				SubscriptionTests.SetServerData (device, "clientDefaultSettings", settings.ToJsonString ());

				device.Restart ();
				device.WaitFor ("I accept the Selbevio terms of service.");
				device.Send ("tap Accept");
				SubscriptionTests.WaitForServer (device, "setUserTOSVersion -> 200");
				Assert.DoesNotContain ("I accept the Selbevio terms of service.", device.Screen ());
			}
		}

		/// <summary>
		/// Going offline from the menu's footer leaves the offline menu and going online brings the
		/// full one back; a free-radio listener who tries it is offered an upgrade instead and
		/// stays online.
		/// </summary>
		[Fact]
		public void GoingOfflineAndOnlineByHand ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				Assert.Contains ("(3 groups)", device.Send ("drawer"));
				device.Send ("tap Go offline");
				device.WaitFor ("Go online");
				Assert.Contains ("(2 groups)", device.Send ("drawer"));

				device.Send ("tap Go online");
				device.WaitFor ("Go offline");
				Assert.Contains ("(3 groups)", device.Send ("drawer"));
			}
			using (var device = new DeviceSession (email: "bob@example.org", password: "bob-secret")) {
				device.WaitFor ("\"People you follow\"");
				device.Send ("drawer");
				device.Send ("tap Go offline");
				device.WaitFor ("Play anywhere, even when you don’t have a signal.");
				Assert.Contains ("Go offline", device.Send ("drawer"));
			}
		}

		/// <summary>
		/// When the server says it is down for maintenance the app says so and schedules its
		/// retry; once the server is back the app is online again.
		/// </summary>
		[Fact]
		public void MaintenanceIsShownAndRetried ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				SubscriptionTests.SetServerData (device, "maintenance", "{\"mode\":\"unscheduled\"}");
				device.Send ("drawer");
				device.Send ("tap New Releases");
				device.WaitFor ("Temporarily Unavailable");
				Assert.Contains ("Will refresh user in", device.DeviceLog);
				device.Send ("tap OK");

				SubscriptionTests.SetServerData (device, "maintenance", "null");
				device.Send ("drawer");
				device.Send ("tap Go online");
				device.WaitFor ("Go offline");
			}
		}

		/// <summary>
		/// The help screen's two links hand the server's help and contact addresses to the browser.
		/// </summary>
		[Fact]
		public void HelpLinksOpenTheServersAddresses ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("\"People you follow\"");
				device.Send ("drawer");
				device.Send ("tap Help");
				device.WaitFor ("#visit_help_button");
				device.Send ("tap visit_help_button");
				device.Send ("tap submit_log_button");
				var opened = device.Send ("opened");
				Assert.Contains ("opened android.intent.action.VIEW http://" + device.ServerAddress + "/help\n", opened);
				Assert.Contains ("opened android.intent.action.VIEW http://" + device.ServerAddress + "/help/email\n", opened);
			}
		}
	}
}
