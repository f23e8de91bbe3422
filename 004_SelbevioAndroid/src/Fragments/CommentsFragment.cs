/*
 * Shows a list of comments with a write-comment footer and acts as the view for a
 * CommentsPresenter. CreatePresenters reads an optional key from the fragment arguments and passes
 * it, or null, to the presenter. CreateView inflates the footer from a stub and wires its click to
 * WriteReviewActivated. DestroyView unhooks the click and clears the footer field, and
 * SetUserImageUri checks that field before use.
 */
using Android.OS;
using Android.Views;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using System;

namespace Selbevio.Android.Fragments
{
    public class CommentsFragment
        : BaseListModelFragment<CommentListAdapter, Comment, CommentCellView>
        , ICommentsView
    {
        /// <summary>
        /// Set in CreateView and cleared in DestroyView; while it is null, SetUserImageUri does
        /// nothing.
        /// </summary>
        private View footer_view;

        public CommentsFragment()
        {
        }

        public event EventHandler<global::Util.EventArgs<int>> TrackActivated;
        public event EventHandler<global::Util.EventArgs<int>> UserActivated;
        public event EventHandler<global::Util.EventArgs<int>> LikeActivated;
        public event EventHandler WriteReviewActivated;

        protected override void CreatePresenters (Bundle savedInstanceState)
        {
            base.CreatePresenters (savedInstanceState);

            // Stays null when the fragment has no arguments or the extras key is absent, and the
            // presenter then receives null.
            string key = null;
            if (Arguments != null) {
                key = Arguments.GetString (NavigationManager.EXTRAS_KEY);
            }
            AddPresenter<CommentsPresenter> (() => new CommentsPresenter (this, key));
        }

        protected override CommentListAdapter CreateAdapter (ListModel<Comment> list)
        {
            return new CommentListAdapter (Activity, list);
        }

        protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = base.CreateView (inflater, container, savedInstanceState);

            var vstub = v.FindViewById<ViewStub> (Resource.Id.footer_view);

            // The layout must be assigned before Inflate, which replaces the stub with
            // write_comment and returns the inflated view.
            vstub.LayoutResource = Resource.Layout.write_comment;
            footer_view = vstub.Inflate ();
            // The handler is attached in a posted callback, so it is added when the view's queue
            // runs rather than during CreateView. WriteReviewActivated is read at that moment:
            // subscribers added later are not wired to the click, and if there are none yet,
            // nothing is attached.
            footer_view.Post (() => footer_view.Click += WriteReviewActivated);

            return v;
        }

        protected override void DestroyView ()
        {
            base.DestroyView ();
            if (footer_view != null)
            {
                footer_view.Click -= WriteReviewActivated;
                footer_view = null;
            }
        }

        public void SetUserImageUri (Uri uri)
        {
            if (footer_view != null) {
                var u = footer_view.FindViewById<CircleAsyncImageView> (Resource.Id.user_icon);
                if (u != null) {
                    const int FALLBACK_RES_ID = Resource.Drawable.default_user_icon;
                    var size = Resources.GetDimensionPixelSize (Resource.Dimension.comment_reply_size);
                    var fade = Resources.GetDimensionPixelSize (Resource.Dimension.comment_reply_fade);
                    // The fallback drawable shows until the image store load replaces it, at the
                    // comment_reply_size dimension with the comment_reply_fade value.
                    u.SetImageResource (FALLBACK_RES_ID);
                    u.LoadUriFromImageStore (uri, size, fade);
                }
            }
        }

        public void SetDominantColor(DominantColor dominantColor)
        {
            //No-op
        }

        public void SetTitle (string title)
        {
            HeaderView.Title = title;
        }

        public void SetSubtitle (string subtitle)
        {
        }
    }
}
