/*
 * Shows a paged list of search results in the car UI, built on the paging list base that supplies
 * the list and adapter plumbing. CreateView inflates an automotive header into a stub and reads
 * the query from the fragment arguments. CreatePresenters registers a result list presenter built
 * from that query. Header text arrives through HeaderText, possibly before the header view exists,
 * so it is stored and applied whenever the view is available.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Widget;

using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments {

	public class AutomotiveSearchResultFragment : BasePagingListModelFragment<AutomotiveSourceListAdapter, ObjectModel, ListItemView>, IAutomotiveSearchResultListView {

		string query;
		TextView header_text_view;
		string header_text;

		#region Properties

		public bool IsStationSearch { get; private set; }

		public event Action<object, object> PlayButtonClicked;

		/// <summary>
		/// Write-only. It stores the text and applies it at once if the header view exists.
		/// CreateView reapplies the stored text only when Arguments is non-null.
		/// </summary>
		public string HeaderText {
			set {
				header_text = value;
				UpdateHeaderText ();
			}
		}
		#endregion

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.CreateView (inflater, container, savedInstanceState);

			var header_stub = view.FindViewById<ViewStub> (Resource.Id.automotive_header_stub);
			header_stub.LayoutResource = Resource.Layout.automotive_header;
			var header_view = header_stub.Inflate ();

			header_text_view = header_view.FindViewById<TextView> (Resource.Id.automotive_header_text_view);

			if (Arguments != null) {
				query = Arguments.GetString (NavigationManager.EXTRAS_QUERY);
				UpdateHeaderText ();
			}

			SetEmptyImage (Resource.Drawable.icon_generalerror_hero);

			return view;
		}

		void UpdateHeaderText ()
		{
			// Guards against HeaderText being set before CreateView has found the header text
			// view.
			if (header_text_view != null)
				header_text_view.Text = header_text;
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			// The factory lambda reads the query field when it runs, not when it is registered.
			AddPresenter (() => new AutomotiveSearchResultListPresenter (this, query, 10, true));
		}

		protected override AutomotiveSourceListAdapter CreateAdapter (ListModel<ObjectModel> list)
		{
			return new AutomotiveSourceListAdapter (Activity, list);
		}
	}
}
