using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The app runs on the device stand-in in a process of its own (the session is one per
	/// process); what it shows is read from the device's screen.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void LauncherReachesTheSignedOutHost ()
		{
			using (var device = new DeviceSession (withServer: false)) {
				device.WaitFor ("#signin_button");

				Assert.StartsWith ("activity GeneralUnauthorizedUserFragmentActivity", device.Screen ());
				Assert.Contains ("Session is initialized.", device.DeviceLog);
				Assert.Contains ("for activity Selbevio.Android.Activities.MainActivity", device.DeviceLog);

				// The intro is the host's first screen: Back leaves the app.
				device.Send ("back");
				device.WaitFor ("home");
			}
		}

		/// <summary>
		/// With the app pointed at the server stand-in, signing in on the signed-out screen with the
		/// data file's account reaches the signed-in host, its home screen and its sliding menu, and
		/// starts the player process; a wrong password leaves the app signed out with an error.
		/// </summary>
		[Fact]
		public void SignInReachesTheSignedInHostOnlyWithTheRightPassword ()
		{
			using (var device = new DeviceSession ()) {
				device.WaitFor ("#signin_button");
				device.Send ("type signin_email_input ann@example.org");
				device.Send ("type password_input not-her-password");
				device.Send ("tap signin_button");
				device.WaitFor ("Login Error");
				Assert.StartsWith ("activity GeneralUnauthorizedUserFragmentActivity", device.Screen ());
				Assert.Contains ("Authenticating->NotAuthenticated", device.DeviceLog);
				Assert.DoesNotContain ("Loaded CurrentUser", device.DeviceLog);

				device.Send ("tap OK");
				device.Send ("type password_input ann-secret");
				device.Send ("tap signin_button");
				device.WaitFor ("activity GeneralFragmentActivity");
				Assert.Contains ("Loaded CurrentUser: Ann Lee (s1)", device.DeviceLog);
				// The player process's start has made its players when its own settings message
				// reaches them.
				DownloadsTests.WaitForLog (device, "[:remote] I/SELBEVIO: [SelbevioPlayerBackend.BG] MainThread: Stop Playback!", 60);
				DownloadsTests.WaitForLog (device, "[:remote] I/SELBEVIO: [SelbevioNativePlayer.BG] MainThread: Creating native PCM");
				Assert.DoesNotContain ("Unhandled exception for message", device.DeviceLog);
				device.WaitFor ("\"People you follow\"");

				var drawer = device.Send ("drawer");
				Assert.Contains ("\"Home\"", drawer);
				Assert.Contains ("\"Settings\"", drawer);
			}
		}
	}
}
