/*
 * Shows a URL in a web view. The constructor reads url, title and subtitle from extra, sets the
 * header and loads the page; when the subtitle is null, the url is shown instead. Handlers close
 * the view and restore the header whenever it is created again.
 */
namespace Syroza.Selbevio.UI.Presenters
{
    using Syroza.Selbevio.UI.Views;
    using System;
    using System.Collections.Generic;

    public class WebViewPresenter : Presenter<IWebView>
    {
        private string url;
        private string title;
        private string subtitle;

        public WebViewPresenter(IWebView view, IDictionary<string, string> extra) : base(view, null)
        {
            // The dictionary indexer is used, so all three keys must be present, even if a value
            // is null.
            url = extra["url"];
            title = extra["title"];
            subtitle = extra["subtitle"];

            view.SetTitle(title);
            view.SetSubtitle(subtitle ?? url);
            view.NavigateToURL(url);

            view.CloseButtonActivated += view_CloseButtonActivated;
            view.HeaderCreated += view_HeaderCreated;
        }

        public override void Dispose()
        {
            View.CloseButtonActivated -= view_CloseButtonActivated;
            View.HeaderCreated -= view_HeaderCreated;

            base.Dispose();
        }

        void view_CloseButtonActivated(object sender, EventArgs args)
        {
            View.Close();
        }

        void view_HeaderCreated(object sender, EventArgs args)
        {
            View.SetTitle(title);
            View.SetSubtitle(subtitle ?? url);
            // Removing the handler before adding it keeps one subscription, however often the
            // header is created.
            View.CloseButtonActivated -= view_CloseButtonActivated;
            View.CloseButtonActivated += view_CloseButtonActivated;
        }
    }
}
