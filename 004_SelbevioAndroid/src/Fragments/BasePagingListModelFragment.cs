/*
 * Base for automotive lists that scroll with page up and page down buttons instead of touch.
 * CreateView wires whichever of the two buttons the layout provides to ScrollPageForDirection. The
 * default paging moves by one screen of visible items. Subclasses can override it, as the home
 * grid does.
 */
using System;
using System.Linq.Expressions;

using Android.OS;
using Android.Views;
using Android.Widget;

using Selbevio.Android.UI.Adapters;

using Syroza.Android;
using Syroza.Android.UI;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;

using Debug = System.Diagnostics.Debug;

namespace Selbevio.Android.Fragments
{
    public abstract class BasePagingListModelFragment<TAdapter, TModel, TView> : BaseListModelFragment<TAdapter, TModel, TView>
        where TAdapter : ModelListAdapter<TModel, TView>
        where TModel : ObjectModel
        where TView : View
    {
        protected enum PagingDirection
        {
            Up,
            Down
        };

        /// <summary>
        /// Subclasses can override this, as the grid base does, to use a different layout. The page
        /// button lookups below then find whatever buttons that layout contains.
        /// </summary>
        protected override int ListLayout { get { return Resource.Layout.automotive_fragments_list; } }

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = base.CreateView(inflater, container, savedInstanceState);
            
            var up = rootView.FindViewById<ImageButton>(Resource.Id.page_up_button);
            var down = rootView.FindViewById<ImageButton>(Resource.Id.page_down_button);

            // A layout may omit either button. In that case that direction has no click handler.
            if (up != null)
            {
                up.Click += (sender, e) => 
                {
                    ScrollPageForDirection(PagingDirection.Up);
                };
            }

            if (down != null)
            {
                down.Click += (sender, e) => 
                {
                    ScrollPageForDirection(PagingDirection.Down);
                };
            }

            return rootView;
        }

        /// <summary>
        /// Page up: with first visible 10 and last visible 16, six items are visible, so the list
        /// scrolls to put item 4 at the top. Page down puts the last visible item at the top, so a
        /// partly shown last row appears again in full.
        /// </summary>
        protected virtual void ScrollPageForDirection(PagingDirection direction)
        {
            if (direction == PagingDirection.Up)
            {
                int num_visible_items = AdapterView.LastVisiblePosition - AdapterView.FirstVisiblePosition;
                // Math.Max keeps the target at 0 or above. For example, first visible 3 with six
                // visible gives −3, which becomes 0.
                int new_index = Math.Max(AdapterView.FirstVisiblePosition - num_visible_items, 0);
                AdapterView.SmoothScrollToPositionFromTop(new_index, 0);
            }
            else
            {
                AdapterView.SmoothScrollToPositionFromTop(AdapterView.LastVisiblePosition, 0);
            }
        }       
    }
}
