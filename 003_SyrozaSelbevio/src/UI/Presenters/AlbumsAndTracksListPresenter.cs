/*
 * Shows an artist's albums and tracks for one user, with a header title and a "More by" button
 * taken from the first item in the loaded list. The constructor resolves the user and the artist,
 * possibly through cached asynchronous lookups. It then wires view and session events and calls
 * Load. Only when the user is the current session user does it reload on collection or connection
 * changes; Dispose checks the same condition before detaching those handlers. Activating an item
 * opens a source list, and a track opens its album.
 */
using System;
using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;
using Vernacular;
using Hyena;

namespace Syroza.Selbevio.UI.Presenters
{
	public abstract class AlbumsAndTracksListPresenter : ListModelPresenter<ObjectModel, IAlbumsAndTracksInCollectionListView>
	{
		private const string TAG = "AlbumsAndTracksListPresenter";

		protected ObjectKey artist_key;
		protected User user;
		protected ListModel<ObjectModel> Sources { get; set; }

		private Artist artist;
		protected readonly bool synced_only;
		private readonly bool scroll_load;
		protected int count;

		private readonly bool use_session_sort;
		private readonly bool supports_date_added_only;

		public AlbumsAndTracksListPresenter (string artistKeyString, string userKeyString, IAlbumsAndTracksInCollectionListView view, bool syncedOnly = true,
		                                     bool supportsDateAddedOnly = false, bool scrollLoad = false, int count = 0, bool useSessionSort = false)
				: base (view, false)
		{
			Log.Info(TAG, "Showing albums and songs list for artist {0}", artistKeyString);

			this.count = count;
			this.synced_only = syncedOnly;
			this.scroll_load = scrollLoad;
			this.use_session_sort = useSessionSort;
			this.supports_date_added_only = supportsDateAddedOnly;

			// A null or empty key, or a key equal to the current user's, resolves at once to the
			// current user. Any other key is looked up, preferring the cache. If that callback has
			// not run by the check below, the user is still null and no collection or connection
			// handlers are attached.
			if (String.IsNullOrEmpty (userKeyString) || (Session.CurrentUser != null && (ObjectKey)userKeyString == Session.CurrentUser.ObjectKey)) {
				this.user = Session.CurrentUser;
			} else {
				Session.ObjectModels.Get<User> (userKeyString, delegate (User o) {
					this.user = o;
				}, ObjectModelLoadBehavior.PreferCache);
			}

			view.MoreFromArtistActivated += view_MoreFromArtistActivated;
			// Reloading on collection and connection changes applies only to the signed-in user's
			// own collection.
			if (this.user != null && this.user == Session.CurrentUser) {
				if (Session.CurrentUser.Collection != null) {
					Session.CurrentUser.Collection.CollectionChanged += this.collection_CollectionChanged;
				}

				Session.ConnectionStatusChanged += this.session_ConnectionStatusChanged;
			}

			if (artistKeyString == null) {
				this.artist = null;
				this.artist_key = null;
			} else {
				this.artist_key = new ObjectKey (artistKeyString);
				// A lookup result with errors, or one arriving after disposal, is ignored. Unlike
				// the Artist setter, this path leaves the header title to SetList.
				Session.ObjectModels.Get<Artist> (this.artist_key, delegate (Artist o) {
					if(o != null && ! o.HasErrors && ! Disposed){
						this.artist = o;
					}
											    }, ObjectModelLoadBehavior.PreferCache);
			}

			this.Load ();
		}

		public Artist Artist {
			get { return this.artist; }
			// Clears Sources so the next Load does not reuse the previous artist's list. A null
			// artist clears the key and leaves the title as it is; either way the list reloads.
			set {
				this.Sources = null;
				if (value == null) {
					this.artist_key = null;
					this.artist = null;
				} else {
					this.artist = value;
					this.artist_key = this.artist.ObjectKey;
					this.View.HeaderView.Title = GetTitle (this.artist);
				}
				this.Load ();
			}
		}

		public override void Dispose ()
		{
			this.View.MoreFromArtistActivated -= view_MoreFromArtistActivated;

			// Uses the same test as the constructor, so handlers are removed in the case where
			// they would have been added.
			if (this.user != null && this.user == Session.CurrentUser) {
				if (Session.CurrentUser.Collection != null) {
					Session.CurrentUser.Collection.CollectionChanged -= this.collection_CollectionChanged;
				}
				Session.ConnectionStatusChanged -= this.session_ConnectionStatusChanged;
			}

			this.user = null;
			this.artist = null;
			base.Dispose ();
		}

		protected override bool SupportsDragLoad {
			get { return true; }
		}

		protected override bool SupportsScrollLoad {
			get { return this.scroll_load; }
		}

		protected override void SetList (ListModel<ObjectModel> list, Source headerSource = null)
		{
			base.SetList (list, headerSource);

			// The header title and the button text come only from the first item. If that item is
			// an Album its values are used; otherwise it is treated as a Track.
			if (View != null && list != null && list.Count > 0 && list [0] != null) {
				var track = list [0] as Track;
				var album = list [0] as Album;

				if (View.HeaderView != null) {
					View.HeaderView.Title = album != null ? GetTitle (album) : GetTitle (track);
				}

				// The button is hidden when the requested artist key is the compilation key, or
				// when the service cannot be reached.
				bool showMoreButton = !RequestedCompilationArtist && Session.IsSelbevioServiceAccessible;
				string buttonTitle = Catalog.Format (Catalog.GetString ("More by {0}", "More by artist button. Parameter is artist name."), album != null ? album.ArtistName : track.ArtistDisplayName);

				View.SetMoreButton (showMoreButton, buttonTitle);
			} else {
				// An empty or missing list hides the button and leaves the title unchanged.
				View.SetMoreButton (false, String.Empty);
			}
		}

		protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item)
		{
			ObjectKey source_key;
			ObjectType type;

			// A collection album opens by its root key only when unsynced items are allowed. With
			// synced_only it falls to the generic branch and keeps its own key and type.
			if (item is AlbumFromCollection && !this.synced_only) {
				source_key = item.RootObjectKey;
				type = ObjectType.Album;
			} else if (item is Track) {
				source_key = ((Track)item).AlbumKey;
				type = ObjectType.Album;
			} else if (item != null) {
				source_key = item.ObjectKey;
				type = item.Type;
			} else {
				Log.Warning (TAG, "Ignoring null item");
				return;
			}

			// The destination is told to keep the synced-only filter and to hide its own "More by
			// artist" entry.
			var parameters = new Dictionary<string, string> {
				{NavigationManager.EXTRAS_SYNCED_ONLY, Convert.ToString (this.synced_only)},
				{NavigationManager.EXTRAS_DISABLE_MORE_BY_ARTIST, Convert.ToString (true)},
				{NavigationManager.EXTRAS_KEY, source_key},
				{NavigationManager.EXTRAS_TYPE, type}
			};
			NavigationManager.Navigate (typeof(ISourceListView), parameters);
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, ObjectModel item, object userData)
		{
			View.ShowSourceMenu (item as Source, index, userData);
		}
		
		private void view_MoreFromArtistActivated (object sender, EventArgs e)
		{
			NavigationManager.Navigate (typeof(IArtistView), artist);
		}
		
		private void session_ConnectionStatusChanged (object sender, ConnectionStatusArgs e)
		{
			// Checks the user again, since the session user may have changed after the handler was
			// attached.
			if (this.user == Session.CurrentUser) {
				Load ();
			}
		}
		
		private void collection_CollectionChanged (object sender, EventArgs e)
		{
			Load ();
		}
		
		private string GetTitle (Artist artist)
		{
			return artist.IsCompilationArtist ? Catalog.GetString ("Compilations") : artist.Name;
		}
		
		private string GetTitle (Album album)
		{
			return album.IsCompilation ? Catalog.GetString ("Compilations") : album.ArtistName;
		}
		
		private string GetTitle (Track track)
		{
			// A track counts as a compilation if the track is flagged as one or if the presenter
			// was opened with the compilation artist key.
			return track.IsCompilationArtist || RequestedCompilationArtist ? Catalog.GetString ("Compilations") : track.ArtistDisplayName;
		}
		
		private bool RequestedCompilationArtist {
			get {
				return this.artist_key != null &&
					this.artist_key.IsCompilationArtistKey;
			}
		}
	}
}
