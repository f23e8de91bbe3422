/*
 * Adapts the downloads list for the car display. It uses a single overview scope and sends both
 * item taps and item actions straight to navigation. The header reads "Downloads" or "Offline"
 * according to connectivity and is refreshed on every connection change. Loading returns the
 * collection's downloads, or an empty list when there is no user or no collection.
 */
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters {
	
	public class AutomotiveDownloadsPresenter : DownloadsPresenter {
		
		public AutomotiveDownloadsPresenter (IAutomotiveDownloadsView view, int count = 20, bool canNavigateToStationCatalog = true) : base (view, count, canNavigateToStationCatalog) {
			Session.ConnectionStatusChanged += HandleConnectionStatusChanged;
			UpdateViewHeader ();
		}

		public override void Dispose ()
		{
			Session.ConnectionStatusChanged -= HandleConnectionStatusChanged;
			base.Dispose ();
		}

		protected override ScopeAction CurrentScope {
			get { return ScopeAction.Overview; }
		}

		private void UpdateViewHeader ()
		{
			var v = View as IAutomotiveDownloadsView;
			if (v != null) {
				v.HeaderText = Session.IsSelbevioServiceAccessible ? Vernacular.Catalog.GetString ("Downloads") : Vernacular.Catalog.GetString ("Offline");
			}
		}

		/// <summary>
		/// A missing user returns an empty list already marked done, while a missing collection
		/// sets the error state and returns an empty list that is not marked done.
		/// </summary>
		protected override ListModel<ObjectModel> Load (SelbevioResultCallback<ListModel<ObjectModel>> callback, int index = 0, bool useCache = false) {

			// bail out here if the user isn't defined
			if (user == null) {
				var list = new ListModel<ObjectModel> ();
				list.DoneLoading (true);
				return list;
			}

			View.SetEmptyText(Vernacular.Catalog.GetString("Download music via the [product_name] mobile app to listen when you don’t have a signal."), null);

			if (collection == null) {
				View.State = ListViewState.Error;
				return new ListModel<ObjectModel> ();
			}
			return collection.GetDownloads (callback);
		}

		private void HandleConnectionStatusChanged (object sender, ConnectionStatusArgs e)
		{
			UpdateViewHeader ();
		}

		/// <summary>
		/// Tapping an item and activating its action both just navigate to it; no action menu is
		/// offered.
		/// </summary>
		protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item)
		{
			NavigationManager.Navigate (item);
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, ObjectModel item, object userData)
		{
			NavigationManager.Navigate (item);
		}

		/// <summary>
		/// A single Overview scope, built anew on each read.
		/// </summary>
		protected override IList<ScopeAction> Scopes
		{
			get { return new List<ScopeAction> (new [] { ScopeAction.Overview }); }
		}
	}
}
