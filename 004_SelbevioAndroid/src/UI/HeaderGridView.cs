/*
 * Shows full-width header and footer rows above and below a GridView's adapter items. Each added
 * view is wrapped in a SpanningFixedViewLayout and recorded as a FixedViewInfo in the header or
 * footer list. When Adapter is set while any header or footer exists, the adapter is wrapped in a
 * FixedViewGridAdapter. That wrapper maps grid positions onto those lists and the wrapped adapter,
 * padding each fixed row with filler cells so it fills a whole row. Headers and footers must be
 * added before a plain adapter is set, and OnMeasure keeps the wrapper's column count in step with
 * the grid.
 */
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Selbevio.Android.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selbevio.Android.UI
{
    public class HeaderGridView : GridView
    {
        /// <summary>
        /// Everything the grid keeps about one header or footer: the caller's view, the spanning
        /// container that actually goes into the grid, the object GetItem returns for that row, and
        /// whether its cell can be selected.
        /// </summary>
        private struct FixedViewInfo
        {
            public View View;
            public ViewGroup ViewContainer;
            public Java.Lang.Object Data;
            public bool IsSelectable;
        }

        /// <summary>
        /// FixedViewGridAdapter reads these lists through grid_view, so adding or removing entries
        /// here changes the wrapper's positions at once; the wrapper only needs a change
        /// notification to lay out again.
        /// </summary>
        private IList<FixedViewInfo> header_views = new List<FixedViewInfo>();
        private IList<FixedViewInfo> footer_views = new List<FixedViewInfo>();

        /// <summary>
        /// Column count cached by SetNumColumnsCompat and read back by GetNumColumnsCompat on
        /// Gingerbread or lower; stays 0 until that setter runs.
        /// </summary>
        private int num_columns;
        /// <summary>
        /// Background resource for filler cells after the items; 0 or less means none. Copied into
        /// the wrapper when Adapter is set and by SetContentPlaceholderBackground.
        /// </summary>
        private int content_placeholder_bg_res_id;

        /// <summary>
        /// Every constructor, including the JNI handle one, runs Initialize, so child clipping is
        /// turned off for every instance.
        /// </summary>
        public HeaderGridView(Context context) : base(context)
        {
            Initialize();
        }

        public HeaderGridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public HeaderGridView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        public HeaderGridView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            Initialize();
        }

        public int HeaderViewsCount
        {
            get
            {
                return header_views.Count;
            }
        }

        public int FooterViewsCount
        {
            get
            {
                return footer_views.Count;
            }
        }

        /// <summary>
        /// Lays out header rows, then the wrapped adapter's items, then filler cells completing the
        /// last item row, then footer rows. Each fixed row takes num_columns positions: the first
        /// returns the spanning container and the rest return filler views. Example with 3 columns,
        /// 1 header, 7 items and 1 footer: positions 0..2 are the header row, 3..9 the items,
        /// 10..11 fillers and 12..14 the footer row, so Count is 15.
        /// </summary>
        private class FixedViewGridAdapter : Java.Lang.Object, IWrapperListAdapter, IFilterable
        {
            private readonly bool is_filterable;
            /// <summary>
            /// Fires when fixed rows or the column count change; item changes reach observers
            /// straight from the wrapped adapter, see RegisterDataSetObserver.
            /// </summary>
            private readonly DataSetObservable data_set_observable = new DataSetObservable();

            private HeaderGridView grid_view;
            private IListAdapter wrapped_adapter;
            private int num_columns = 1;
            /// <summary>
            /// Computed from both lists in the constructor, and from the edited list in
            /// FindAndRemoveFixedView.
            /// </summary>
            private bool are_all_fixed_views_selectable;

            /// <summary>
            /// Background for filler cells in the first row after the items; applied only when
            /// greater than 0.
            /// </summary>
            public int ContentPlaceholderBackgroundResId;

            public FixedViewGridAdapter(HeaderGridView gridView, IListAdapter wrappedAdapter)
            {
                grid_view = gridView;
                wrapped_adapter = wrappedAdapter;
                is_filterable = wrappedAdapter is IFilterable;

                are_all_fixed_views_selectable = AreAllFixedViewsSelectable(gridView.header_views) && AreAllFixedViewsSelectable(gridView.footer_views);
            }

            /// <summary>
            /// A new value notifies observers so the grid lays out again with the changed position
            /// mapping. Assigning the same value does nothing, which matters because
            /// HeaderGridView.OnMeasure assigns it on every measure pass.
            /// </summary>
            public int NumColumns
            {
                get
                {
                    return num_columns;
                }
                set
                {
                    if (value < 1)
                        throw new ArgumentException("Number of columns must be > 1");

                    if (num_columns != value)
                    {
                        num_columns = value;
                        NotifyDataSetChanged();
                    }
                }
            }

            /// <summary>
            /// One full row per header, e.g. 2 headers at 3 columns take 6 positions.
            /// </summary>
            private int HeaderViewsAndPlaceholdersCount
            {
                get
                {
                    return grid_view.HeaderViewsCount * num_columns;
                }
            }

            /// <summary>
            /// Footer rows plus the fillers that complete the last item row. Example: 7 items at 3
            /// columns leave 7 % 3 = 1 cell in the last row, so 3 - 1 = 2 fillers are added; 6
            /// items need none.
            /// </summary>
            private int FooterViewsAndPlaceholdersCount
            {
                get
                {
                    int dummyCount = 0;
                    if (wrapped_adapter != null && wrapped_adapter.Count % num_columns != 0)
                        dummyCount = num_columns - (wrapped_adapter.Count % num_columns);
                    return (grid_view.FooterViewsCount * num_columns) + dummyCount;
                }
            }

            /// <summary>
            /// First position after the items, which is where any fillers begin, not necessarily
            /// the first footer row.
            /// </summary>
            private int FooterViewsStartPosition
            {
                get
                {
                    int position = HeaderViewsAndPlaceholdersCount;
                    if (wrapped_adapter != null)
                        position += wrapped_adapter.Count;
                    return position;
                }
            }

            /// <summary>
            /// An empty list counts as all selectable, since All over no elements is true.
            /// </summary>
            private bool AreAllFixedViewsSelectable(IList<FixedViewInfo> viewInfos)
            {
                return viewInfos != null && viewInfos.All(info => info.IsSelectable);
            }

            public bool RemoveHeader(View view)
            {
                return FindAndRemoveFixedView(view, grid_view.header_views);
            }

            public bool RemoveFooter(View view)
            {
                return FindAndRemoveFixedView(view, grid_view.footer_views);
            }

            /// <summary>
            /// Searches from the end and removes only the last entry holding the view, then
            /// refreshes the selectable flag and notifies observers so the grid drops that row.
            /// </summary>
            private bool FindAndRemoveFixedView(View view, IList<FixedViewInfo> infos)
            {
                for (int i = infos.Count - 1; i >= 0; i--)
                {
                    if (infos[i].View == view)
                    {
                        infos.RemoveAt(i);
                        are_all_fixed_views_selectable = AreAllFixedViewsSelectable(infos);
                        data_set_observable.NotifyChanged();
                        return true;
                    }
                }
                return false;
            }

            public void NotifyDataSetChanged()
            {
                data_set_observable.NotifyChanged();
            }

            #region IWrapperListAdapter

            public IListAdapter WrappedAdapter
            {
                get { return wrapped_adapter; }
            }

            #endregion

            #region IListAdapter
            public bool AreAllItemsEnabled()
            {
                if (wrapped_adapter != null)
                    return are_all_fixed_views_selectable && wrapped_adapter.AreAllItemsEnabled();
                return are_all_fixed_views_selectable;
            }

            /// <summary>
            /// Only the first cell of a fixed row can be enabled, and only if its view was added as
            /// selectable; filler cells never sit at a multiple of num_columns, so they are
            /// disabled. Item positions are shifted by the header positions, e.g. position 4 with
            /// one 3-column header row becomes item 1.
            /// </summary>
            public bool IsEnabled(int position)
            {
                if (position < HeaderViewsAndPlaceholdersCount)
                {
                    return position % num_columns == 0 && grid_view.header_views[position / num_columns].IsSelectable;
                }
                else if (position >= FooterViewsStartPosition && position < Count)
                {
                    int offset = position - FooterViewsStartPosition;
                    return position % num_columns == 0 && grid_view.footer_views[offset / num_columns].IsSelectable;
                }
                else
                {
                    int adjPosition = position - HeaderViewsAndPlaceholdersCount;
                    if (wrapped_adapter != null && adjPosition < wrapped_adapter.Count)
                        return wrapped_adapter.IsEnabled(adjPosition);

                    throw new IndexOutOfRangeException(string.Format("Index: {0} is out of range", position));
                }
            }

            /// <summary>
            /// Fixed rows return the Data passed when the view was added; positions at or beyond
            /// Count fail both range checks and throw IndexOutOfRangeException.
            /// </summary>
            public Java.Lang.Object GetItem(int position)
            {
                if (position < HeaderViewsAndPlaceholdersCount && position % num_columns == 0)
                {
                    return grid_view.header_views[position / num_columns].Data;
                }
                else if (position >= FooterViewsStartPosition && position < Count)
                {
                    int offset = position - FooterViewsStartPosition;
                    return grid_view.footer_views[offset / num_columns].Data;
                }
                else
                {
                    int adjPosition = position - HeaderViewsAndPlaceholdersCount;
                    if (wrapped_adapter != null && adjPosition < wrapped_adapter.Count)
                        return wrapped_adapter.GetItem(adjPosition);

                    throw new IndexOutOfRangeException(string.Format("Index: {0} is out of range", position));
                }
            }

            /// <summary>
            /// Only item positions have ids; fixed rows and fillers return -1.
            /// </summary>
            public long GetItemId(int position)
            {
                if (wrapped_adapter != null && position >= HeaderViewsAndPlaceholdersCount && position < FooterViewsStartPosition)
                {
                    int adjPosition = position - HeaderViewsAndPlaceholdersCount;
                    if (adjPosition < wrapped_adapter.Count)
                        return wrapped_adapter.GetItemId(adjPosition);
                }
                return -1;
            }

            /// <summary>
            /// Fixed-row containers get AdapterView.ItemViewTypeHeaderOrFooter, fillers get the one
            /// type index past the wrapped adapter's types, and items keep the wrapped adapter's
            /// type. Example: a wrapped adapter with 2 types gives items 0 or 1 and fillers 2,
            /// which is why ViewTypeCount is one larger.
            /// </summary>
            public int GetItemViewType(int position)
            {
                int viewType = AdapterView.ItemViewTypeHeaderOrFooter;
                if ((position < HeaderViewsAndPlaceholdersCount || position >= FooterViewsStartPosition) &&
                    position % num_columns != 0)
                {
                    return wrapped_adapter != null ? wrapped_adapter.ViewTypeCount : 1;
                }
                else if (wrapped_adapter != null && position >= HeaderViewsAndPlaceholdersCount && position < FooterViewsStartPosition)
                {
                    int adjPosition = position - HeaderViewsAndPlaceholdersCount;
                    if (adjPosition < wrapped_adapter.Count)
                        return wrapped_adapter.GetItemViewType(adjPosition);
                }
                return viewType;
            }

            public View GetView(int position, View convertView, ViewGroup parent)
            {
                // A header row's first cell is its spanning container; the other cells get a plain
                // view, reused from convertView when possible, made invisible and given the
                // container's current height so the row keeps the header's height.
                if (position < HeaderViewsAndPlaceholdersCount)
                {
                    ViewGroup viewContainer = grid_view.header_views[position / num_columns].ViewContainer;
                    if (position % num_columns == 0)
                    {
                        return viewContainer;
                    }
                    else
                    {
                        if (convertView == null)
                            convertView = new View(parent.Context);
                        convertView.Visibility = ViewStates.Invisible;
                        convertView.SetMinimumHeight(viewContainer.Height);
                        return convertView;
                    }
                }
                else if (position >= FooterViewsStartPosition)
                {
                    int offset = position - FooterViewsStartPosition;
                    // The Min clamp lets filler slots that come before the footer rows reuse
                    // footer 0 for their fallback height. Without footers there is no fallback container.
                    var viewInfo = grid_view.footer_views.Count > 0 ? grid_view.footer_views[Math.Min(offset / num_columns, grid_view.footer_views.Count - 1)] : default(FixedViewInfo);
                    ViewGroup viewContainer = viewInfo.ViewContainer;
                    if (position % num_columns == 0)
                    {
                        return viewContainer;
                    }
                    else
                    {
                        if (convertView == null)
                            convertView = new View(parent.Context);

                        // The cell just before this one among the visible children sets the
                        // height, so a filler next to the last items matches that item; if that
                        // child is off screen, the footer container's measured height is used, or
                        // 0 when there are no footers.
                        var child = grid_view.GetChildAt((position - grid_view.FirstVisiblePosition) - 1);
                        int height = child != null ? child.MeasuredHeight : (viewContainer != null ? viewContainer.MeasuredHeight : 0);

                        // Make sure first dummy view has the correct placeholder drawable
                        if (position < FooterViewsStartPosition + NumColumns && ContentPlaceholderBackgroundResId > 0)
                        {
                            convertView.SetBackgroundResource(ContentPlaceholderBackgroundResId);
                            convertView.Visibility = ViewStates.Visible;
                        }
                        else
                            convertView.Visibility = ViewStates.Invisible;

                        // Set on each path because convertView may be a recycled filler still
                        // holding another row's height.
                        convertView.SetMinimumHeight(height);
                        return convertView;
                    }
                }
                else
                {
                    // Item positions are shifted by the header positions; e.g. with one 3-column
                    // header row, position 5 asks the wrapped adapter for item 2.
                    int adjPosition = position - HeaderViewsAndPlaceholdersCount;
                    if (wrapped_adapter != null && adjPosition < wrapped_adapter.Count)
                        return wrapped_adapter.GetView(adjPosition, convertView, parent);

                    throw new IndexOutOfRangeException(string.Format("Index: {0} is out of range", position));
                }
            }

            /// <summary>
            /// Registering on both sources lets the grid hear fixed-row changes from this adapter
            /// and item changes directly from the wrapped adapter.
            /// </summary>
            public void RegisterDataSetObserver(DataSetObserver observer)
            {
                data_set_observable.RegisterObserver(observer);
                if (wrapped_adapter != null)
                    wrapped_adapter.RegisterDataSetObserver(observer);
            }

            public void UnregisterDataSetObserver(DataSetObserver observer)
            {
                data_set_observable.UnregisterObserver(observer);
                if (wrapped_adapter != null)
                    wrapped_adapter.UnregisterDataSetObserver(observer);
            }

            public int Count
            {
                get
                {
                    if (wrapped_adapter != null)
                        return HeaderViewsAndPlaceholdersCount + FooterViewsAndPlaceholdersCount + wrapped_adapter.Count;
                    else
                        return HeaderViewsAndPlaceholdersCount + FooterViewsAndPlaceholdersCount;
                }
            }

            public bool HasStableIds
            {
                get
                {
                    return wrapped_adapter != null && wrapped_adapter.HasStableIds;
                }
            }

            /// <summary>
            /// Empty only when there are no items and no header or footer views, so a grid holding
            /// just a header still draws it.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return (wrapped_adapter == null || wrapped_adapter.IsEmpty) && grid_view.HeaderViewsCount == 0 && grid_view.FooterViewsCount == 0;
                }
            }

            /// <summary>
            /// One extra type on top of the wrapped adapter's, used by fillers; 2 when nothing is
            /// wrapped, matching the type 1 that GetItemViewType gives fillers then.
            /// </summary>
            public int ViewTypeCount
            {
                get
                {
                    if (wrapped_adapter != null)
                        return wrapped_adapter.ViewTypeCount + 1;
                    else
                        return 2;
                }
            }
            #endregion

            #region IFilterable
            /// <summary>
            /// Exposes the wrapped adapter's filter when it implements IFilterable, otherwise null.
            /// </summary>
            public Filter Filter
            {
                get
                {
                    if (is_filterable)
                        return ((IFilterable)wrapped_adapter).Filter;
                    else
                        return null;
                }
            }
            #endregion
        }

        // ListView adds this to the HeaderView, which screws with our sizes, so we measure
        // our custom internal height, so shouldn't see any difference.
        private class SpanningFixedViewLayout : FrameLayout
        {
            private HeaderGridView grid_view;

            public SpanningFixedViewLayout(HeaderGridView gridView) : base(gridView.Context)
            {
                grid_view = gridView;
            }

            /// <summary>
            /// Keeps the parent's measure mode but replaces the width with the grid's width minus
            /// padding, so a container placed in one cell measures as wide as the whole grid; with
            /// clipping off it can draw across the neighbouring filler cells.
            /// </summary>
            protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            {
                int targetWidth = grid_view.MeasuredWidth - grid_view.PaddingLeft - grid_view.PaddingRight;
                widthMeasureSpec = MeasureSpec.MakeMeasureSpec(targetWidth, MeasureSpec.GetMode(widthMeasureSpec));

                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }

            /// <summary>
            /// Measures outside any parent spec: width at most the grid's inner width and height
            /// unconstrained, giving the content's natural height.
            /// </summary>
            public void SelfMeasure()
            {
                var width = grid_view.MeasuredWidth - grid_view.PaddingLeft - grid_view.PaddingRight;
                var widthMeasureSpec = MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.AtMost);
                var heightMeasureSpec = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);

                base.Measure(widthMeasureSpec, heightMeasureSpec);
            }
        }

        #region Public API

        /// <summary>
        /// Goes through base because this class overrides SetClipChildren to ignore every later
        /// call.
        /// </summary>
        private void Initialize()
        {
            base.SetClipChildren(false);
        }

        /// <summary>
        /// Runs after the base measure so GetNumColumnsCompat returns the column count the GridView
        /// just resolved; the wrapper only lays out again if that count changed.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            if (Adapter is FixedViewGridAdapter)
                ((FixedViewGridAdapter)Adapter).NumColumns = GetNumColumnsCompat();
        }

        // This will break if header container moves, lock it in.
        public override void SetClipChildren(bool clipChildren)
        {
        }

        public void AddHeaderView(View headerView, Java.Lang.Object data = null, bool isSelectable = true)
        {
            AddHeaderView(headerView, data, isSelectable, false);
        }

        public void PrependHeaderView(View headerView, Java.Lang.Object data = null, bool isSelectable = true)
        {
            AddHeaderView(headerView, data, isSelectable, true);
        }

        /// <summary>
        /// Must run before a non-wrapping adapter is set, because the Adapter setter only wraps
        /// when fixed views exist at that moment. Prepending inserts at index 0, shifting every
        /// existing header one row down.
        /// </summary>
        private void AddHeaderView(View headerView, Java.Lang.Object data, bool isSelectable, bool prepend)
        {
            if (Adapter != null && !(Adapter is FixedViewGridAdapter))
                throw new InvalidOperationException("Cannot add header/footer to grid, adapter already set.");

            var info = CreateFixedViewInfo(headerView, data, isSelectable);
            if (prepend)
                header_views.Insert(0, info);
            else
                header_views.Add(info);

            // Refresh adapter dependant stuff
            if (Adapter is FixedViewGridAdapter)
                ((FixedViewGridAdapter)Adapter).NotifyDataSetChanged();
        }

        /// <summary>
        /// Same ordering rule as headers; footers can only be appended.
        /// </summary>
        public void AddFooterView(View footerView, Java.Lang.Object data = null, bool isSelectable = true)
        {
            if (Adapter != null && !(Adapter is FixedViewGridAdapter))
                throw new InvalidOperationException("Cannot add header/footer to grid, adapter already set.");

            footer_views.Add(CreateFixedViewInfo(footerView, data, isSelectable));
            if (Adapter is FixedViewGridAdapter)
                ((FixedViewGridAdapter)Adapter).NotifyDataSetChanged();
        }

        /// <summary>
        /// GetView returns the container rather than the caller's view, so the caller's view ends
        /// up as the container's only child.
        /// </summary>
        private FixedViewInfo CreateFixedViewInfo(View view, Java.Lang.Object data, bool isSelectable)
        {
            SpanningFixedViewLayout viewContainerLayout = new SpanningFixedViewLayout(this);
            viewContainerLayout.AddView(view);

            FixedViewInfo viewInfo = new FixedViewInfo();
            viewInfo.View = view;
            viewInfo.ViewContainer = viewContainerLayout;
            viewInfo.Data = data;
            viewInfo.IsSelectable = isSelectable;

            return viewInfo;
        }

        /// <summary>
        /// Returns true only when a wrapping adapter removed the view; with no wrapper the list
        /// entry is still removed but false is returned.
        /// </summary>
        public bool RemoveHeaderView(View headerView)
        {
            if (header_views.Count > 0)
            {
                bool result = false;
                if (Adapter is FixedViewGridAdapter)
                {
                    if (((FixedViewGridAdapter)Adapter).RemoveHeader(headerView))
                        result = true;
                }
                RemoveFixedViewInfo(headerView, header_views);
                return result;
            }
            return false;
        }

        public bool RemoveFooterView(View footerView)
        {
            if (footer_views.Count > 0)
            {
                bool result = false;
                if (Adapter is FixedViewGridAdapter)
                {
                    if (((FixedViewGridAdapter)Adapter).RemoveFooter(footerView))
                        result = true;
                }
                RemoveFixedViewInfo(footerView, footer_views);
                return result;
            }
            return false;
        }

        /// <summary>
        /// Removes only the last entry whose view matches; with no match the list is unchanged.
        /// </summary>
        private void RemoveFixedViewInfo(View view, IList<FixedViewInfo> infoList)
        {
            for (int i = infoList.Count - 1; i >= 0; i--)
            {
                if (infoList[i].View == view)
                {
                    infoList.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Wraps the given adapter, which may be null, only when headers or footers exist;
        /// otherwise it is set directly and later AddHeaderView or AddFooterView calls throw.
        /// </summary>
        public override IListAdapter Adapter
        {
            get
            {
                return base.Adapter;
            }
            set
            {
                if (header_views.Count > 0 || footer_views.Count > 0)
                {
                    var fixedViewAdapter = new FixedViewGridAdapter(this, value);
                    // Only values above 1 are copied; anything else leaves the wrapper's default
                    // of 1, which also keeps clear of its setter's exception for values below 1.
                    if (GetNumColumnsCompat() > 1)
                        fixedViewAdapter.NumColumns = GetNumColumnsCompat();
                    if (content_placeholder_bg_res_id > 0)
                        fixedViewAdapter.ContentPlaceholderBackgroundResId = content_placeholder_bg_res_id;
                    base.Adapter = fixedViewAdapter;
                }
                else
                    base.Adapter = value;
            }
        }

        #region Helpers

        /// <summary>
        /// On Gingerbread or lower returns the value cached by SetNumColumnsCompat, otherwise the
        /// GridView's own NumColumns.
        /// </summary>
        public int GetNumColumnsCompat()
        {
            if (DeviceHelper.IsGingerbreadOrLower)
                return num_columns;
            else
                return NumColumns;
        }

        /// <summary>
        /// On Gingerbread or lower the value is also cached so GetNumColumnsCompat can return it
        /// there.
        /// </summary>
        public void SetNumColumnsCompat(int numColumns)
        {
            if (DeviceHelper.IsGingerbreadOrLower)
            {
                num_columns = numColumns;
                SetNumColumns(numColumns);
            }
            else
                NumColumns = numColumns;
        }

        /// <summary>
        /// Stores the resource for wrappers created later and pushes it into the current wrapper,
        /// where it takes effect as filler cells are next bound.
        /// </summary>
        public void SetContentPlaceholderBackground(int resId)
        {
            content_placeholder_bg_res_id = resId;
            FixedViewGridAdapter adapter = Adapter as FixedViewGridAdapter;
            if (adapter != null)
                adapter.ContentPlaceholderBackgroundResId = content_placeholder_bg_res_id;
        }

        #endregion

        #endregion
    }
}
