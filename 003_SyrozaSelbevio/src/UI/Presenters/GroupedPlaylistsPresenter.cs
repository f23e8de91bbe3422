/*
 * Lists a user's playlists in groups, one section per kind of involvement. The user is either the
 * signed-in user or another user loaded by key. Load chooses which groups to fetch from the scope,
 * connectivity and storage or migration state, and subscribes to each group's Loaded event.
 * UpdateView then turns the groups into a list state, empty texts or the ordered sections.
 * Session, user and scope events all lead back into Load. Dispose detaches every handler and drops
 * the groups so that late callbacks stop.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Hyena;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;
using static Syroza.Selbevio.Local.FileStorage;

namespace Syroza.Selbevio.UI.Presenters
{
	public class GroupedPlaylistsPresenter : AggregateListPresenter<Playlist, IGroupedPlaylistsView>
	{
		readonly User user;
		ScopeAction scope;
		/// <summary>
		/// Null means nothing is loaded yet. UpdateView shows Loading for null unless Load has
		/// already set the Empty state.
		/// </summary>
		List<PlaylistGroup> groups;
		/// <summary>
		/// Set by the view's load request and cleared once the list reaches Loaded. It lets
		/// UpdateView tell a pull-to-refresh apart from a first load.
		/// </summary>
		ListLoadType? load_type;

		public GroupedPlaylistsPresenter(string user_key, IGroupedPlaylistsView view) : base (view)
		{
			// When offline the saved scope is ignored and None is used.
			scope = Session.IsSelbevioServiceAccessible ? Session.PlaylistsScopeState : ScopeAction.None;
			if (string.IsNullOrEmpty (user_key)) {
				user = Session.CurrentUser;
				Session.ConnectionStatusChanged += OnSessionConnectionStatusChanged;
				UserLoaded (user);
			} else {
				// For another user the title and change handler are attached in UserLoaded once
				// the user model arrives, not here.
				user = ModelFactory.Load<User> (new TypedObjectKey { Type = ObjectType.User, Key = user_key }, UserLoaded);
				scope = ScopeAction.None; // Never use scope when viewing somebody else's profile.
			}

			Session.MigrationStateChanged += OnSessionMigrationStateChanged;

			UpdateView ();
			Load ();

			// Register the scope button after Load so the first load uses the scope chosen above.
			view.HeaderView.RegisterScopeButton (new List<ScopeAction> { ScopeAction.AllPlaylists, ScopeAction.SyncedOnly }, scope);
			view.HeaderView.ScopeChanged += view_ScopeChanged;
		}

		public override void Dispose ()
		{
			Session.ConnectionStatusChanged -= OnSessionConnectionStatusChanged;
			Session.MigrationStateChanged -= OnSessionMigrationStateChanged;
			View.HeaderView.ScopeChanged -= view_ScopeChanged;
			View.HeaderView.ResetScopeButton ();

			RemoveListModelEventHandlers ();
			groups = null;
			user.Playlists.Changed -= playlists_Changed;
			base.Dispose ();
		}

		protected override void Load ()
		{
			// Detach from the old groups before they are replaced, so stale groups no longer
			// trigger UpdateView.
			RemoveListModelEventHandlers ();

			// This is true when offline, when only synced playlists are shown, or when no scope is
			// set. In those cases the list depends on local data, so unusable storage or a running
			// migration blocks it.
			bool treat_null_scope_as_all = !Session.IsSelbevioServiceAccessible || View.HeaderView.CurrentScope == ScopeAction.SyncedOnly
			                               || View.HeaderView.CurrentScope == ScopeAction.None;

			if (!ExternalStorageProvider.IsAvailable && treat_null_scope_as_all) {  // If isn't available we will get incomplete playlist info.
				View.SetEmptyText (Vernacular.Catalog.GetString ("External storage is unavailable..."), Vernacular.Catalog.GetString ("Please enable your external storage."));

				groups = null;
				View.State = ListViewState.Empty;
				return;
			}

			if (Session.IsMigrating && treat_null_scope_as_all) {
				View.SetEmptyText (Vernacular.Catalog.GetString ("Migrating..."), Vernacular.Catalog.GetString ("[product_name] is updating your collection.\nThis may take a few minutes."));

				groups = null;
				View.State = ListViewState.Empty;
				return;
			}
			// Another user's playlists come unfiltered while online and not limited to synced
			// playlists. Otherwise the stored scope decides whether only synced playlists are
			// fetched.
			if (Session.CurrentUser != user && Session.IsSelbevioServiceAccessible && View.HeaderView.CurrentScope != ScopeAction.SyncedOnly) { // we can load from server
				groups = user.Playlists.GetPlaylists (false);
			} else {
				bool only_synced = scope == ScopeAction.SyncedOnly;
				groups = user.Playlists.GetPlaylists (only_synced);
			}
			AddListModelEventHandlers ();
			// Load can run from session or model events, so the view update is sent to the main
			// thread.
			ThreadAssist.ProxyToMain (UpdateView);
		}

		void AddListModelEventHandlers ()
		{
			if (groups == null) {
				return;
			}
			foreach (var group in groups) {
				group.Playlists.Loaded += playlists_Loaded;
			}
		}

		protected override void view_ItemActivated (object sender, int index, int section, Playlist item)
		{
			// Another user's playlists always open with synced-only set to False. The signed-in
			// user gets the saved scope when online and True when offline.
			string synced_only = Boolean.FalseString;
			if (user == Session.CurrentUser) {
				if (Session.IsSelbevioServiceAccessible) {
					synced_only = Convert.ToString (Session.PlaylistsScopeState == ScopeAction.SyncedOnly);
				} else {
					synced_only = Boolean.TrueString;
				}
			}

			var extras = new Dictionary<string, string> () { {
					NavigationManager.EXTRAS_SYNCED_ONLY,
					synced_only
				}
			};

			NavigationManager.Navigate(typeof(ISourceListView), item, extras);
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, Playlist item, object userData)
		{
			View.ShowSourceMenu (item, index, userData);
		}

		protected override bool SupportsDragLoad {
			get { return true; }
		}

		protected override void view_LoadActivated (object sender, ListLoadType type, int index)
		{
			load_type = type;
			// A drag refresh invalidates the playlists before reloading so fresh data is fetched.
			// Other load types go to the base class.
			if (type == ListLoadType.DragLoad) {
				user.Playlists.Invalidate ();
				Load ();
			} else {
				base.view_LoadActivated (sender, type, index);
			}
		}

		void UserLoaded (User user)
		{
			user.Playlists.Changed += playlists_Changed;

			if (View != null) {
				View.HeaderView.Title = SelbevioCatalog.GetPlaylistsTitle (user.Name, user == Session.CurrentUser, user.LanguageGender);
			}
		}

		/// <summary>
		/// Only the signed-in user's list depends on connectivity. The saved scope is not
		/// overwritten here, so it comes back when the connection returns.
		/// </summary>
		void OnSessionConnectionStatusChanged (object sender, ConnectionStatusArgs args)
		{
			if (Session.CurrentUser != user) {
				return;
			}
			if (Session.IsSelbevioServiceAccessible) {
				// Update the scope to whatever it was...
				View.HeaderView.CurrentScope = Session.PlaylistsScopeState;
			} else {
				//... or synced only (but don't update the state).
				View.HeaderView.CurrentScope = ScopeAction.None;
			}
		}

		void OnSessionMigrationStateChanged (object sender, EventArgs args)
		{
			if (!Disposed) {
				Load ();
			}
		}

		void playlists_Loaded (object sender, ModelLoadedEventArgs e)
		{
			ThreadAssist.ProxyToMain (UpdateView);
		}

		void playlists_Changed (object sender, EventArgs e)
		{
			if (!Disposed) {
				Load ();
			}
		}

		void view_ScopeChanged (ScopeAction scope)
		{
			this.scope = scope;
			// None is applied for this load but never saved as the session scope.
			if (scope != ScopeAction.None) {
				Session.PlaylistsScopeState = scope;
			}

			Load ();
		}

		void UpdateView ()
		{
			if (Disposed) {
				return;
			}

			// Each group's playlist list goes to GetState, which decides Loading, Empty or Loaded
			// across all sections.
			var state = groups == null ? ListViewState.Loading : GetState (groups.Select (g => g.Playlists).ToList ());
			if (state == ListViewState.Empty) {
				string empty_text, empty_subtext;
				SelbevioCatalog.GetPlaylistsEmptyText (user.Name,user == Session.CurrentUser, user.LanguageGender, Session.IsSelbevioServiceAccessible, out empty_text, out empty_subtext);
				View.SetEmptyText (empty_text, empty_subtext);
			} else if (state == ListViewState.Loading && load_type != null && load_type.Value == ListLoadType.DragLoad) {
				View.ShowDragLoadingIndicator = true;
			} else if (state == ListViewState.Loaded) {
				load_type = null;
				View.ShowDragLoadingIndicator = false;

				string ownedTitle = SelbevioCatalog.GetOwnedPlaylistsTitle (user.FirstName, (user == Session.CurrentUser), user.LanguageGender);
				IList<PlaylistGroup> displayGroups = GetDisplayGroups ();
				View.SetPlaylists (displayGroups, ownedTitle);
			}

			// During a drag refresh the view stays Loaded so the old list remains visible under
			// the drag indicator.
			if (state == ListViewState.Loading && load_type != null && load_type.Value == ListLoadType.DragLoad) {
				View.State = ListViewState.Loaded;
			} else {
				View.State = state;
			}
		}

		/// <summary>
		/// Keeps at most one non-empty group per involvement, orders them Owned, Collaborated,
		/// Subscribed, Unknown, and drops any other involvement. Example: groups Subscribed(3),
		/// Owned(0), Owned(2) and Collaborated(1) yield Owned(2), Collaborated(1), Subscribed(3).
		/// </summary>
		IList<PlaylistGroup> GetDisplayGroups ()
		{
			List<PlaylistInvolvement> involvement_order = new List<PlaylistInvolvement> () { PlaylistInvolvement.Owned, 
				PlaylistInvolvement.Collaborated, PlaylistInvolvement.Subscribed, PlaylistInvolvement.Unknown };

			List<PlaylistInvolvement> order_objects = involvement_order.ToList ();

			List<PlaylistGroup> display_groups = new List<PlaylistGroup> ();
			for (int i = 0; i < groups.Count; i++) {
				if (groups [i].Playlists.Count > 0 && order_objects.IndexOf (groups [i].Involvement) != -1) {
					display_groups.Add (groups [i]);
					// Removing the involvement means a later group of the same kind is skipped.
					order_objects.Remove (groups [i].Involvement);
				}
			}
			display_groups.Sort ((x, y) => involvement_order.IndexOf (x.Involvement) - involvement_order.IndexOf (y.Involvement));

			return display_groups;
		}

		void RemoveListModelEventHandlers ()
		{
			if (groups == null) {
				return;
			}
			foreach (var group in groups) {
				group.Playlists.Loaded -= playlists_Loaded;
			}
		}
	}
}
