/*
 * A WebView that shows a localized consent line with two links and a small footer, rendered from
 * an inline HTML template as soon as the view is constructed. A nested client intercepts every
 * link tap and passes the URL to DialogManager.ShowWebAlert, so the view never navigates itself.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Vernacular;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI
{
    public class FinePrintWebView : WebView
    {
        /// <summary>
        /// Placeholders: {0} intro text, {1}/{2} first link URL and label, {3}/{4} second link URL
        /// and label, {5} footer text.
        /// </summary>
        const string markup = "<div style=\"background-color: transparent; text-align: center; color: #ff333333; font-size: 11pt;-webkit-tap-highlight-color: rgba(0, 0, 0, 0);\">" +
            "{0}" +
            " <ul style=\"list-style-type: none;\">" +
            "<li><a href=\"{1}\">{2}</a></li>" +
            "<li><a href=\"{3}\">{4}</a></li>" +
            "</ul>" +
            "<div style=\"font-size: 9pt;\">{5}</div>" +
            "</div>";

	    public FinePrintWebView (Context context) : base (context)
	    {
            PerformSetup ();
	    }

	    public FinePrintWebView (Context context, IAttributeSet attrs) : base(context, attrs)
	    {
            PerformSetup ();
	    }

	    public FinePrintWebView (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
	    {
            PerformSetup ();	
	    }

        void PerformSetup ()
        {
            var title = Catalog.GetString ("By tapping Save you confirm that you agree to the");
            var paymentTerms = Catalog.GetString ("Payment Terms");
            var termsOfService = Catalog.GetString ("Terms of Service");
            // The terms-of-service link comes first and the payment-terms link second, matching
            // the template's slot order.
            var html = Catalog.Format (markup, 
                title, 
                SelbevioCatalog.TermsOfServiceUrl, termsOfService, 
                SelbevioCatalog.PaymentTermsUrl, paymentTerms, 
                "Sample Company LLC, P.O. Box 0000, Anytown, ZZ 00000");

            // LoadDataWithBaseURL takes the markup as-is, so '#' and '%' need no escaping.
            LoadDataWithBaseURL(null, html, "text/html", "utf-8", null);
            // Sets a black view background behind the template's transparent div.
            this.SetBackgroundResource(global::Android.Resource.Color.Black);

            var client = new FinePrintWebViewClient ();

            SetWebViewClient (client);
        }

        class FinePrintWebViewClient : WebViewClient
        {
            /// <summary>
            /// Returning true stops the WebView from loading the URL; the alert shows it instead.
            /// </summary>
            public override bool ShouldOverrideUrlLoading (WebView view, string url)
            {
                DialogManager.ShowWebAlert (null, url, true);
                return true;
            }
        }
    }
}
