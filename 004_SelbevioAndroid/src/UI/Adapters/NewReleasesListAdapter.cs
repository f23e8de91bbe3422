/*
 * Fills grid cells for a list of albums, each showing the album name, its artist display name, its
 * song count and its icon.
 */
using Android.Content;
using Android.Views;

using Selbevio.Android.UI;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI.Adapters {
	public class NewReleasesListAdapter : ModelListAdapter <Album, GridListItemView> {
		
		public NewReleasesListAdapter (Context context, ListModel <Album> list) : base (context, list)
		{
		}
		
		protected override GridListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return new GridListItemView (Context, activated_listener, action_activated_listener);
		}
		
		protected override void PopulateView (Album model, GridListItemView view)
		{
			view.SetSource (model);
			view.SetImageUri (model.IconUri);
			
			var secondary_text = model.ArtistDisplayName;
			
			// Length is narrowed to int for the song count string.
			view.SetText (model.Name, secondary_text, SelbevioCatalog.GetSongCountString ((int) model.Length));
		}
	}
}
