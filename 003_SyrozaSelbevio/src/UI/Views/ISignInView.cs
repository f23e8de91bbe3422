/*
 * Sign-in screen contract. The view reports email, password, field-change and button events, and
 * the presenter brackets authentication with OnAuthenticationStarted and OnAuthenticationFinished,
 * then enables the sign-in button through a setter.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
    public interface ISignInView : IInitialNavigationView
    {
        event EventHandler SignInActivated;
        string Email { get; set; }
        string Password { get; set; }
        void OnAuthenticationStarted();
        void OnAuthenticationFinished(bool success);
        event EventHandler ForgotPasswordActivated;
        void SetSignInButtonEnabled(bool enabled);
        event EventHandler LoginChanged;
        event EventHandler PasswordChanged;

        void NavigateToUri(Uri uri);
    }
}
