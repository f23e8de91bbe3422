/*
 * Presents the user-migration notice as a transparent modal fragment that is rebuilt on
 * orientation change. CreatePresenters registers a UserMigrationPresenter that receives this
 * fragment as its IUserMigrationView, and CreateView inflates the layout and caches each widget in
 * a field. The IUserMigrationView setters write text into those cached widgets, and the two events
 * pass subscriptions straight to the dismiss and learn-more buttons, so both depend on CreateView
 * having run first.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Fragments
{
	public class UserMigrationFragment : BaseFragment, IUserMigrationView
	{
        /// <summary>
        /// These fields stay null until CreateView binds them; the setters below check for null,
        /// but the event accessors do not.
        /// </summary>
        Button ok_button;
        Button learn_url_button;
        TextView introduction_title;
        TextView home_title, home_content, home_coming_soon;
        TextView trending_title, trending_content;
        TextView favorites_title, favorites_content;
        TextView browse_title, browse_content;

        public UserMigrationFragment()
            : base()
        {
        }
	    
        public override int ModalLayoutResource
        {
            // Resource id used as the modal layout; it is a different value from
            // Resource.Layout.UserMigrationFragment inflated in CreateView.
            get { return Resource.Layout.select_downloads; }
        }

        public override bool ShouldBeTransparent
        {
            get { return true; }
        }

        public override bool ReloadOnOrientationChange
        {
            get { return true; }
        }

        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            // Registered as a factory lambda rather than an instance, with this fragment handed to
            // it as the view.
            this.AddPresenter(() => new UserMigrationPresenter(this));
        }

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false, so the container only supplies layout parameters and the view
            // reaches the base class through the return value.
            View view = inflater.Inflate(Resource.Layout.UserMigrationFragment, container, false);

            ok_button = view.FindViewById<Button>(Resource.Id.user_migration_dismiss_button);
            introduction_title = view.FindViewById<TextView>(Resource.Id.user_migration_introduction_title);
            learn_url_button = view.FindViewById<Button>(Resource.Id.user_migration_learn_more_button);
            
            home_title = view.FindViewById<TextView>(Resource.Id.user_migration_home_title);
            home_content = view.FindViewById<TextView>(Resource.Id.user_migration_home_content);
            home_coming_soon = view.FindViewById<TextView>(Resource.Id.user_migration_home_coming_soon);
            
            trending_title = view.FindViewById<TextView>(Resource.Id.user_migration_trending_title);
            trending_content = view.FindViewById<TextView>(Resource.Id.user_migration_trending_content);
            
            favorites_title = view.FindViewById<TextView>(Resource.Id.user_migration_favorites_title);
            favorites_content = view.FindViewById<TextView>(Resource.Id.user_migration_favorites_content);
            
            browse_title = view.FindViewById<TextView>(Resource.Id.user_migration_browse_title);
            browse_content = view.FindViewById<TextView>(Resource.Id.user_migration_browse_content);

            return view;
        }
        
        /// <summary>
        /// Releases nothing: the cached widget fields keep referring to the last inflated views
        /// until CreateView assigns them again.
        /// </summary>
        protected override void DestroyView()
        {
        }

        /// <summary>
        /// Subscribing adds the handler directly to the button's Click, so a subscription made
        /// before CreateView throws NullReferenceException.
        /// </summary>
        public event EventHandler DismissBannerActivated
        {
            add { ok_button.Click += value; }
            remove { ok_button.Click -= value; }
        }

        public event EventHandler LearnMoreButtonActivated
        {
            add { learn_url_button.Click += value; }
            remove { learn_url_button.Click -= value; }
        }

        /// <summary>
        /// The footer text becomes the caption of the learn-more button rather than a separate
        /// label.
        /// </summary>
        public void SetIntroText(string title, string footer)
        {
            if (introduction_title != null)
                introduction_title.Text = title;

            if (learn_url_button != null)
                learn_url_button.Text = footer;
        }

        public void SetHomeText(string title, string content, string comingSoon)
        {
            // Title and content are written only when both widgets were found, so a layout missing
            // either one leaves both unchanged.
            if(home_title != null && home_content != null)
            {
                home_title.Text = title;
                home_content.Text = content;
            }

            // The coming-soon text is checked on its own and is set even if the title or content
            // widget is absent.
            if(home_coming_soon != null)
            {
                home_coming_soon.Text = comingSoon;
            }
        }

        public void SetTrendingText(string title, string content)
        {
            if(trending_title != null && trending_content != null)
            {
                trending_title.Text = title;
                trending_content.Text = content;
            }
        }

        public void SetFavoritesText(string title, string content)
        {
            if(favorites_title != null && favorites_content != null)
            {
                favorites_title.Text = title;
                favorites_content.Text = content;
            }
        }
        
        public void SetBrowseText(string title, string content)
        {
            if(browse_title != null && browse_content != null)
            {
                browse_title.Text = title;
                browse_content.Text = content;
            }
        }

        public void SetButtonText(string text)
        {	
            if (ok_button != null)
            ok_button.Text = text;
        }

        /// <summary>
        /// Gone, unlike Invisible, also frees the badge's space in the layout; with no badge widget
        /// the call does nothing.
        /// </summary>
        public void ShowComingSoonBadge(bool showComingSoon)
        {
            if (home_coming_soon != null)
                home_coming_soon.Visibility = showComingSoon ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
