/*
 * Lets the user add a source's tracks to one of their playlists or to a new one. Load takes the
 * current user's playlist groups and subscribes to each group's Loaded event. Each load refreshes
 * the view through SetPlaylists, which recomputes the state and the displayed groups from the
 * groups field. Picking a playlist checks locally for tracks already in it and may ask the user
 * how to handle them. Duplicate responses from the server lead to the same prompt, and a
 * successful add broadcasts an invalidation for that playlist.
 */
namespace Syroza.Selbevio.UI.Presenters
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Vernacular;
    using Syroza.Data;
    using Syroza.Selbevio.Net;
    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.UI.Views;
    using Syroza.Selbevio.Data.Models;
    using Syroza.Selbevio.Localization;
    using Syroza.Selbevio.Ipc.Messages;

    public class AddToPlaylistPresenter : AggregateListPresenter<Playlist, IAddToPlaylistView>
    {
        private readonly Source source_to_add;
        private readonly User user;

        public AddToPlaylistPresenter(string key, IAddToPlaylistView view) : base(view)
        {
            this.source_to_add = ModelFactory.GetInstance<Source> (key);
            this.user = Session.CurrentUser;
            view.HeaderView.Title = SelbevioCatalog.ChoosePlaylistTitle;

            Load();
        }

        public override void Dispose()
        {
            // Handlers must be detached before groups is nulled, because
            // RemoveModelLoadedEventHandlers walks the groups field.
            RemoveModelLoadedEventHandlers();
            groups = null;
            base.Dispose();
        }

        protected override void Load()
        {
            // Detaching the previous groups' handlers first keeps repeated loads from subscribing
            // playlist_Loaded more than once.
            RemoveModelLoadedEventHandlers ();
            groups = user.Playlists.GetPlaylists(false);
            foreach (PlaylistGroup group in groups) {
                group.Playlists.Loaded += playlist_Loaded;
            }
            SetPlaylists (groups);
        }

        protected override void view_ItemActivated(object sender, int index, int section, Playlist item)
        {
            var track_keys = source_to_add.TrackKeys;

            // A null item starts the new-playlist flow. It returns before View.Close, so the view
            // stays open while the title is asked for.
            if (item == null) {
                PromptForPlaylistTitle (track_keys);
                return;
            }
            var duplicate = false;
            // The local check finds duplicates only when the playlist's TrackKeys are present.
            // Otherwise the add goes out with Error handling and the server's duplicate response
            // code triggers the prompt instead.
            if (item.Length <= 0 || item.TrackKeys != null) {
                foreach(var track_key in track_keys) {
                    if (item.TrackKeys != null && item.TrackKeys.Contains(track_key)) {
                        duplicate = true;
                        break;
                    }
                }
            }
            if (duplicate) {
                PromptForDuplicates (item, track_keys);
            } else {
                AddTrackToPlaylist (item, track_keys, AddToPlaylist_DuplicateHandling.Error);
            }

            // The view closes as soon as the request or prompt starts, without waiting for the
            // response.
            View.Close ();
        }

        protected override void view_ItemActionActivated (object sender, int index, int section, Playlist item, object userData)
        {
        }

        void AddTrackToPlaylist(Playlist item, ObjectKey[] trackKeys, AddToPlaylist_DuplicateHandling? duplicateHandling = null)
        {
            SelbevioServices.WebService.AddToPlaylist (
                response => {
                    ToastType type = response.Success ? ToastType.Complete : ToastType.Error;
                    string message = response.Success ?
                        Catalog.GetPluralString ("Song added", "Songs added", trackKeys.Length) : Catalog.GetString ("Error adding to playlist");
                    // Duplicate rejections from the server reopen the duplicate prompt instead of
                    // showing the error toast.
                    if (!response.Success && (response.ServerResponseCode == Net.ResponseCode.PlaylistAllDuplicates || response.ServerResponseCode == Net.ResponseCode.PlaylistSomeDuplicates)) {
                        PromptForDuplicates (item, trackKeys);
                    } else {
                        DialogManager.ShowToast (type, message, true);
                    }
                    if (response.Success) {
                        // Broadcasts that this playlist's cached model is stale so other listeners
                        // can refresh it.
                        Session.MessageBus.Send (new Message[] { new InvalidateModelMessage ("AddToPlaylistPresenter") { Key = item.ObjectKey } });
                    }
                },
                item, trackKeys, duplicateHandling, "duration,trackKeys");
        }

        void PromptForDuplicates(Playlist item, ObjectKey[] trackKeys)
        {
            // Several tracks get three choices: Allow adds everything, Ignore adds only tracks not
            // already there, and Cancel does nothing. A single track gets a yes/no confirmation
            // that retries with Allow.
            if (trackKeys.Count () > 1) {
                var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>
                {
                    { DialogButtonType.Positive, new DialogButtonAttributes { Title = Catalog.GetString("Add All"), Activated = (a,b) => {
                        AddTrackToPlaylist(item, trackKeys, Selbevio.Net.AddToPlaylist_DuplicateHandling.Allow);
                        }
                    } },
                    { DialogButtonType.Neutral, new DialogButtonAttributes { Title = Catalog.GetString("Add only new"), Activated = (a,b) => {
                        AddTrackToPlaylist(item, trackKeys, Selbevio.Net.AddToPlaylist_DuplicateHandling.Ignore);
                        }
                    } },
                    { DialogButtonType.Negative, new DialogButtonAttributes { Title = Catalog.GetString("Cancel")} }
                };

                var message = Catalog.GetString ("You are adding songs that are already in this playlist. Would you like to add all songs, or only the new songs?");
                DialogManager.Show (String.Empty, message, buttons, true);
            }
            else {
                DialogManager.ShowConfirmDialog (String.Empty, "The song you are adding is already in this playlist. Are you sure you want to add it again?", () => {
                    AddTrackToPlaylist (item, trackKeys, Selbevio.Net.AddToPlaylist_DuplicateHandling.Allow);
                }, confirmTitle: Catalog.GetString("Add"));
            }
        }

        protected override ListViewState GetState (System.Collections.Generic.ICollection<ListModel<Playlist>> lists)
        {
            ListViewState state = base.GetState (lists);
            // Empty is reported as Loaded, so the empty state is never shown. Loading and Error
            // pass through.
            return state == ListViewState.Empty ? ListViewState.Loaded : state;
        }

        void playlist_Loaded (object sender, ModelLoadedEventArgs args)
        {
            // Runs each time any group finishes loading. The view's list is only replaced once no
            // group is still loading.
            SetPlaylists (groups);
        }

        private void PromptForPlaylistTitle(IEnumerable<ObjectKey> trackKeys)
        {
            List<DialogInputField> inputFields = new List<DialogInputField>(1) {
                new DialogInputField {
                    Name = "title",
                    Hint = SelbevioCatalog.PlaylistTitleHint
                }
            };
            var create_button = new DialogButtonAttributes
            {
                Title = SelbevioCatalog.Ok,
                Activated = (o, args) => OnPlaylistTitleEntered(args.FieldData["title"], trackKeys)
            };


            var cancelButton = new DialogButtonAttributes
            {
                Title = SelbevioCatalog.Cancel
            };

            var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>(2);
            buttons[DialogButtonType.Positive] = create_button;
            buttons[DialogButtonType.Negative] = cancelButton;

            DialogManager.Show(SelbevioCatalog.NewPlaylist, null, buttons, inputFields, true);
        }

        private void OnPlaylistTitleEntered(string title, IEnumerable<ObjectKey> trackKeys)
        {
            title = title.Trim();
            // Whitespace-only titles reopen the prompt rather than creating a playlist.
            if (string.IsNullOrEmpty(title)) {
                PromptForPlaylistTitle(trackKeys);
                return;
            }

            user.Playlists.Create(response =>
            {
                if (Disposed)
                    return;

                // On failure the name-rules dialog is shown and the view stays open. It closes
                // only after a successful create.
                if (!response.Success) {
                    DialogManager.Show(SelbevioCatalog.InvalidPlaylistName, SelbevioCatalog.PlaylistNameRules, true);
                } else {
                    View.Close();
                }
            }, title, " ", trackKeys);
        }

        private void SetPlaylists(IList<PlaylistGroup> groups)
        {
            // The state is always applied, but the list contents are only pushed when no group is
            // still loading.
            var state = GetState(groups.Select(g => g.Playlists).ToList());
            if (state != ListViewState.Loading)
                View.SetPlaylists(GetDisplayGroups());

            View.State = state;
        }

        /// <summary>
        /// Keeps the first non-empty group of each involvement, only Owned and Collaborated, and
        /// sorts Owned first. Example: [Collaborated(3), Owned(0), Owned(2)] gives [Owned(2),
        /// Collaborated(3)], because the empty Owned group is skipped and the next one is taken.
        /// </summary>
        private IList<PlaylistGroup> GetDisplayGroups()
        {
            var involvement_order = new List<PlaylistInvolvement> { PlaylistInvolvement.Owned, PlaylistInvolvement.Collaborated };
            var undisplayed_involvements = involvement_order.ToList ();
            var display_groups = new List<PlaylistGroup> ();
            for (int i = 0; i < groups.Count; i++) {
                if (groups [i].Playlists.Count > 0 && undisplayed_involvements.IndexOf(groups[i].Involvement) != -1) {
                    display_groups.Add (groups [i]);
                    undisplayed_involvements.Remove (groups [i].Involvement);
                }
            }

            display_groups.Sort ((PlaylistGroup x, PlaylistGroup y)=> 
                involvement_order.IndexOf(x.Involvement) - involvement_order.IndexOf(y.Involvement));

            return display_groups;
        }

        private void RemoveModelLoadedEventHandlers()
        { 
            if (groups == null)
                return;

            foreach (var group in groups)
                group.Playlists.Loaded -= playlist_Loaded;
        }

        IList<PlaylistGroup> groups;
    }
}
