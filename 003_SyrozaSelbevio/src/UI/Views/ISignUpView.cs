/*
 * Email sign-up step: the view raises SignUpVerificationActivated, and the presenter brackets
 * verification with the Started and Finished calls.
 */
namespace Syroza.Selbevio.UI.Views
{
    using System;

    public interface ISignUpView : IEmailView
    {
        event EventHandler SignUpVerificationActivated;
        void OnVerificationStarted();
        void OnVerificationFinished(bool success);
        void SetSignUpButtonEnabled(bool enabled);
    }
}
