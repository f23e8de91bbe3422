using System;
using Syroza.Selbevio.UI.Presenters;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// Handles displaying the Intro page. Shows sign-in and 'Help' buttons.
	/// </summary>
	public interface IIntroView : IView
	{
		/// <summary>
		/// Fired when the user clicks the Sign-In button.
		/// </summary>
		event EventHandler SignInActivated;

		/// <summary>
		/// Fired when the user clicks the 'Trouble logging in?' button
		/// </summary>
		event EventHandler BadNewsActivated;

		/// <summary>
		/// Fired when the optional 'Choose server' button is clicked
		/// </summary>
		event EventHandler ChooseServerActivated;

		/// <summary>
		/// Which controls are visible
		/// </summary>
		void SetVisibleControls(IntroAction controls);

		/// <summary>
		/// Unlike SetVisibleControls, this targets one button, using the same IntroAction type.
		/// </summary>
		void SetVisibleButton(IntroAction button);

		/// <summary>
		/// Show devserver options?
		/// </summary>
		void ShowDevServerOptions(bool show);

		/// <summary>
		/// Labels the dev-server option; only meaningful while ShowDevServerOptions(true) is in
		/// effect.
		/// </summary>
		void SetDevServerText(string text);

		/// <summary>
		/// The subscription extra-info, heading and subscribe texts are all supplied by the
		/// presenter.
		/// </summary>
		void SetSubscriptionExtraInfoText(string text);
		void SetHeadingText(string text);
		void SetSubscribeButtonText(string text);
		/// <summary>
		/// Lets the presenter hide the forgot-password entry point.
		/// </summary>
		void SetForgotPasswordVisible(bool visible);
	}
}
