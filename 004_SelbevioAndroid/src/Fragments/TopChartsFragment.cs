/*
 * Shows top charts in either a grid or a list, chosen by which child of a two-child ViewSwitcher
 * is displayed. TopChartsPresenter gets the grid column count from resources. SetCurrentScope
 * flips the switcher, and CreateAdapter builds a grid or list adapter to match the child that is
 * shown.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;

using Util;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.UI;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.Localization;
using Android.Content.Res;
using Android.Util;
using Android.Graphics;

namespace Selbevio.Android.Fragments
{
	public class TopChartsFragment
		: BaseGridModelFragment<TopChartsListAdapter, ObjectModel, ListItemView>
		, ITopChartsView
	{
		ViewSwitcher switcher;

		/// <summary>
		/// Child 0 of the switcher is the grid and child 1 is the list.
		/// </summary>
		private bool ShowGrid { get { return switcher.DisplayedChild == 0; } }

		protected override int ListLayout { get { return Resource.Layout.top_charts_fragment; } }


		// ====== Presenter Methods ======


		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);

			AddPresenter (() => new TopChartsPresenter (this, Resources.GetInteger(Resource.Integer.top_charts_folders_grid_columns)));
		}


		// ====== View Methods ======


		protected override View CreateView ( LayoutInflater inflater, ViewGroup parent, Bundle onSaveInstanceState )
		{
			var view = base.CreateView (inflater, parent, onSaveInstanceState);

			switcher = view.FindViewById<ViewSwitcher> (Resource.Id.view_switcher);

			return view;
		}

		protected override void DestroyView ()
		{
			switcher = null;
			base.DestroyView ();
		}

		protected override TopChartsListAdapter CreateAdapter (ListModel<ObjectModel> list)
		{
			// TopChartsGridAdapter is cast to the list adapter type so that both branches have the
			// same type.
			return ShowGrid ? (TopChartsListAdapter)new TopChartsGridAdapter (Activity, list) : new TopChartsListAdapter(Activity, list);
		}

		public void SetCurrentScope(ScopeAction scope)
		{
			// For example, if the grid is shown and the scope is not Playlists, show_grid is
			// false, so AdapterView moves to the list child and the switcher shows it.
			var show_grid = scope == ScopeAction.Playlists;
			if (show_grid != ShowGrid) {
				AdapterView = switcher.NextView as AbsListView;
				switcher.ShowNext ();
			}
		}
	}
}
