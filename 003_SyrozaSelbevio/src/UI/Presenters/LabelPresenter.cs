/*
 * Shows one label's albums and artists together, with radio, favorite, share and "more" actions.
 * The label itself arrives asynchronously (cache preferred); until then the header stays unset and
 * the radio, favorite and share actions do nothing. Load starts both list requests, and each
 * model's Loaded event recomputes a combined state that stays Loading until both finish. Favorite
 * toggling is optimistic: the button flips at once and is flipped back if the command reports
 * failure.
 */
using System;
using System.Collections.Generic;

using Hyena;

using Vernacular;

using Syroza.Selbevio.Commands;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;
using Syroza.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Presenters
{
	public class LabelPresenter : AggregateListPresenter<ObjectModel,ILabelView>
	{
		/// <summary>
		/// Null until the fetch in the constructor returns a label.
		/// </summary>
		private Label label;
		private ObjectKey label_key;
		/// <summary>
		/// Local favorite state, flipped before the add or remove command reports its result.
		/// </summary>
		private bool label_in_favorites;
		private ListModel<Album> albums;
		private ListModel<Artist> artists;

		private const string METRICS_ORIGINATING_UI = "CatalogPage";

		public LabelPresenter (string labelKey, ILabelView view) : base (view)
		{
			label_key = labelKey;
			Session.ObjectModels.Get<Label> (label_key, (Label label) => {
				// A null label leaves the header, radio button and favorite state untouched.
				if (Disposed || label == null) {
					return;
				}
				this.label = label;
				View.HeaderView.Title = label.Name;
				View.SetRadioEnabled (label.HasRadio);
				label_in_favorites = label.IsInFavorites;
				UpdateFavoriteStatus();
			}, ObjectModelLoadBehavior.PreferCache);
			// The lists load at once, without waiting for the label.
			Load ();

			view.RadioActivated += view_RadioActivated;
			view.MoreActivated += view_MoreActivated;
			view.FavoriteActivated += view_FavoriteActivated;
			view.ShareActivated += view_ShareActivated;
		}

		public override void Dispose ()
		{
			// Detaching first stops a late Loaded event from calling SetResults on a disposed
			// view.
			RemoveModelLoadedEventHandlers ();

			View.RadioActivated -= view_RadioActivated;
			View.MoreActivated -= view_MoreActivated;
			View.FavoriteActivated -= view_FavoriteActivated;
			View.ShareActivated -= view_ShareActivated;

			base.Dispose ();
		}

		protected override void Load ()
		{
			// Drops handlers on any previous pair so an older, still-loading model cannot
			// overwrite the new results.
			RemoveModelLoadedEventHandlers ();
			string emptyText;
			SelbevioCatalog.GetArtistEmptyText (out emptyText);
			View.SetEmptyText (emptyText, String.Empty);

			// The callbacks do nothing; completion is observed through the models' Loaded events.
			albums = SelbevioServices.WebService.GetAlbumsForLabel ((SelbevioResult<ListModel<Album>> response) => { }, label_key, null, null, null, null, null);
			artists = SelbevioServices.WebService.GetArtistsForLabel ((SelbevioResult<ListModel<Artist>> response) => { }, label_key, null, null, "Artist.albumCount");
			albums.Loaded += model_Loaded;
			artists.Loaded += model_Loaded;
			SetResults (albums, artists);
		}

		private void model_Loaded (object sender, ModelLoadedEventArgs args)
		{
			// Raised by either model; GetState keeps the view in Loading until the other one is
			// finished too.
			SetResults (albums, artists);
		}

		protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item)
		{
			NavigationManager.Navigate (item);
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, ObjectModel item, object userData)
		{
			// Items that are not a Source arrive as null.
			View.ShowSourceMenu (item as Source, index, userData);
		}

		private void view_RadioActivated (object sender, EventArgs e)
		{
			if (label != null) {
				NavigationManager.Play (label.RadioKey, -1);
			}
		}

		private void view_MoreActivated (object sender, Type type)
		{
			// type.Name gives the class name, such as "Album" for typeof(Album), matching the
			// strings LabelMoreSourcesPresenter's Load switches on.
			Dictionary<string, string> extras = new Dictionary<string, string> {
				{NavigationManager.EXTRAS_TYPE, type.Name },
				{NavigationManager.EXTRAS_KEY, label_key}
			};
			NavigationManager.Navigate(typeof (ILabelMoreSourcesView),extras);
		} 

		private void view_FavoriteActivated (object sender, EventArgs e)
		{
			if (Disposed || label == null) {
				return;
			}
			// Captured before the flip so the callback knows which state was requested.
			bool shouldBeFavorited = !label_in_favorites;
			// On failure restores the pre-toggle state; on success nothing changes because the
			// view already shows the new state.
			Action<bool> movingThePointer = (bool success) => {
				if (!Disposed && !success) {
					label_in_favorites = !shouldBeFavorited;
					UpdateFavoriteStatus();
				}
			};
			label_in_favorites = !label_in_favorites;
			UpdateFavoriteStatus ();

			if (shouldBeFavorited) {
				AddToFavoritesCommand command = new AddToFavoritesCommand (label, METRICS_ORIGINATING_UI, movingThePointer);
				command.Execute ();
			} else {
				RemoveFromFavoritesCommand command = new RemoveFromFavoritesCommand (label, METRICS_ORIGINATING_UI, movingThePointer);
				command.Execute ();
			}
		}

		private void view_ShareActivated (object sender, EventArgs e)
		{
			if (label != null) {
				NavigationManager.Navigate(typeof(ISharingView), label);
			}
		}

		private void SetResults (ListModel<Album> albums, ListModel<Artist> artists)
		{
			ListViewState state = GetState (albums, artists);
			// Results are withheld while either model is still loading, but the state is always
			// set.
			if (state != ListViewState.Loading) {
				View.SetResults (albums, artists);
			}
			View.State = state;
		}

		private ListViewState GetState (ListModel<Album> albums, ListModel<Artist> artists)
		{
			// An error in either model wins, even while the other is still loading.
			if (albums.HasErrors || artists.HasErrors) {
				return ListViewState.Error;
			}
			if (albums.IsLoading || artists.IsLoading) {
				return ListViewState.Loading;
			}
			// For example, 0 albums and 3 artists give Loaded; 0 and 0 give Empty.
			int size = albums.Count + artists.Count;
			return size > 0 ? ListViewState.Loaded : ListViewState.Empty;
		}

		private void RemoveModelLoadedEventHandlers ()
		{
			// Both fields are null on the first Load call.
			if (albums != null) {
				albums.Loaded -= model_Loaded;
			}
			if (artists != null) {
				artists.Loaded -= model_Loaded;
			}
		}

		private void UpdateFavoriteStatus ()
		{
			string text = label_in_favorites ? Catalog.GetString ("Remove label from Favorites") : Catalog.GetString ("Add label to Favorites");
			View.SetFavoriteStatus (label_in_favorites, text);
		}
	}
}
