using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// Car mode: the device starts AutomotiveActivity as the car display's launcher would and
	/// connects the car's head unit stand-in through the MySpin binding.
	/// </summary>
	public class CarModeTests
	{
		const string Automotive = "am start -n com.selbevio.android.ui/selbevio.android.activities.AutomotiveActivity";

		/// <summary>
		/// With Unlimited, connecting shows the car shell (Home, Collection, Stations, Now Playing)
		/// and its first screen, and disconnecting brings the phone's screen back; without it, the
		/// car shows the roadblock, and signed out, the sign-in roadblock, after which the phone's
		/// signed-out screen still signs in.
		/// </summary>
		[Fact]
		public void CarShowsTheShellWithUnlimitedAndTheRoadblockWithout ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("activity GeneralFragmentActivity");
				device.Send (Automotive);
				device.Send ("car connect");
				device.WaitFor ("\"Now Playing\"");
				var screen = device.Screen ();
				Assert.StartsWith ("activity AutomotiveActivity", screen);
				Assert.Contains ("#home_button", screen);
				Assert.Contains ("\"Collection\"", screen);
				Assert.Contains ("\"Stations\"", screen);
				Assert.Contains ("#top_albums_button", screen);
				Assert.Contains ("#you_fm_button_text \"Play Ann's Radio\"", screen);
				device.Send ("tap Collection");
				device.WaitFor ("\"Favorites\"");

				device.Send ("car disconnect");
				device.WaitFor ("activity GeneralFragmentActivity");
			}
			using (var device = new DeviceSession (email: "bob@example.org", password: "bob-secret")) {
				device.WaitFor ("activity GeneralFragmentActivity");
				device.Send (Automotive);
				device.Send ("car connect");
				device.WaitFor ("Selbevio Unlimited is required");
				Assert.DoesNotContain ("\"Now Playing\"", device.Screen ());
			}
			using (var device = new DeviceSession ()) {
				device.WaitFor ("activity GeneralUnauthorizedUserFragmentActivity");
				device.Send (Automotive);
				device.Send ("car connect");
				device.WaitFor ("sign into your Selbevio account on your phone");
				device.Send ("car disconnect");
				device.WaitFor ("#signin_button");
				device.Send ("type signin_email_input ann@example.org");
				device.Send ("type password_input ann-secret");
				device.Send ("tap signin_button");
				device.WaitFor ("activity GeneralFragmentActivity", 60);
			}
		}

		/// <summary>
		/// The connection lost while the car shows Now Playing or Downloads: the car shows the
		/// downloads headed Offline, and back online its home screen.
		/// </summary>
		[Fact]
		public void CarFollowsConnectionChangesOnNowPlayingAndDownloads ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("activity GeneralFragmentActivity");
				device.Send (Automotive);
				device.Send ("car connect");
				device.WaitFor ("\"Now Playing\"");
				device.Send ("tap Now Playing");
				device.Send ("network none");
				device.WaitFor ("#list_header_text \"Offline\"");
				device.Send ("network wifi");
				device.WaitFor ("#top_albums_button");

				device.Send ("tap Collection");
				device.Send ("tap Downloads");
				device.WaitFor ("#list_header_text \"Downloads\"");
				device.Send ("network none");
				device.WaitFor ("#list_header_text \"Offline\"");
			}
		}
	}
}
