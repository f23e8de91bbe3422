/*
 * Welcome screen that reports sign-in, sign-up and background taps.
 */
namespace Syroza.Selbevio.UI.Views
{
    using System;

    public interface IWelcomeView : IView
    {
        event EventHandler SignInActivated;
        event EventHandler SignUpActivated;
        event EventHandler BackgroundActivated;
    }
}
