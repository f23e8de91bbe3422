using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// A user's favorites (the signed-in user's when no key is given), by scope: artists get the
	/// sectioned artist list, every other scope the mixed list. A personalized radio row heads it.
	/// </summary>
	public class FavoritesFragment : BaseCollectionFragment<ModelListAdapter<ObjectModel, ListItemView>, ObjectModel, ListItemView>, IFavoritesView
	{
		public FavoritesFragment ()
		{
		}

		protected override int ListLayout {
			get { return Resource.Layout.favorites_view; }
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			string userKey = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_KEY);
			AddPresenter (() => new FavoritesPresenter (this, userKey));
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.CreateView (inflater, container, savedInstanceState);
			var list = AdapterView as ListView;
			if (list != null) {
				list.AddHeaderView (CreatePersonalizedRadioView ());
			}
			return view;
		}

		protected override ModelListAdapter<ObjectModel, ListItemView> CreateAdapter (ListModel<ObjectModel> list)
		{
			if (ShowGrid) {
				return new PlaySequenceListAdapter (Activity, list);
			} else {
				return new BaseCollectionArtistListAdapter (Activity, list);
			}
		}

		/// <summary>
		/// A new scope drops the adapter, so the next list builds the adapter for that scope.
		/// </summary>
		public void SetCurrentScope (ScopeAction scope)
		{
			if (scope != current_scope) {
				current_scope = scope;
				Adapter = null;
			}
		}
	}
}
