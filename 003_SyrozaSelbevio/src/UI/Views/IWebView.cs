/*
 * In-app web page with a title, a subtitle and a close button; NavigateToURL takes the address as
 * a string.
 */
namespace Syroza.Selbevio.UI.Views
{
    using System;

    public interface IWebView : IView
    {
        event EventHandler CloseButtonActivated;
        event EventHandler HeaderCreated;

        void SetTitle(string title);
        void SetSubtitle(string subtitle);
        void NavigateToURL(string url);
        void Close();
    }
}
