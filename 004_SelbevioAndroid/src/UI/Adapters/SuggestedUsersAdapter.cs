/*
 * Binds User models to suggested-user list rows: each row gets the user's icon, name, a one-line
 * description and a following badge.
 */
using System.Linq;
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Android.UI;

namespace Selbevio.Android.UI.Adapters
{
	public class SuggestedUsersAdapter : ModelListAdapter<User, SuggestedUserListItemView>
	{
		public SuggestedUsersAdapter (Context context, ListModel<User> list) : base (context, list) {}

		protected override SuggestedUserListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return new SuggestedUserListItemView (Context, activated_listener, activated_listener);
		}
	
		protected override void PopulateView (User model, SuggestedUserListItemView view)
		{
			view.SetImageUri (model.IconUri);
			// The description falls back in order: the user's own description, then top artist
			// names joined with ", " (for example "A, B"), then the location, which may itself be
			// null or empty.
			string description = null;
			if (!string.IsNullOrEmpty (model.Description))
			{
				description = model.Description;
			}
			else if (model.TopArtists != null && model.TopArtists.Length > 0)
			{
				description = string.Join (", ", model.TopArtists.Select (artist => artist.ArtistDisplayName));
			}
			else 
			{
				description = model.Location;
			}

			view.SetText (model.Name, description, null);
			// CanUnfollow is used as the signal that the user is already followed.
			view.SetFollowing (model.CanUnfollow);
			view.SetAvailable (true);
		}
	}
}
