/*
 * Supplies the shared GetView flow for list and grid adapters. It takes a recycled view or asks
 * the subclass to create one, sizes grid cells from the parent's column count, stores the row
 * position in the view's Tag, passes on the current scroll state and then has the subclass fill
 * the view. Subclasses provide the indexer, Count, CreateView and PopulateView. The two click
 * listeners are built once and shared by all created views.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Hyena;

using Syroza.Selbevio;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.UI.Adapters {
	public abstract class BaseListAdapter <TModel, TView> : BaseAdapter <TModel>, IListViewEvents <TModel>, IScrollStateAware where TView : View {
		
		const string TAG = "BaseListAdapter";

		public event Action <object, int, int, TModel> ItemActivated;
		public event Action <object, int, int, TModel, object> ItemActionActivated;
		
		/// <summary>
		/// Created on the first GetView call and reused for every later row.
		/// </summary>
		ListActivationListener <TModel, TView> activated_listener;
		ListActivationListener <TModel, TView> action_activated_listener;
		
		/// <summary>
		/// Last computed cell width, together with the column count and grid width it came from, so
		/// the width is recomputed only when one of those changes.
		/// </summary>
		int cell_width;
		int num_columns;
		int grid_width;
		
		public ScrollState ScrollState {
			get ;
			set ;
		}
		
		protected Context Context { get; private set; }
		protected LayoutInflater Inflater { get; private set; }
		
		protected BaseListAdapter (Context context)
		{
			Context = context;
			Inflater = LayoutInflater.From (context);
		}
		
		/// <summary>
		/// After this call, Context and Inflater are null for any later use by subclasses.
		/// </summary>
		public virtual void OnDestroy ()
		{
			Context = null;
			Inflater = null;
		}
		
		public override long GetItemId (int position)
		{
			TModel model = this [position];
			// The id is the model's hash code, or 0 for a null model.
			return (model != null) ? model.GetHashCode () : 0;
		}
		
		public override global::Android.Views.View GetView (int position, global::Android.Views.View convertView, ViewGroup parent)
		{
			TModel model = this [position];
			TView view = convertView as TView;
			
			// Each listener receives the delegate that ItemActivated or ItemActionActivated holds
			// at this first call.
			if (activated_listener == null) {
				activated_listener = new ListActivationListener <TModel, TView> (this, ItemActivated);
				action_activated_listener = new ListActivationListener<TModel, TView> (this, ItemActionActivated);
			}
			
			view = view ?? CreateView (position, activated_listener, action_activated_listener);
			
			// Grid items get a cell width from the parent's columns, and nested adapter views get
			// the parent's measured width.
			if (view is GridListItemView) {
				ComputeCellWidth (parent);
				(view as GridListItemView).CellWidth = cell_width;
			} else if (view is INestedAdapterView) {
				(view as INestedAdapterView).SetParentWidth (parent.MeasuredWidth);
			}
			
			// A recycled view keeps its position info object, which is updated in place; a fresh
			// view gets a new object.
			var position_info = view.Tag as ListItemPositionInfo;
			
			if (position_info != null) {
				position_info.PositionInList = position;
			} else {
				position_info = new ListItemPositionInfo (position, -1, 0);
			}
			
			view.Tag = UpdatePositionInfo (position_info);
			
			var list_item = view as IListViewItem;
			
			if (list_item != null) {
				list_item.SetScrollState (ScrollState);
			}
			
			PopulateView (model, view);
			return view;
		}
		
		/// <summary>
		/// Hook for subclasses to adjust position info before it is stored in the Tag. The default
		/// returns it unchanged.
		/// </summary>
		protected virtual ListItemPositionInfo UpdatePositionInfo (ListItemPositionInfo info)
		{
			return info;
		}
		
		protected abstract TView CreateView (int position, View.IOnClickListener activatedListener, View.IOnClickListener actionActivatedListener);
		protected abstract void PopulateView (TModel model, TView view);
		
		void ComputeCellWidth (View view)
		{
			// The column count comes from a GridView or an INumColumnAware parent and is 1
			// otherwise. This local shadows the field, hence the this. prefix below.
			int num_columns = 1;
	
			var grid = view as GridView;
	
			if (grid != null) {
				num_columns = grid.NumColumns;
			} else if (view is INumColumnAware) {
				num_columns = (view as INumColumnAware).NumColumns;
			}
	
			// With 0 columns no width can be derived, so the previous cell_width is left in place.
			if (num_columns == 0) {
				Log.Warning (TAG, "Cannot compute cell width, view returned column count of 0");
				return;
			}
		
			var grid_width = view.MeasuredWidth;
	
			// An unmeasured parent reports 0, so a positive layout width is used instead.
			if (grid_width == 0 && view.LayoutParameters != null && view.LayoutParameters.Width > 0) {
				grid_width = view.LayoutParameters.Width;
			}
		
			if (this.num_columns != num_columns || this.grid_width != grid_width) {
				this.num_columns = num_columns;
				this.grid_width = grid_width;
				// For example, 1080 px over 3 columns gives 360, and 1000 over 3 gives 333.33,
				// rounded to 333.
				this.cell_width = (int)Math.Round ((float)grid_width / num_columns);
			}
		}}
}
