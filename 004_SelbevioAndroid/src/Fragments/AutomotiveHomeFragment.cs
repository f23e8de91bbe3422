/*
 * Home screen grid. A header row holds two buttons, and paged grid items from
 * AutomotiveHomePresenter follow below it. CreateView adds that header and keeps references to
 * both buttons. The two public events forward their handlers straight to those buttons' Click
 * events, so handlers can only be attached after CreateView has run. ScrollPageForDirection
 * replaces the base paging with row-based scrolling. Each target row is placed at grid_offset,
 * which is measured once from the first grid item, so paged rows land vertically centered.
 */
using System;
using System.Text;

using Android.OS;
using Android.Views;
using Android.Widget;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using Syroza.Android;
using Syroza.Android.UI;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Vernacular;

namespace Selbevio.Android.Fragments
{
    public class AutomotiveHomeFragment : 
        BaseAutomotiveGridModelFragment<AutomotiveHomeGridAdapter, ObjectModel, AutomotiveGridListItemView>, IAutomotiveHomeView
    {
        const string TAG = "AutomotiveHomeFragment";
        
        /// <summary>
        /// Found inside the header view. The value is null until CreateView runs, and the event
        /// accessors and SetPersonalRadioName depend on it.
        /// </summary>
        LinearLayout you_fm_button;
        LinearLayout top_albums_button;
        /// <summary>
        /// A value of -1 means the grid item height has not been measured yet. The first paging
        /// request that finds a laid-out item computes the value, and it is then reused.
        /// </summary>
        int grid_offset = -1;
    
        /// <summary>
        /// The grid position treated as the first item after the header. It is used both to measure
        /// an item's height and to detect when a page-up should go back to the very top.
        /// </summary>
        const int FIRST_GRID_ITEM_INDEX = 3;

        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            AddPresenter(() => new AutomotiveHomePresenter(this));
        }

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = base.CreateView(inflater, container, savedInstanceState);

            var grid = v.FindViewById<HeaderGridView>(Resource.Id.list);

            // The header is built even if the grid is missing, so the button lookups below still
            // work.
            HeaderListItemView header_view = new HeaderListItemView(Activity, Resource.Layout.automotive_keep_listening_header_view);

            if (grid != null)
            {
                grid.AddHeaderView(header_view);

                if (grid_loading_indicator != null)
                {
                    grid_loading_indicator.Visibility = ViewStates.Gone;
                }
            }

            if (header_view != null)
            {
                // These lookups give the buttons that back PlayPersonalRadioPressed and
                // NavigateToPersonalHeavyRotationPressed.
                you_fm_button = header_view.FindViewById<LinearLayout>(Resource.Id.you_fm_button);

                top_albums_button = header_view.FindViewById<LinearLayout>(Resource.Id.top_albums_button);
            }

            SetEmptyImage(Resource.Drawable.automotive_empty_home);

            return v;
        }

        protected override AutomotiveHomeGridAdapter CreateAdapter(ListModel<ObjectModel> list)
        {
            return new AutomotiveHomeGridAdapter(Activity, list);
        }

        /// <summary>
        /// Does nothing before CreateView. Catalog.Format puts the name into {0}, so the name X
        /// gives "Play X" in the current language.
        /// </summary>
        public void SetPersonalRadioName(string name)
        {
            if(you_fm_button != null)
            {
                TextView you_fm_name_text = you_fm_button.FindViewById<TextView>(Resource.Id.you_fm_button_text);
                
                string you_fm_string = Catalog.GetString("Play {0}", 
                                                         "{0} is the name of the user's personalized station");

                you_fm_name_text.Text = Catalog.Format(you_fm_string, name);
            }
        }
        
        /// <summary>
        /// The accessors use you_fm_button directly. Subscribing before CreateView has set it would
        /// throw a NullReferenceException.
        /// </summary>
        public event EventHandler PlayPersonalRadioPressed
        {
            add
            {
                you_fm_button.Click += value;
            }

            remove
            {
                you_fm_button.Click -= value;
            }
        }

        #region IAutomotiveHomeView

        /// <summary>
        /// Same rule as above: top_albums_button must already be assigned when a handler is added
        /// or removed.
        /// </summary>
        public event EventHandler NavigateToPersonalHeavyRotationPressed
        {

            add
            {
                top_albums_button.Click += value;
            }

            remove
            {
                top_albums_button.Click -= value;
            }
        }

        #endregion
        
        protected override void ScrollPageForDirection(PagingDirection direction)
        {
            var gridView = AdapterView as HeaderGridView;
            
            if (gridView.Count > 0)
            {
                // For example, a grid height of 600 and an item height of 200 give an offset of
                // 200. A row scrolled to that offset spans 200 to 400, the middle of the grid.
                if (grid_offset == -1)
                {
                    var topAlbumsItem = gridView.GetChildAt(FIRST_GRID_ITEM_INDEX);
                    // If no child exists at that index yet, paging does nothing. grid_offset stays
                    // at -1, so the next press tries again.
                    if (topAlbumsItem == null)
                    {
                        return;
                    }
                    grid_offset = (gridView.Height - topAlbumsItem.Height) / 2;
                }
   
                if (direction == PagingDirection.Up)
                {
                    // When the first grid item is already the top visible position, a page up
                    // scrolls to position 0 so the header comes back into view. Otherwise the
                    // current top row is re-centered.
                    if (gridView.FirstVisiblePosition == FIRST_GRID_ITEM_INDEX)
                    {
                        AdapterView.SmoothScrollToPosition(0);
                    }
                    else 
                    {
                        AdapterView.SmoothScrollToPositionFromTop(gridView.FirstVisiblePosition, 
                                                                  grid_offset);
                    }
                }
                else 
                {
                    // A page down moves two rows ahead. With 3 columns and a first visible
                    // position of 3, the target is 3 + 2 × 3 = 9, placed at grid_offset.
                    AdapterView.SmoothScrollToPositionFromTop(gridView.FirstVisiblePosition + 2 * gridView.NumColumns, 
                                                              grid_offset);
                }
            }
        }
    }
}
