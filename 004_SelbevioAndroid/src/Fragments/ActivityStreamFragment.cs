/*
 * Shows an activity stream of updates in a list, with a segmented control above it for picking a
 * top-level scope. It acts as the view for the ActivityStreamPresenter created in
 * CreatePresenters. The presenter pushes data through SetUpdateSet and AddRangeToUpdateSet and
 * sets up the segments through the SetTopLevelScope* methods. User choices flow back out through
 * TopLevelScopeChanged. Touch handling is shared state: the adapter's source-scrolling events set
 * scroll_locked, which blocks vertical list touches. OnTouchEventIntercepted separately reports
 * whether a touch landed on any horizontal scroller in the view tree.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Vernacular;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Updates;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
namespace Selbevio.Android.Fragments
{
    public class ActivityStreamFragment :
        BaseListFragment<ActivityStreamListAdapter, Update, UpdateItemViewBase>,
        IActivityStreamView, View.IOnTouchListener
    {
        SegmentedControl segmented_control;
        /// <summary>
        /// True between the adapter's SourcesBeganScrolling and SourcesEndedScrolling events; while
        /// set, OnTouch consumes touches on the list.
        /// </summary>
        bool scroll_locked;

        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            // Arguments is null when the fragment was created without a bundle; the presenter then
            // receives a null key.
            var extras_key = Arguments == null ? null : Arguments.GetString(NavigationManager.EXTRAS_KEY);
            AddPresenter<ActivityStreamPresenter>(() => new ActivityStreamPresenter(extras_key, this));
        }

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.CreateView(inflater, container, savedInstanceState);
            // Routes list touches through OnTouch so they can be swallowed while a horizontal
            // source strip is being dragged.
            AdapterView.SetOnTouchListener(this);
            segmented_control = view.FindViewById<SegmentedControl>(Resource.Id.activity_stream_subsources);
            segmented_control.SegmentActivated += OnSegmentActivated;
            return view;
        }

        protected override void DestroyView()
        {
            // Unhooked before the base teardown so the segmented control no longer holds this
            // fragment's handler once the view is gone.
            segmented_control.SegmentActivated -= OnSegmentActivated;
            base.DestroyView();
        }

        protected override void OnCreateAdapter(ActivityStreamListAdapter adapter)
        {
            base.OnCreateAdapter(adapter);
            // These subscriptions pair with the removals in OnDestroyAdapter, so a replaced
            // adapter stops toggling scroll_locked.
            adapter.SourcesBeganScrolling += OnSourcesBeganScrolling;
            adapter.SourcesEndedScrolling += OnSourcesEndedScrolling;
        }

        protected override void OnDestroyAdapter(ActivityStreamListAdapter adapter)
        {
            adapter.SourcesBeganScrolling -= OnSourcesBeganScrolling;
            adapter.SourcesEndedScrolling -= OnSourcesEndedScrolling;
            base.OnDestroyAdapter(adapter);
        }

        void OnSourcesBeganScrolling(object sender, EventArgs args)
        {
            scroll_locked = true;
        }

        void OnSourcesEndedScrolling(object sender, EventArgs args)
        {
            scroll_locked = false;
        }

        void OnSegmentActivated(object sender, SegmentActivatedEventArgs args)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null; the segment index is passed on unchanged as the scope.
            var handler = TopLevelScopeChanged;
            if (handler != null) {
                handler (this, new TopLevelScopeArgs(args.SegmentIndex));
            }
        }

        public event Action<Source,object> SourceActionActivated;

        public void SetUpdateSet(UpdateSet updateSet)
        {
            var adapter = Adapter;
            // The adapter is created lazily from the first update set; later sets replace the
            // adapter's contents.
            if (adapter == null) {
                Adapter = CreateAdapter(updateSet);
            }
            else {
                adapter.SetUpdateSet(updateSet);
            }
            // Only a full replacement resets the scroll count; AddRangeToUpdateSet appends and
            // leaves it as is.
            ResetScrollCount();
        }

        public void AddRangeToUpdateSet(UpdateSet updateSet)
        {
            var adapter = Adapter;
            if (adapter == null) {
                Adapter = CreateAdapter(updateSet);
            }
            else {
                adapter.AddRangeToUpdateSet(updateSet);
            }
        }

        ActivityStreamListAdapter CreateAdapter(UpdateSet updateSet)
        {
            return new ActivityStreamListAdapter(Activity, updateSet);
        }

        public event EventHandler<TopLevelScopeArgs> TopLevelScopeChanged;

        public void SetTopLevelScopeTitles(System.Collections.Generic.IList<string> scopeTitles)
        {
            // Segments are rebuilt from scratch, so segment index i always matches scopeTitles[i].
            segmented_control.RemoveAllSegments();
            foreach (var title in scopeTitles) {
                segmented_control.AddSegment(title);
            }
        }

        public void SetTopLevelScopeIndex(int scopeIndex)
        {
            segmented_control.SetSelectedSegment((int)scopeIndex);
        }

        public void SetShowTopLevelScope(bool showScope)
        {
            segmented_control.SetBoolAsViewState(showScope, ViewStates.Gone);
        }

        bool View.IOnTouchListener.OnTouch (View v, MotionEvent e)
        {
            // Returning true marks the touch as handled, which keeps the list from scrolling
            // vertically while sources scroll.
            return scroll_locked;
        }

        public override bool OnTouchEventIntercepted(MotionEvent ev)
        {
            return IsAnyViewHorizontallyScrollable(View as ViewGroup, ev);

        }

        /// <summary>
        /// Walks the tree depth first. A child that is a HorizontalScrollView counts only if the
        /// touch lies inside it; otherwise any ViewGroup child, including a missed
        /// HorizontalScrollView, is searched recursively. For example, with root &gt; LinearLayout
        /// &gt; HorizontalScrollView, the search recurses into the LinearLayout and then tests the
        /// scroller's bounds.
        /// </summary>
        bool IsAnyViewHorizontallyScrollable(ViewGroup viewGroup, MotionEvent ev)
        {

            if (viewGroup == null)
                return false;
            for (int i=0; i<viewGroup.ChildCount; i++) {
                if (viewGroup.GetChildAt(i) is HorizontalScrollView && EventIsInView(viewGroup.GetChildAt(i),ev)) {
                    return true;
                }
                else if (viewGroup.GetChildAt(i) is ViewGroup && IsAnyViewHorizontallyScrollable((ViewGroup)viewGroup.GetChildAt(i),ev)) {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// The view's bounds and the touch point are both compared in screen coordinates, so the
        /// test holds at any depth of the tree.
        /// </summary>
        bool EventIsInView(View view, MotionEvent ev)
        {
            var rect = new Rect();
            var location = new int[2];
            view.GetLocationOnScreen(location);
            // For example, a view at screen (0, 300) that is 720×200 gives the rect (0, 300, 720,
            // 500); a touch with RawY 450 is inside it, and one with RawY 500 is outside, because
            // the right and bottom edges are exclusive.
            rect.Set(location[0], location[1], location[0] + view.Width, location[1] + view.Height);
            return rect.Contains((int)ev.RawX, (int)ev.RawY);
        }

    }
}
