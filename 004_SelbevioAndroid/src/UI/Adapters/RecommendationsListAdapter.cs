/*
 * Renders recommended albums, playlists and stations as grid items, using a tablet-specific layout
 * and applying ChangeAlpha(0.1f) on phones. PopulateView resets the overlay and passes an icon
 * resource on every call, so values left on a recycled view by its previous item are replaced. It
 * then sets the text, the image and that icon.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;

using Selbevio.Android.Util;

namespace Selbevio.Android.UI.Adapters
{
	public class RecommendationsListAdapter : ModelListAdapter<Source, GridListItemView> {
		public RecommendationsListAdapter (Context context, ListModel<Source> list)
			: base (context, list)
		{
		}

		protected override GridListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			if (DeviceHelper.IsTablet) {
				// Tablets inflate ListGridItemView, and phones use the view's default layout.
				return new GridListItemView (Context, Resource.Layout.ListGridItemView, activated_listener, action_activated_listener);
			}
			
			return new GridListItemView (Context, activated_listener, action_activated_listener);
		}

		protected override void RecycleView (View view)
		{
			base.RecycleView (view);
			
			if (!DeviceHelper.IsTablet) {
				// Phones apply ChangeAlpha(0.1f) both here and at the start of PopulateView.
				view.ChangeAlpha(0.1f);
			}
		}
		
		protected override void PopulateView (Source model, GridListItemView view)
		{
			var album = model as Album;
			var playlist = model as Playlist;
			var station = model as Station;
			
			string secondary = null;
			string tertiary = null;
			int icon_resource = 0;
			
			view.OverlayResource = 0;

			if (!DeviceHelper.IsTablet) {
				view.ChangeAlpha (0.1f);
			}
			
			if (album != null) {
				secondary = album.ArtistDisplayName;
				// A zero length gives no third line instead of a count of 0.
				tertiary = (album.Length != 0) ? SelbevioCatalog.GetSongCountString ((int) album.Length) : null;
			} else if (playlist != null) {
				secondary = playlist.OwnerName;
				tertiary = (playlist.Length != 0) ? SelbevioCatalog.GetSongCountString ((int) playlist.Length) : null;
			} else if (station != null) {
				tertiary = station.GetDescriptiveText ();
				// Stations show their descriptive text and the instant_mix icon; icon_resource
				// stays 0 for other types but is still passed below.
				icon_resource = Resource.Drawable.instant_mix;
			}
			
			view.SetSource (model, null, false);
			view.SetImageUri (model.IconUri);
			view.SetText (model.Name, secondary, tertiary);
			view.SetPrimaryTextIcon (icon_resource, 0, 0, 0);
		}
	}
}
