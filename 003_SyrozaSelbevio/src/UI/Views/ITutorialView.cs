/*
 * Tutorial screen that can show a source card and reports when the tutorial is completed.
 */
namespace Syroza.Selbevio.UI.Views
{
    using System;

    public interface ITutorialView : IView
    {
        event EventHandler TutorialCompleted;

        void ShowSourceCard();
    }
}
