/*
 * Shows or hides the sleep timer countdown and sets its text, which arrives already formatted.
 */
namespace Syroza.Selbevio.UI.Views
{
    public interface ISleepTimerStatusView : IView
    {
        void SetTimeVisible(bool visible);
        void SetTimeText(string text);
    }
}
