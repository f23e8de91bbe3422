/*
 * Shows the live events of one artist as a list. The fragment reads an object key from its
 * arguments and registers a presenter for it through the base class. It then builds the adapter
 * that the base class uses to render each LiveEvent.
 */
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Android.OS;

namespace Selbevio.Android.Fragments
{
	public class ArtistMoreLiveEventsFragment : BaseListModelFragment<MoreLiveEventsAdapter, LiveEvent, ListItemView>, IArtistMoreLiveEventsView
	{
		public ArtistMoreLiveEventsFragment ()
		{
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);

			string key = null;
			if (Arguments != null) {
				key = Arguments.GetString (NavigationManager.EXTRAS_KEY);
			}
				
			// If the fragment was created without arguments, the key stays null and is still
			// converted and passed to the presenter.
			AddPresenter (() => new ArtistMoreLiveEventsPresenter (this, (ObjectKey)key, 30));
		}

		protected override MoreLiveEventsAdapter CreateAdapter (ListModel<LiveEvent> list)
		{
			return new MoreLiveEventsAdapter (Activity, list);
		}

		public void SetCurrentScope (ScopeAction scope)
		{
		}

	}
}
