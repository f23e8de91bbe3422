/*
 * Shows a critics review as styled HTML in a WebView, with a button beside it, plus a user reviews
 * area with a title and subtitle. Initialize inflates the layout and caches the child views. The
 * text properties and the expand method all go through SetText, which either loads the wrapped
 * HTML and shows the critics section or hides it. The expanded flag decides whether the short or
 * the long text is on display.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Util;
using Android.Widget;
using Android.Webkit;

namespace Selbevio.Android.UI
{
    public class SourceFooterReviewsView : LayoutView
    {
        /// <summary>
        /// Only ExplandCriticsReview sets this, and nothing here clears it, so once expanded the
        /// view stays on the long text.
        /// </summary>
        private bool critics_review_expanded = false;

        /// <summary>
        /// {0} takes the CSS and {1} the review text, which goes in unescaped and is rendered as
        /// HTML; any literal brace added here must be doubled or String.Format throws.
        /// </summary>
        private const string CRITICS_REVIEW_MARKUP = "<html><head><style>{0}</style></head><body>{1}</body></html>";
        /// <summary>
        /// Passed as a format argument, so its braces need no escaping; the #selbevio-more rule
        /// colours an element with that id if the review text contains one.
        /// </summary>
        private const string CRITICS_REVIEW_CSS = "body { " +
                                                    "font-size:15px;" +
                                                    "color:#32393D;" +
                                                    "line-height:24px; " +
                                                    "margin: 15px; " +
                                                  "}" +
                                                  " #selbevio-more { " +
                                                    "color:       #008FD5; " +
                                                  "}";

        public SourceFooterReviewsView(Context context) : base(context)
        {
            Initialize(context);
        }

        public SourceFooterReviewsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public SourceFooterReviewsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private WebView critics_review_web_view;
        private Button critics_review_button;
        private LinearLayout user_reviews_layout;
        private TextView critics_review_label;
        private TextView user_reviews_title;
        private TextView user_reviews_subtitle;
        private FrameLayout critics_review_layout;

        public string CriticsReviewShortText
        {
            get
            {
                return critics_review_short_text;
            }
            set
            {
                // The value is always stored, but it reaches the WebView only while the review is
                // collapsed.
                critics_review_short_text = value;
                if (!critics_review_expanded)
                {
                    SetText(critics_review_short_text);
                }
            }
        }

        private string critics_review_short_text = String.Empty;

        public string CriticsReviewLongText
        {
            get
            {
                return critics_review_long_text;
            }
            set
            {
                // Stored either way; it becomes visible only after expansion, or at once if
                // already expanded.
                critics_review_long_text = value;
                if (critics_review_expanded)
                {
                    SetText(critics_review_long_text);
                }
            }
        }

        private string critics_review_long_text = String.Empty;

        public event EventHandler CriticsReviewClicked
        {
            add
            {
                // If the layout has no such button, the handler is silently dropped.
                if (critics_review_button != null)
                {
                    critics_review_button.Click += value;
                }
            }
            remove
            {
                if (critics_review_button != null)
                {
                    critics_review_button.Click -= value;
                }
            }
        }

        /// <summary>
        /// Exposes the user reviews layout so callers can attach their own handling to it.
        /// </summary>
        public LinearLayout ReviewsButton
        {
            get
            {
                return user_reviews_layout;
            }
        }

        private void Initialize(Context context)
        {
            var inflater = LayoutInflater.From(context);
            // attachToRoot is true, so the inflated views become children of this view, which is
            // what lets the FindViewById calls below find them.
            inflater.Inflate(Resource.Layout.source_footer_reviews_view, this, true);

            critics_review_web_view = FindViewById<WebView>(Resource.Id.critics_review_web_view);
            critics_review_button = FindViewById<Button>(Resource.Id.critics_review_button);
            user_reviews_layout = FindViewById<LinearLayout>(Resource.Id.user_reviews_layout);
            critics_review_label = FindViewById<TextView>(Resource.Id.critics_review_label);
            user_reviews_title = FindViewById<TextView>(Resource.Id.user_reviews_title);
            user_reviews_subtitle = FindViewById<TextView>(Resource.Id.user_reviews_subtitle);
            critics_review_layout = FindViewById<FrameLayout>(Resource.Id.critics_review_layout);

            // Declared as null first so the lambda can refer to itself when unsubscribing.
            EventHandler buttonUpdate = null;
            buttonUpdate = (sender, e)=>{
                // Removing the handler on its first call means the button height is copied once,
                // from the WebView's first layout; later height changes from loading other text do
                // not resize it.
                critics_review_web_view.ViewTreeObserver.GlobalLayout -= buttonUpdate;
                critics_review_button.SetHeight(critics_review_web_view.Height);
            };
            critics_review_web_view.ViewTreeObserver.GlobalLayout += buttonUpdate;
        }

        public void ExplandCriticsReview()
        {
            // Repeated calls do nothing; if the long text is empty, SetText hides the critics
            // section instead.
            if (!critics_review_expanded)
            {
                critics_review_expanded = true;
                SetText(critics_review_long_text);
            }
        }

        public void SetReviewsLabel(string title ,string subtitle)
        {
            // Null checks let a layout without these labels be used without failing.
            if (user_reviews_title != null)
            {
                user_reviews_title.Text = title;
            }
            if (user_reviews_subtitle != null)
            {
                user_reviews_subtitle.Text = subtitle;
            }
        }

        private void SetText(string text)
        {
            if (!String.IsNullOrEmpty(text))
            {
                string loadtext = String.Format(CRITICS_REVIEW_MARKUP, CRITICS_REVIEW_CSS, text);
                // No base URL or history URL is given; the content is read as UTF-8 HTML.
                critics_review_web_view.LoadDataWithBaseURL(null, loadtext, "text/html", "utf-8", null);

                critics_review_label.Visibility = ViewStates.Visible;
                critics_review_layout.Visibility = ViewStates.Visible;
            }
            else
            {
                // Gone, not Invisible, so the empty critics section takes no space in the footer.
                critics_review_label.Visibility = ViewStates.Gone;
                critics_review_layout.Visibility = ViewStates.Gone;
            }
        }

    }
}
