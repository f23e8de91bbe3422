using Android.Content;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Selbevio.Android.UI.Adapters
{
	/// <summary>
	/// Rows of the popular screen; its artists, albums, tracks and playlists are drawn like the
	/// chart rows.
	/// </summary>
	public class PopularListAdapter : TopChartsListAdapter {
		public PopularListAdapter (Context context, ListModel<ObjectModel> list)
			: base (context, list)
		{
		}
	}
}
