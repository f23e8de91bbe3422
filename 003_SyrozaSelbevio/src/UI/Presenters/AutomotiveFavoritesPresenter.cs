/*
 * Shows the user's favorites on the car display, with artists removed from the list. Loading asks
 * the collection for a page of favorites and hooks the list's Loaded event once; when it fires,
 * the handler filters out artists and passes the filtered list to the caller's callback. Banners,
 * scopes, secondary text and item actions are turned off as no-ops.
 */
using System;
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;

namespace Syroza.Selbevio.UI.Presenters {

	// Favorites presenter adjusted for the automotive interface.

	public class AutomotiveFavoritesPresenter : BaseCollectionPresenter<Syroza.Selbevio.UI.Views.IFavoritesView> {

		/// <summary>
		/// Page size; a value of zero or less would send a null count in Load.
		/// </summary>
		private int list_count = 30;

		public AutomotiveFavoritesPresenter (Syroza.Selbevio.UI.Views.IFavoritesView view) : base (view, Session.CurrentUser) {
			Load ();
		}

		protected override Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.ObjectModel> Load (Syroza.Selbevio.Net.SelbevioResultCallback<Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.ObjectModel>> callback, int index = 0, bool useCache = true) {
			
			// bail out here if the user isn't defined
			if (user == null) {
				var list = new ListModel<ObjectModel> ();
				list.DoneLoading (true);
				return list;
			}

			View.SetEmptyText(Vernacular.Catalog.GetString("Start adding favorites via the [product_name] mobile app."), null);
			// Example: index 0 sends a null offset, so the first page is requested without one;
			// index 30 sends offset 30.
			var offset = index > 0 ? index : (int?)null;
			var count = list_count > 0 ? list_count : (int?)null;
			// The callback given to GetFavorites does nothing; the caller's callback is instead
			// called from favoritesLoaded, after the artists are removed.
			var data = collection.GetFavorites (new SelbevioResultCallback<ListModel<ObjectModel>> (x => {}), null, null, offset, count, useCache);
			EventHandler<ModelLoadedEventArgs> favoritesLoaded = null;
			// The handler first removes itself, so the filter and callback run only once per Load
			// call.
			favoritesLoaded = (sender, args) =>
			{
				data.Loaded -= favoritesLoaded;

				// Removes artists from the list while enumerating a copy of it.
				foreach (var item in new List<ObjectModel> (data))
				{
					var artist = item as Artist;
					if (artist != null)
					{
						data.Remove(item);
					}
				}

				callback(new SelbevioResult<ListModel<ObjectModel>> { Result = data });
			};

			data.Loaded += favoritesLoaded;
			return data;
		}

		/// <summary>
		/// No scopes and a scope of None, so the view shows no scope selector.
		/// </summary>
		protected override IList<ScopeAction> Scopes {
			get {
				return null;
			}
		}

		protected override ScopeAction CurrentScope {
			get { return ScopeAction.None; }
		}
		
		protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item) {
			NavigationManager.Navigate (item);
		}

		/// <summary>
		/// No secondary station text is shown in the car interface.
		/// </summary>
		public override string GetSecondaryStationText()
		{
			return string.Empty;
		}

		protected override void UpdateBanner()
		{
			// nothing needs to be done
		}

		protected override void view_DismissBannerActivated(object sender, System.EventArgs e)
		{
			// no op
		}

		protected override void SetViewErrorText()
		{
			// no op
		}
		
		protected override void view_ItemActionActivated (object sender, int index, int section, ObjectModel item, object userData)
		{
		}

		public override void OnLearnMoreLinkActivated()
		{
		}
		public override void OnPersonalizedRadioActivated()
		{
		}
		protected override void collection_CollectionChanged (object sender, CollectionEventArgs e)
		{
			// no op
		}
	}
}
