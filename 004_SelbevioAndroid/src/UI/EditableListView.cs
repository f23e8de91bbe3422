/*
 * Lets the user reorder rows by dragging and delete them. OnItemSelectionStart records the row
 * being dragged, and OnTouchEvent then swaps that item, through the adapter, with whichever row is
 * under the finger. On release it tells the adapter once that the order changed. OnDeletion asks
 * the adapter to delete a row's item, and without a drag in progress touches go to the normal
 * ListView handling.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// Playlist editor list: a row's reorder handle starts a drag that moves the track with the
    /// finger, and a row's delete button removes it.
    /// </summary>
    public class EditableListView : ListView
    {
        /// <summary>
        /// InvalidPosition while no drag is in progress; otherwise the current position of the
        /// dragged item.
        /// </summary>
        int dragged_position = AdapterView.InvalidPosition;
        /// <summary>
        /// Set by any swap during the current drag and cleared when the next drag starts.
        /// </summary>
        bool order_changed;

        public EditableListView (Context context) : base (context)
        {
        }

        public EditableListView (Context context, IAttributeSet attrs) : base (context, attrs)
        {
        }

        public EditableListView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
        }

        /// <summary>
        /// The track adapter, also when the list wrapped it with its header and footer rows.
        /// </summary>
        public EditableTrackListAdapter EditableAdapter {
            get {
                // ListView wraps its adapter in a HeaderViewListAdapter once header or footer rows
                // are added.
                var wrapper = Adapter as HeaderViewListAdapter;
                return (wrapper != null ? wrapper.WrappedAdapter : Adapter) as EditableTrackListAdapter;
            }
        }

        /// <summary>
        /// The visible row showing the item with this id, or null.
        /// </summary>
        public View GetViewForID (long id)
        {
            var adapter = EditableAdapter;
            if (adapter == null) {
                return null;
            }
            for (int i = 0; i < ChildCount; i++) {
                // Child i shows position FirstVisiblePosition + i: with 10 as the first visible
                // position and 5 children, positions 10 to 14 are checked.
                if (adapter.GetItemId (FirstVisiblePosition + i) == id) {
                    return GetChildAt (i);
                }
            }
            return null;
        }

        public void OnItemSelectionStart (View row)
        {
            dragged_position = GetPositionForView (row);
            order_changed = false;
        }

        public void OnDeletion (View row)
        {
            var position = GetPositionForView (row);
            if (position != AdapterView.InvalidPosition && EditableAdapter != null) {
                EditableAdapter.DeleteItem (position);
            }
        }

        public override bool OnTouchEvent (MotionEvent e)
        {
            if (dragged_position == AdapterView.InvalidPosition || EditableAdapter == null) {
                return base.OnTouchEvent (e);
            }

            switch (e.Action) {
            case MotionEventActions.Move:
                // Dragging from row 3 onto row 4 swaps them and moves dragged_position to 4, so a
                // further move onto row 5 swaps again. A refused swap leaves the drag where it
                // was.
                var target = PointToPosition ((int)e.GetX (), (int)e.GetY ());
                if (target != AdapterView.InvalidPosition && target != dragged_position &&
                    EditableAdapter.SwapTracksAndKeysFromAdapter (dragged_position, target)) {
                    dragged_position = target;
                    order_changed = true;
                    EditableAdapter.NotifyDataSetChanged ();
                }
                break;
            case MotionEventActions.Up:
            case MotionEventActions.Cancel:
                dragged_position = AdapterView.InvalidPosition;
                if (order_changed) {
                    EditableAdapter.OrderChanged ();
                }
                break;
            }
            // Moves are consumed here while dragging, so the list does not scroll under the
            // finger.
            return true;
        }
    }
}
