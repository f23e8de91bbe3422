/*
 * Shows the popular list as grid cells, keeping all of the row adapter's behavior and changing
 * only the view it creates.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Selbevio.Android.UI.Adapters
{
	/// <summary>
	/// The popular screen's items drawn as grid cells (tablets).
	/// </summary>
	public class PopularGridAdapter : PopularListAdapter {
		public PopularGridAdapter (Context context, ListModel<ObjectModel> list)
			: base (context, list)
		{
		}

		/// <summary>
		/// Each cell gets both click listeners, and filling the cell is left to the inherited
		/// adapter code.
		/// </summary>
		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return new GridListItemView (Context, activated_listener, action_activated_listener);
		}
	}
}
