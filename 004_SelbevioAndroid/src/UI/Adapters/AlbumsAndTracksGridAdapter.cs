/*
 * Binds albums and tracks to grid cells for an artist collection: each cell is built with the
 * adapter's click listeners and then given the model as its source.
 */
using Syroza.Selbevio.Data;
using Android.Content;
using Syroza.Selbevio.Data.Models;
using Android.Views;
using Syroza.Selbevio.UI;
using Selbevio.Android.UI;

namespace Selbevio.Android.UI.Adapters
{
	/// <summary>
	/// ModelListAdapter for artist collection albums and tracks grid views
	/// </summary>
	public class AlbumsAndTracksGridAdapter : ModelListAdapter<ObjectModel, GridListItemView>
	{
		

		public AlbumsAndTracksGridAdapter(Context context, ListModel<ObjectModel> list)
			: base(context, list)
		{

		}

		protected override GridListItemView CreateView(int position, View.IOnClickListener activated_listener,
			View.IOnClickListener action_activated_listener)
		{
			return new GridListItemView(Context, activated_listener, action_activated_listener);
		}

		protected override void PopulateView(ObjectModel album, GridListItemView view)
		{
			// A model that is not a Source reaches SetSource as null.
			view.SetSource (album as Source);
		}
	}
}
