/*
 * Fills search suggestion rows with each model's icon and name, using round-avatar rows, and sets
 * a badge only for models that are sources.
 */
using Syroza.Selbevio.Data.Models;
using Android.Content;
using Android.Views;
using Syroza.Selbevio.Data;
using Selbevio.Android.UI;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI.Adapters
{
	/// <summary>
	/// Shows search suggestions in the editing toolbar.
	/// </summary>
	public class ArtistSearchSuggestionsAdapter : ModelListAdapter<ObjectModel, ListItemView>
	{
		public ArtistSearchSuggestionsAdapter(Context context, ListModel<ObjectModel> list)
			: base(context, list)
		{
		}

		protected override ListItemView CreateView(int position, View.IOnClickListener activated_listener,
			global::Android.Views.View.IOnClickListener action_activated_listener)
		{
			// CircleListItemView rounds loaded images, so suggestions appear as circular avatars.
			return new CircleListItemView(Context, activated_listener, action_activated_listener);
		}

		protected override void PopulateView(ObjectModel model, ListItemView view)
		{
			view.SetImageUri(model.IconUri);
			// Only the name line is used; both secondary lines get null.
			view.SetText(model.Name, null, null);
			if (model is Source)
			{
				view.SetBadgeIcon(((Source)model).GetBadgeState());
			}
		}
	}
}
