/*
 * Binds albums and tracks to list rows and fills the two secondary text fields with values that
 * depend on the model's type.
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
	/// ModelListAdapter for artist collection albums and tracks views
	/// </summary>
	public class AlbumsAndTracksListAdapter : ModelListAdapter<ObjectModel, ListItemView>
	{
		public AlbumsAndTracksListAdapter(Context context, ListModel<ObjectModel> list)
			: base(context, list)
		{
		}

		protected override ListItemView CreateView(int position, View.IOnClickListener activated_listener, 
			View.IOnClickListener action_activated_listener)
		{
			return new ListItemView(Context, activated_listener, actionActivatedListener: action_activated_listener);
		}

		protected override void PopulateView(ObjectModel model, ListItemView view)
		{
			var album = model as Album;
			var track = model as Track;
			// Models that are neither Album nor Track keep both secondary lines empty and show
			// only their name.
			var extra_text = string.Empty;
			var additional_text = string.Empty;
			if (album != null)
			{
				// Albums show their song count and release year, while tracks show their album
				// name and duration.
				extra_text = album.GetSongCountString();
				additional_text = album.ReleaseDate.Year.ToString();
			}
			else if (track != null)
			{
				extra_text = track.AlbumName;
				additional_text = track.DurationString;
			}

			// When the model has no image, the fallback icon is tinted.
			view.UpdateIconForModel(model, tintWhenNoImage: true);
			view.SetText(model.Name, extra_text, additional_text);
			// Models that are not a Source pass null here.
			view.SetSource(model as Source);
		}
	}
}
