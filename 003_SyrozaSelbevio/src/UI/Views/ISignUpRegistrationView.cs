/*
 * Registration form contract. FieldEdited lets the presenter recheck the fields and call
 * UpdateSaveButtonState, and SignUpUserProfileActivated submits the form. Gender and Birthdate are
 * held as plain strings.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
    public interface ISignUpRegistrationView : IHeaderedView, IInitialNavigationView
    {
        void OnAuthenticationStarted();
        void OnAuthenticationFinished(bool success);

        string FirstName { get; set; }
        string LastName { get; set; }
        string Password { get; set; }
        String Gender { get; set; }
        string Birthdate { get; set; }
        event EventHandler FieldEdited;
        void UpdateSaveButtonState(bool enabled);
        event EventHandler SignUpUserProfileActivated;
        /// <summary>
        /// Reports a rejected registration code separately from a failed authentication.
        /// </summary>
        void OnInvalidRegistrationCode();
    }
}
