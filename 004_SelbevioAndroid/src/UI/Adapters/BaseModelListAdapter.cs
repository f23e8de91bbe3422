/*
 * Tracks which model each list row is currently showing, so that the map can call PopulateView
 * with a model and view pair. On every GetView call, a reused row is first reset by cancelling its
 * animation and clearing any badge animation state. It is then detached from the model it showed
 * before. Next the base adapter builds the row, and finally the row is linked to the model at the
 * requested position.
 */
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Android.Content;
using Android.Views;
using Android.Views.Animations;

namespace Selbevio.Android.UI.Adapters
{
    public abstract class BaseModelListAdapter<TModel, TView> : BaseListAdapter<TModel, TView>
        where TModel : ObjectModel
        where TView : View
    {
        const string TAG = "BaseModelListAdapter";

        ModelViewMap<TModel, TView> model_view_map;

        protected BaseModelListAdapter (Context context) : base(context)
        {
            // The map's callback hands its model and view arguments straight to PopulateView, so
            // subclasses only implement PopulateView.
            model_view_map = new ModelViewMap<TModel, TView> ((o, args) => PopulateView (args.Model, args.View));
        }

        public override void OnDestroy ()
        {
            // The map is disposed before base teardown, so no model or view pair can reach
            // PopulateView while the base adapter shuts down.
            model_view_map.Dispose ();
            base.OnDestroy ();
        }
        
        protected virtual void RecycleView (View view)
        {
            if (view.Animation != null) {
                view.Animation.Cancel ();
            }
            var list_item = view as IListViewItem;
            if (list_item != null) {
                list_item.ResetBadgeAnimationState ();
            }
        }

        public override View GetView (int position, View convertView, ViewGroup parent)
        {
            if (convertView != null) {
                RecycleView (convertView);
            }
            TModel model = this[position];
            // This is null when the recycled view is not a TView, and then there is no old
            // association to remove.
            TView view = convertView as TView;
            if (view != null) {
                // Detaching before Associate keeps a reused row from staying linked to the model
                // it showed at its previous position.
                model_view_map.Dissociate (view);
            }
            view = base.GetView (position, convertView, parent) as TView;
            model_view_map.Associate (model, view);
            return view;
        }
    }
}
