using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Signing up on the signed-out screen, against the server stand-in.
	/// </summary>
	public class SignUpTests
	{
		/// <summary>
		/// An address that has an account is refused with its message and leads to the sign-in form
		/// filled with it; a new address leads on to the registration form.
		/// </summary>
		[Fact]
		public void ATakenAddressLeadsToSignInANewOneToRegistration ()
		{
			using (var device = new DeviceSession ()) {
				device.WaitFor ("#signin_button");
				device.Send ("tap show_signup_controls_container");
				device.Send ("type signup_email_input ann@example.org");
				device.Send ("tap signup_button");
				device.WaitFor ("\"Already Created Account\"");
				device.Send ("tap OK");
				device.WaitFor ("#signin_email_input \"ann@example.org\"");

				device.Send ("tap show_signup_controls_container");
				device.Send ("type signup_email_input new@example.org");
				device.Send ("tap signup_button");
				device.WaitFor ("#email \"new@example.org\"");
				Assert.Contains ("#first_name", device.Screen ());
				Assert.Contains ("checkEmailAddress", device.ServerLog);
			}
		}

		/// <summary>
		/// Where sign-up is not open, the address is taken to be told when it is, and the thanks
		/// stay on the screen past the app's next signed-out call.
		/// </summary>
		[Fact]
		public void ARegionWithoutSignUpTakesAnAddressToNotify ()
		{
			using (var device = new DeviceSession ()) {
				SubscriptionTests.SetServerData (device, "inviteAllowed", "false");
				device.WaitFor ("#signin_button");
				device.Send ("tap show_signup_controls_container");
				device.Send ("type signup_email_input yuki.mori@example.net");
				device.Send ("tap signup_button");
				device.WaitFor ("\"Selbevio Not Available Yet.\"");
				device.Send ("tap OK");
				device.Send ("tap submit_region_button");
				device.WaitFor ("\"Thank You!\"");
				Assert.Contains ("letMeKnowWhenSelbevioIsAvailable -> 200", device.ServerLog);
				SubscriptionTests.WaitForServer (device, "pubsubInfo -> ", SubscriptionTests.Count (device.ServerLog, "pubsubInfo -> ") + 1);
				device.Send ("wait 1");
				Assert.Contains ("\"Thank You!\"", device.Screen ());
			}
		}
	}
}
