/*
 * Declares a password-reset view. It exposes the typed email and raises edit, unfocus, send and
 * close events. It accepts validity, send-button and verification progress updates.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface IForgotPasswordView : IView
	{
		string Email { get; }

		event EventHandler SendEmailActivated;
		event EventHandler CloseButtonActivated;

		event EventHandler EmailEdited;
		event EventHandler EmailUnfocused;

		void Close();

		void SetIsEmailValid(bool isValid, string message = null);

		void UpdateSendButtonEnabled(bool isEnabled);

		void SetSuccessVisible();
		void OnVerificationStarted();
		void OnVerificationFinished(bool success);
	}
}
