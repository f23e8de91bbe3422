/*
 * A TableLayout footer for a source page. It inflates the SourceFooter layout into itself and
 * exposes its containers and buttons. Its setters fill the text fields and hide the enclosing row
 * when the text is empty or "0". The reviews subview is optional. Cleanup detaches the click
 * handler that SetupResources attached to it.
 */
using System;

using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Text;

using Syroza.Android.UI;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;

using Selbevio.Android.Util;
using Selbevio.Android.Data;

namespace Selbevio.Android.UI {
    public class SourceFooterView : global::Android.Widget.TableLayout
    {
        TextView release_date;
        TextView copyright_textview;
        TextView plays_number;
        TextView playlists_number;
        SourceFooterReviewsView footer_reviews_view;
        LinearLayout label_container;
        LinearLayout plays_container;
        LinearLayout playlists_container;
        Button more_button;

        public SourceFooterView (Context context) : base (context)
        {
            // Passing true for attachToRoot makes the layout's views children of this TableLayout.
            LayoutInflater.From (context).Inflate (Resource.Layout.SourceFooter, this, true);
            SetupResources ();
        }

        public SourceFooterView (Context context, IAttributeSet attrs) : base (context, attrs)
        {
            LayoutInflater.From (context).Inflate (Resource.Layout.SourceFooter, this, true);
            SetupResources ();
        }

        /// <summary>
        /// The JNI handle constructor neither inflates the layout nor looks up views, so every
        /// field stays null on this path.
        /// </summary>
        protected SourceFooterView (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
        {

        }

        void SetupResources ()
        {
            more_button = FindViewById <Button> (Resource.Id.more_button);
            label_container = FindViewById <global::Android.Widget.LinearLayout> (Resource.Id.label_container);
            plays_container = FindViewById <global::Android.Widget.LinearLayout> (Resource.Id.plays_container);
            playlists_container = FindViewById <global::Android.Widget.LinearLayout> (Resource.Id.playlists_container);
            plays_number = FindViewById <TextView> (Resource.Id.plays_number);
            playlists_number = FindViewById <TextView> (Resource.Id.playlists_number);
            copyright_textview = FindViewById <TextView> (Resource.Id.copyright_textview);
            release_date = FindViewById <TextView> (Resource.Id.release_date);
            footer_reviews_view = FindViewById<SourceFooterReviewsView> (Resource.Id.footer_reviews_view);
            // The reviews view is optional in the layout; every later use is guarded.
            if (footer_reviews_view != null) {
                footer_reviews_view.CriticsReviewClicked += HandleCriticsReviewClicked;
            }
        }

        public LinearLayout LabelContainer {
            get {
                return label_container;
            }
        }

        public LinearLayout PlaysContainer {
            get {
                return plays_container;
            }
        }

        public LinearLayout PlaylistsContainer {
            get {
                return playlists_container;
            }
        }

        public Button MoreButton {
            get {
                return more_button;
            }
        }

        public LinearLayout ReviewsButton {
            get {
                // This returns null when the layout has no reviews view.
                return footer_reviews_view != null ? footer_reviews_view.ReviewsButton : null;
            }
        }

        public void SetPlaylistsNumber (string text)
        {
            playlists_number.Text = text;
            // The number's parent is passed, and ResolveViewVisibility hides that view's own
            // parent. So the element shown or hidden sits two levels above the TextView.
            ResolveViewVisibility (text, playlists_number.Parent as View);
        }

        public void SetPlaysNumber (string text)
        {
            plays_number.Text = text;
            ResolveViewVisibility (text, plays_number.Parent as View);
        }

        public void SetCopyrightText (string text)
        {
            copyright_textview.Text = text;
            // Here the TextView itself is passed, so the element shown or hidden is its direct
            // parent.
            ResolveViewVisibility (text, copyright_textview);
        }

        public void SetReleaseText (string text)
        {
            release_date.Text = text;
            ResolveViewVisibility (text, release_date);
        }

        public void SetCriticsReview (string review, string miniReview)
        {
            if (footer_reviews_view != null) {
                // The short text comes from miniReview and the long text from review, so the
                // argument order is the reverse of the property order.
                footer_reviews_view.CriticsReviewShortText = miniReview;
                footer_reviews_view.CriticsReviewLongText = review;
            }
        }

        public void SetReviewsLabel (string title, string subtitle)
        {
            if (footer_reviews_view != null) {
                footer_reviews_view.SetReviewsLabel (title, subtitle);        
            }
        }

        public void Cleanup ()
        {
            if (footer_reviews_view != null) {
                // This removes the handler added in SetupResources.
                footer_reviews_view.CriticsReviewClicked -= HandleCriticsReviewClicked;
            }
        }

        void ResolveViewVisibility (string text, View view)
        {
            if (view != null) {
                ((View)(view.Parent as ViewGroup)).Visibility = string.IsNullOrEmpty (text) || String.Equals(text,"0") ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        void HandleCriticsReviewClicked (object sender, EventArgs e)
        {
            if (footer_reviews_view != null) {
                // A click on the critics review calls ExplandCriticsReview on the same reviews
                // view that raised it.
                footer_reviews_view.ExplandCriticsReview();
            }
        }
    }

}
