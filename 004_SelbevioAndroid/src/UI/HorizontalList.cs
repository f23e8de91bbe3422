/*
 * A horizontally scrolling row that builds one child view per adapter item inside a single
 * horizontal LinearLayout. Setting Adapter moves the data-set observer from the old adapter to the
 * new one and rebuilds the children. After that, the observer rebuilds on every data change, and
 * on invalidation it first scrolls back to the start. A rebuild offers existing children to the
 * adapter for reuse and removes any extra ones. Scroll changes and each touch the view handles or
 * intercepts are reported through the Scrolled and AnyTouch events.
 */
using System;

using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;
using Android.Widget;

using Selbevio.Android.UI;

namespace Selbevio.Android.UI
{
    public class HorizontalList : HorizontalScrollView, INumColumnAware, IAdapterView
    {
        LinearLayout children_container;
        HorizontalListDataSetObserver data_set_observer;
        IListAdapter adapter;
        int num_columns = 1;

        public HorizontalList(Context context) : base(context)
        {
        }
        public HorizontalList(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
        public HorizontalList(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public IListAdapter Adapter {
            get {
                return adapter;
            }
            set {
                // The observer is created on the first assignment and then reused, so
                // unregistering always removes the instance that was registered.
                data_set_observer = data_set_observer ?? new HorizontalListDataSetObserver (this);

                // Assigning the same adapter again does nothing, so the observer is never
                // registered twice.
                if(adapter != value) {
                    if(adapter != null)
                        this.adapter.UnregisterDataSetObserver (data_set_observer);
                    adapter = value;
                    BuildChildViews ();
                    if(adapter != null)
                        this.adapter.RegisterDataSetObserver (data_set_observer);
                }
            }
        }

        public int NumColumns {
            get {
                return num_columns;
            }
            set {
                num_columns = value;
            }
        }

        public View GetItemViewAt (int position)
        {
            if(children_container == null)
                return null;

            // Positions map directly to the container's children, and an out-of-range index
            // returns null instead of throwing.
            if(position >= children_container.ChildCount || position < 0)
                return null;

            return children_container.GetChildAt (position);
        }

        void BuildChildViews ()
        {
            // The container is created and added only on the first rebuild, so the scroll view
            // keeps a single child.
            if(children_container == null) {
                children_container = new LinearLayout (Context);
                children_container.Orientation = Orientation.Horizontal;
                this.AddView (children_container);
            }

            if(Adapter != null) {
                View recycledView = null;
                for(int c = 0; c < Adapter.Count; ++c) {
                    // The child at the same index is offered for reuse, and positions past the
                    // current children get null.
                    if(c < children_container.ChildCount) {
                        recycledView = children_container.GetChildAt (c);
                    } else {
                        recycledView = null;
                    }

                    var item_container = Adapter.GetView (c, recycledView, this);
                    // A view with no parent is new: it replaces the offered child at c, or it is
                    // appended when nothing was offered. An attached view, such as the reused one,
                    // stays where it is. For example, with 3 children and 5 items, positions 0–2
                    // may reuse and 3–4 are appended.
                    if(item_container.Parent == null) {
                        if(recycledView != null) {
                            children_container.RemoveViewAt (c);
                            children_container.AddView (item_container, c);
                        } else {
                            children_container.AddView (item_container);
                        }
                    }
                }

                // Children left over from a longer earlier data set are removed from the end. With
                // 5 children and 3 items, indexes 4 and then 3 are removed.
                if(Adapter.Count < children_container.ChildCount) {
                    while(children_container.ChildCount > Adapter.Count) {
                        children_container.RemoveViewAt (children_container.ChildCount - 1);
                    }
                }
            }
        }

        public event EventHandler<View.TouchEventArgs> AnyTouch;

        void OnAnyTouch (bool handled, MotionEvent e)
        {
            // Copying the handler to a local means a handler removed between the check and the
            // call is never invoked as null.
            var handler = AnyTouch;

            if(handler != null) {
                handler (this, new View.TouchEventArgs (handled, e));
            }
        }
        public event EventHandler Scrolled;

        protected override void OnScrollChanged (int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged (l, t, oldl, oldt);

            var handler = Scrolled;

            if(handler != null)
                handler (this, EventArgs.Empty);
        }

        public override bool OnTouchEvent (MotionEvent ev)
        {
            // The event is raised after the base call so listeners learn whether the scroll view
            // consumed the touch.
            var result = base.OnTouchEvent (ev);

            OnAnyTouch (result, ev);

            return result;
        }

        public override bool OnInterceptTouchEvent (MotionEvent ev)
        {
            // Intercepted touches are reported too, so AnyTouch sees events even when they go on
            // to child views.
            var result = base.OnInterceptTouchEvent (ev);

            OnAnyTouch (result, ev);

            return result;
        }

        class HorizontalListDataSetObserver : DataSetObserver
        {
            HorizontalList list;

            public HorizontalListDataSetObserver(HorizontalList list)
            {
                this.list = list;
            }

            public override void OnChanged ()
            {
                list.BuildChildViews ();
            }

            public override void OnInvalidated ()
            {
                // When data is invalidated, the row scrolls back to the left edge before
                // rebuilding.
                list.ScrollX = 0;
                list.BuildChildViews ();
            }
        }
    }
}
