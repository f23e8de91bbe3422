/*
 * A click and long-click listener for list item views. It reads the ListItemPositionInfo stored in
 * the view's Tag and fetches the model from the adapter by list position. It then calls whichever
 * callback was supplied, passing the source position (or the list position when none is set), the
 * section and the item; the second callback form also receives the clicked view.
 */
using System;
using Android.Runtime;
using Android.Views;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.UI
{
    public class ListActivationListener<TModel, TView> : Java.Lang.Object, View.IOnClickListener, View.IOnLongClickListener where TView : View
    {
        readonly BaseListAdapter<TModel,TView> adapter;
        readonly Action<object, int, int, TModel> action;
        /// <summary>
        /// Each constructor sets exactly one of the two callbacks; the other stays null.
        /// </summary>
        readonly Action<object, int, int, TModel, object> user_data_action;

        public ListActivationListener(BaseListAdapter<TModel,TView> adapter, Action<object, int, int, TModel> action)
        {
            this.adapter = adapter;
            this.action = action;
        }

        public ListActivationListener(BaseListAdapter<TModel,TView> adapter, Action<object, int, int, TModel, object> action)
        {
            this.adapter = adapter;
            this.user_data_action = action;
        }

        public virtual bool OnLongClick(View view)
        {
            // Long clicks run the same handler and return true, so the long press counts as
            // consumed.
            OnClick(view);
            return true;
        }

        public virtual void OnClick(View view)
        {
            if (action == null && user_data_action == null)
                return;

            // Disabled views, views without a Tag and a missing adapter are ignored.
            if (view == null || view.Tag == null || adapter == null || !view.Enabled)
                return;

            var position_info = view.Tag as ListItemPositionInfo;

            var item = adapter[position_info.PositionInList];

            int activationPosition = 0;

            // -1 means no source position: e.g. PositionInList 5 with PositionInSource -1 gives 5,
            // while PositionInSource 3 gives 3.
            if (position_info.PositionInSource == -1) {
                activationPosition = position_info.PositionInList;
            } else {
                activationPosition = position_info.PositionInSource;
            }

            if (action != null) {
                action(this, activationPosition, position_info.Section, item);
            } else if (user_data_action != null) {
                user_data_action(this, activationPosition, position_info.Section, item, view);
            }
        }
    }
}
