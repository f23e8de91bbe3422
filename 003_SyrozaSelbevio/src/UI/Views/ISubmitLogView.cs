/*
 * Single-action view that raises SubmitLogActivated when the user submits a log.
 */
namespace Syroza.Selbevio.UI.Views
{
    using System;

    public interface ISubmitLogView : IView
    {
        event EventHandler SubmitLogActivated;
    }
}
