/*
 * Fills grid cells for a mixed list of albums and playlists, each showing the item's name, a
 * secondary line, its song count and its icon.
 */
using Android.Content;
using Android.Views;

using Selbevio.Android.UI;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI.Adapters {
	public class HeavyRotationListAdapter : ModelListAdapter <ObjectModel, GridListItemView> {
		
		public HeavyRotationListAdapter (Context context, ListModel <ObjectModel> list) : base (context, list)
		{
		}
		
		protected override GridListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return new GridListItemView (Context, activated_listener, action_activated_listener);
		}
		
		protected override void PopulateView (ObjectModel model, GridListItemView view)
		{
			// Albums show their artist and playlists their owner. Any other model gets no
			// secondary text and a count of 0, and a model that is not a Source passes null to
			// SetSource.
			Album album = model as Album;
			Playlist playlist = model as Playlist;
			string secondary_text = null;
			long length = 0;
			
			if (album != null) {
				secondary_text = album.ArtistDisplayName;
				length = album.Length;
			} else if (playlist != null) {
				secondary_text = playlist.OwnerName;
				length = playlist.Length;
			}
			
			view.SetSource (model as Source);
			view.SetImageUri (model.IconUri);
			view.SetText (model.Name, secondary_text, SelbevioCatalog.GetSongCountString ((int) length));
		}
	}
}
