// Stand-in of the Facebook SDK (binding namespace Xamarin.Facebook): Facebook's login screen, started by
// Session for a result. With no token yet it asks for the Facebook account's e-mail and answers a new
// token naming it ("fb." + the e-mail in base64url + "." + random hex; the server stand-in reads the
// account from it, as Facebook's own servers would answer for a real token). With a token already
// (more permissions asked) it asks to allow them and answers the same token. Back cancels.
using System;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;

namespace Xamarin.Facebook {

	[Register ("com/facebook/LoginActivity", DoNotGenerateAcw=true)]
	public class LoginActivity : Activity {

		internal const string ExtraPermissions = "permissions";
		internal const string ExtraAccessToken = "access_token";

		EditText email;
		TextView message;

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			var layout = new LinearLayout (this) { Orientation = Orientation.Vertical };
			var permissions = Intent.GetStringExtra (ExtraPermissions) ?? "";
			var token = Intent.GetStringExtra (ExtraAccessToken);
			message = new TextView (this);
			var button = new Button (this);
			if (token == null) {
				message.Text = "Log in to Facebook";
				email = new EditText (this) { Hint = "Email or Phone" };
				button.Text = "Log In";
				button.Click += (sender, e) => LogIn ();
				layout.AddView (message);
				layout.AddView (email);
			} else {
				message.Text = "Allow: " + permissions.Replace (",", ", ");
				button.Text = "OK";
				button.Click += (sender, e) => Answer (token, permissions);
				layout.AddView (message);
			}
			layout.AddView (button);
			SetContentView (layout);
		}

		void LogIn ()
		{
			string account = (email.Text ?? "").Trim ();
			if (account.Length == 0 || account.IndexOf ('@') < 1) {
				message.Text = "Enter the email address of your Facebook account.";
				return;
			}
			string name = Convert.ToBase64String (Encoding.UTF8.GetBytes (account)).TrimEnd ('=').Replace ('+', '-').Replace ('/', '_');
			Answer ("fb." + name + "." + Convert.ToHexString (RandomNumberGenerator.GetBytes (16)).ToLowerInvariant (),
				Intent.GetStringExtra (ExtraPermissions) ?? "");
		}

		void Answer (string token, string permissions)
		{
			var data = new Intent ();
			data.PutExtra (ExtraAccessToken, token);
			data.PutExtra ("granted_scopes", permissions);
			SetResult (Result.Ok, data);
			Finish ();
		}
	}
}
