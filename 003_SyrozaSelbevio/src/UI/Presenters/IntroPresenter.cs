/*
 * Drives the intro screen: the sign-in/sign-up toggle, a link to a news page, and a server picker.
 * The picker sets the session's dev-server flag and base address, and the label of the active
 * server is then refreshed. The screen starts in sign-in mode with the dev server options hidden.
 */
using System;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
	public class IntroPresenter : Presenter<IIntroView>
	{
		public IntroPresenter (IIntroView view) : base (view, null)
		{
			view.SignInActivated += OnSignInActivated;
			view.BadNewsActivated += OnBadNewsActivated;
			view.ChooseServerActivated += OnChooseServerActivated;
			SetDevServerText ();

			SetVisibleControls (IntroAction.SignIn, View);

			view.ShowDevServerOptions (false);
		}

		public override void Dispose ()
		{
			View.SignInActivated -= OnSignInActivated;
			View.BadNewsActivated -= OnBadNewsActivated;
			View.ChooseServerActivated -= OnChooseServerActivated;
			base.Dispose ();
		}

		/// <summary>
		/// Static so ShowSignInView can call it with a view that no presenter owns. Each mode shows
		/// the button for the other mode, and only sign-in shows the forgot-password link.
		/// </summary>
		static void SetVisibleControls (IntroAction controls, IIntroView view)
		{
			view.SetVisibleControls (controls);
			if (controls == IntroAction.SignUp) {
				view.SetHeadingText (Vernacular.Catalog.GetString ("Start listening free."));
				view.SetVisibleButton (IntroAction.SignIn);
				view.SetForgotPasswordVisible (false);
			} else if (controls == IntroAction.SignIn) {
				view.SetHeadingText (Vernacular.Catalog.GetString ("Put some music on."));
				view.SetVisibleButton (IntroAction.SignUp);
				view.SetForgotPasswordVisible (true);
			}
		}

		void OnSignInActivated (object sender, EventArgs e)
		{
			ShowSignInView (View);
		}

		/// <summary>
		/// The e-mail is copied only when one view implements both the sign-in and sign-up forms,
		/// and only when the sign-up field is not empty.
		/// </summary>
		public static void ShowSignInView (IIntroView view)
		{
			SetVisibleControls (IntroAction.SignIn, view);

			// propagate e-mail address
			if (view is ISignInView && view is ISignUpView) {
				string email = ((ISignUpView)view).Email;
				if (!string.IsNullOrEmpty (email)) {
					((ISignInView)view).Email = email;
				}
			}
		}

		void OnBadNewsActivated (object sender, EventArgs e)
		{
			NavigationManager.NavigateToExternalUri (new Uri ("http://musicservice.example/news"));
		}

		void OnChooseServerActivated (object sender, EventArgs args)
		{
			var buttons = new System.Collections.Generic.Dictionary<DialogButtonType, DialogButtonAttributes> {
					{ DialogButtonType.Positive, new DialogButtonAttributes { Title = "Production", Activated = OnProdServerActivated } },
					{ DialogButtonType.Neutral, new DialogButtonAttributes { Title = "Custom", Activated = OnCustomDevServerActivated } },
					{ DialogButtonType.Negative, new DialogButtonAttributes { Title = "Localhost", Activated = OnLocalServerActivated } }
			};

			DialogManager.Show ("Select server", "Select the desired server:", buttons, true);
		}

		/// <summary>
		/// Clears the custom address as well, so a later switch to dev starts from the default.
		/// </summary>
		void OnProdServerActivated (object sender, EventArgs e)
		{
			Session.UseDevServer = false;
			Session.LocalDevServerBaseUri = null;
			SetDevServerText ();
		}

		void OnCustomDevServerActivated (object sender, EventArgs e)
		{ 
			var list = new System.Collections.Generic.List<DialogInputField> ();
			list.Add (new DialogInputField {
				Hint = "Leave blank to use dev",
				Name = "ip_address",
				Value = Session.LocalDevServerBaseUri
			});

			var buttons = new System.Collections.Generic.Dictionary<DialogButtonType, DialogButtonAttributes> {
					{ DialogButtonType.Positive, new DialogButtonAttributes { Title = Vernacular.Catalog.GetString ("OK"), Activated = (o, args) => SetCustomDevServer (args.FieldData ["ip_address"]) } },
			};
			DialogManager.Show ("Enter local IP address:", null, buttons, list, true);
		}

		void OnLocalServerActivated (object sender, EventArgs e)
		{
			SetCustomDevServer (Session.LocalhostServerBaseUri);
		}

		void SetCustomDevServer (string server)
		{
			Session.UseDevServer = true;
			Session.LocalDevServerBaseUri = server;
			SetDevServerText ();
		}

		/// <summary>
		/// Production when dev is off, Dev when dev is on without an address, otherwise the address
		/// itself. A blank custom entry gives "Using Server: Dev".
		/// </summary>
		void SetDevServerText ()
		{
			var dev_server_text  = "";
			if (!Session.UseDevServer) {
				dev_server_text = "Production";
			} else if (string.IsNullOrEmpty (Session.LocalDevServerBaseUri)) {
				dev_server_text = "Dev";
			} else {
				dev_server_text = Session.LocalDevServerBaseUri;
			}

			View.SetDevServerText (String.Format ("Using Server: {0}", dev_server_text));
		}
	}
}
