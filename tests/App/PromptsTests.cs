using System;
using System.Text.RegularExpressions;
using System.Threading;

using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The "use the web" tip and the rate-the-app prompt of BaseFragmentActivity.OnResume: the first
	/// resume schedules them (3 and 5 days on), a resume past their time shows them.
	/// </summary>
	public class PromptsTests
	{
		const string Launcher = "am start -n com.selbevio.android.ui/selbevio.android.activities.MainActivity";

		[Fact]
		public void WebTipOnceThenRatingRemindedLaterThenRated ()
		{
			using (var device = new DeviceSession (email: "ann@example.org", password: "ann-secret")) {
				device.WaitFor ("activity GeneralFragmentActivity", 90);
				Assert.Contains ("Scheduling web prompt", device.DeviceLog);

				// Six days on both are due; one dialog is kept at a time, so the tip shows first.
				device.Send ("clock +6");
				var screen = Resume (device);
				Assert.Contains ("\"Did you know?\"", screen);
				device.Send ("tap Got it");

				Assert.Contains ("\"Enjoying the Music?\"", Resume (device));
				device.Send ("tap Remind me later");

				// Not now: neither shows again before the fourteen days are up.
				screen = Resume (device);
				Assert.DoesNotContain ("\"Enjoying the Music?\"", screen);
				Assert.DoesNotContain ("\"Did you know?\"", screen);

				device.Send ("clock +15");
				Assert.Contains ("\"Enjoying the Music?\"", Resume (device));
				device.Send ("tap Rate Selbevio");
				Assert.Contains ("opened android.intent.action.VIEW http://play.google.com/store/apps/details?id=com.selbevio.android.ui", device.Send ("opened"));
			}
		}

		// Brings the launcher to the front and answers the screen once its OnResume has run.
		static string Resume (DeviceSession device)
		{
			int resumes = Regex.Matches (device.DeviceLog, "OnResume: MainActivity").Count;
			device.Send (Launcher);
			var until = DateTime.UtcNow.AddSeconds (30);
			while (Regex.Matches (device.DeviceLog, "OnResume: MainActivity").Count == resumes && DateTime.UtcNow < until) {
				Thread.Sleep (200);
			}
			return device.Screen ();
		}
	}
}
