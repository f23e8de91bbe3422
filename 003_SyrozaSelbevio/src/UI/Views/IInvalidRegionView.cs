/*
 * Extends the email view with a header, a submit event, verification progress callbacks and
 * submit-button enabling.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface IInvalidRegionView : IEmailView, IHeaderedView
	{
		event EventHandler SubmitEmailVerificationActivated;

		void OnVerificationStarted();
		void OnVerificationFinished(bool success);

		void SetSubmitButtonEnabled(bool enabled);
	}
}
