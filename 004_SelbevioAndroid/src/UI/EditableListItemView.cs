using System;
using Android.Content;
using Android.Views;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// Track row of the playlist editor: in edit mode it shows a delete button and a reorder
    /// handle, which report the row to the list's delete and drag actions.
    /// </summary>
    public class EditableListItemView : ListItemView
    {
        readonly View delete_button;
        readonly View reorder_handle;
        readonly View progress;
        Action<View> on_deletion;
        Action<View> on_selection_start;

        public EditableListItemView (Context context, View.IOnClickListener activatedListener = null, View.IOnClickListener actionActivatedListener = null)
            : base (context, Resource.Layout.editable_list_item, activatedListener, actionActivatedListener)
        {
            delete_button = FindViewById<View> (Resource.Id.delete_button);
            reorder_handle = FindViewById<View> (Resource.Id.track_reorder);
            progress = FindViewById<View> (Resource.Id.image_progress);

            if (delete_button != null) {
                delete_button.Click += (s, e) => {
                    if (on_deletion != null) {
                        on_deletion (this);
                    }
                };
            }
            if (reorder_handle != null) {
                reorder_handle.Touch += (s, e) => {
                    if (e.Event.Action == MotionEventActions.Down && on_selection_start != null) {
                        on_selection_start (this);
                    }
                    // The move itself goes on to the list, which drags the row.
                    e.Handled = false;
                };
            }
        }

        public void SetItemSwitcherActions (Action<View> onDeletion, Action<View> onItemSelectionStart)
        {
            on_deletion = onDeletion;
            on_selection_start = onItemSelectionStart;
        }

        public void CheckEditMode (bool isEditMode)
        {
            SetVisibility (isEditMode, delete_button, reorder_handle);
        }

        public void SetProgressVisible (bool visible)
        {
            SetVisibility (visible, progress);
        }
    }
}
