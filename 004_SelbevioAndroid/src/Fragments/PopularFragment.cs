/*
 * Shows popular items in either a grid or a list, held as the two children of a ViewSwitcher, with
 * a segmented header control for choosing the top-level scope. It serves as the view for a
 * PopularPresenter. Segment taps are forwarded as TopLevelScopeChanged with the segment index, and
 * the presenter fills the titles, selects a segment and sets the current scope. SetCurrentScope
 * flips the switcher when the scope needs the other layout. CreateAdapter picks the grid or list
 * adapter from whichever child is showing.
 */
using Hyena;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.OS;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using System;
using System.Collections.Generic;

namespace Selbevio.Android.Fragments
{
    public class  PopularFragment
        : BaseGridModelFragment<PopularListAdapter, ObjectModel, ListItemView>
        , IPopularView
    {
        private const string TAG = "PopularFragment";

        private ViewSwitcher switcher;
        private SegmentedControl segmented_control;

        public PopularFragment()
        {
        }

        /// <summary>
        /// Child 0 of the switcher is the grid and any other child counts as the list. This is
        /// valid only after CreateView has found the switcher.
        /// </summary>
        private bool ShowGrid {
            get {
                return this.switcher.DisplayedChild == 0;
            }
        }

        protected override int ListLayout {
            get {
                return Resource.Layout.list_item_view_popular_linear;
            }
        }

        protected override void CreatePresenters (Bundle savedInstanceState)
        {
            base.CreatePresenters (savedInstanceState);
            this.AddPresenter<PopularPresenter> (() => new PopularPresenter (this, this.Resources.GetInteger (Resource.Integer.popular_top_level_enabled), false));
        }

        protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = base.CreateView (inflater, container, savedInstanceState);
            this.switcher = v.FindViewById<ViewSwitcher> (Resource.Id.popular_screen_container);
            this.segmented_control = v.FindViewById<SegmentedControl> (Resource.Id.popular_header_segmented_control);
            // Subscribed here and removed in DestroyView before the base teardown, so a recreated
            // view does not stack handlers.
            this.segmented_control.SegmentActivated += OnSegmentActivated;
            return v;
        }

        protected override PopularListAdapter CreateAdapter (ListModel<ObjectModel> list)
        {
            //if we're "showing grid", use a grid layout, otherwise use a list layout here.
            return this.ShowGrid ? new PopularGridAdapter (Activity, list) : new PopularListAdapter (Activity, list);
        }

        protected override void DestroyView ()
        {
            this.segmented_control.SegmentActivated -= OnSegmentActivated;
            base.DestroyView ();
        }

        private void OnSegmentActivated (object sender, SegmentActivatedEventArgs args)
        {
            OnTopLevelScopeChanged (args.SegmentIndex);
        }

        private void OnTopLevelScopeChanged(int scopeIndex)
        {
            var handler = this.TopLevelScopeChanged;
            if (handler != null) {
                handler (this, new TopLevelScopeArgs (scopeIndex));
            }
        }

        public event EventHandler<TopLevelScopeArgs> TopLevelScopeChanged;

        public void SetTopLevelScopeTitles (IList<string> scopeTitles)
        {
            // Logs and returns early when HeaderView is missing, leaving the existing segments as
            // they were.
            if (this.HeaderView == null) {
                Log.Wtf(TAG, "PopularFragment::SetTopLevelScopes: HeaderView is null!");
                return;
            }

            // Clearing first makes repeated calls replace the titles instead of appending to them;
            // segment indexes follow the order of scopeTitles.
            this.segmented_control.RemoveAllSegments ();
            foreach (var title in scopeTitles) {
                this.segmented_control.AddSegment (title);
            }
        }

        public void SetTopLevelScopeIndex (int scopeIndex)
        {
            this.segmented_control.SetSelectedSegment (scopeIndex);
        }

        public void SetCurrentScope(ScopeAction scope)
        {
            // Only these three scopes use the grid. For example, PopularNews while the list is
            // showing gives show_grid true and ShowGrid false, so the switcher advances to the
            // grid. Any other scope while the grid shows flips back to the list.
            var show_grid = scope == ScopeAction.PopularNews || scope == ScopeAction.PopularStationsGenre || scope == ScopeAction.PopularSearchRecentSearches;
            if (this.ShowGrid != show_grid) {
                // AdapterView is pointed at the child about to appear before ShowNext. With two
                // children, NextView is always the one not currently displayed.
                AdapterView = (AbsListView)this.switcher.NextView;
                this.switcher.ShowNext ();
            }
        }

        public void SetPeopleYouFollowEnabled(bool enabled)
        {
        }
    }
}
