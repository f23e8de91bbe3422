/*
 * Shows one playlist's tracks and lets the user edit it in place. Presenters built from the
 * fragment arguments push the playlist and its tracks in through SetSource and SetList, and the
 * fragment reports user edits back through its events. Those edits are title, description,
 * artwork, privacy, order, deletions and additions. Edit mode is stored on the
 * EditableTrackListAdapter and entered or left through OnEditPressed, which also starts the action
 * mode whose destruction toggles it back. While editing, an inline SearchView queries the web
 * service for tracks, and a picked suggestion is appended to the adapter after the header
 * animation finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Telephony;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Hyena;
using Hyena.Net;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using static Syroza.Selbevio.SelbevioServices;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Activities;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.Util;
using Vernacular;
using SearchView = Android.Support.V7.Widget.SearchView;

namespace Selbevio.Android.Fragments
{
    /// <summary>
    /// Acts as its own ActionMode callback, so the edit toolbar and edit mode stay tied: closing
    /// that toolbar ends editing.
    /// </summary>
    public class PlaylistFragment : SourceFragment, IPlaylistView, ActionMode.ICallback, ISearchSuggestionsView
    {
        #region Constants
        private const string TAG = "PlaylistFragment";
        private const string SEARCH_LOCATION = "playlist";
        /// <summary>
        /// SEARCH_LIST_VIEW is compared with flipper.DisplayedChild in OnKeyUp to tell whether the
        /// back key should close the search list.
        /// </summary>
        private static int MAIN_LIST_VIEW = 3, SEARCH_LIST_VIEW = 4;
        /// <summary>
        /// Limits both the suggestions presenter and the direct web search to track results.
        /// </summary>
        private static readonly string[] RESULT_TYPES = new string[] { "Track" };
        #endregion

        #region Fields
        // Main playlist view fields
        private EditableListView editable_list_view;
        /// <summary>
        /// Set only by SetSource outside edit mode, so it stays null until the first source
        /// arrives; every playlist event is raised with it.
        /// </summary>
        private Playlist editable_playlist;

        // Search view fields and view element references
        private LinearLayout search_view_container;
        private SearchView track_add_search_view;
        private EditText search_text_field;
        private ImageView search_close_button;
        private ListView add_track_suggestions_list;
        /// <summary>
        /// Holds the last header animation; AnimateHeader checks whether it is still running, and
        /// its Duration delays adding a picked track.
        /// </summary>
        private CollapseExpandAnimation collapse_expand_anim;

        // Various state-keeping variables
        private bool was_in_edit_mode;
        /// <summary>
        /// Last trimmed query sent for suggestions; repeated text is not searched again, and
        /// responses for older queries are discarded.
        /// </summary>
        private string last_suggestion_query;
        #endregion

        #region Events
        /// <summary>
        /// Each event is copied to a local before it is raised, so a handler removed in between
        /// does not cause a null call.
        /// </summary>
        public event PrivacyChangedHandler PrivacyChanged;
        public event TitleDescriptionChangedHandler TitleDescriptionChanged;
        public event ImageChangedHandler ImageChanged;
        public event CollabChangedHandler CollabChanged;
        public event PlaylistOrderChangedHandler PlaylistOrderChanged;
        public event TrackDeletedHandler TrackDeleted;
        public event TrackAddedHandler TrackAdded;
        #endregion

        #region Overrides and Accessors/Mutators
        protected override int ListLayout
        {
            // The landscape layout has no header or footer rows, which is why adapter_TrackDeleted
            // only shifts indexes in portrait.
            get { return DeviceHelper.IsLandscape ? Resource.Layout.ObjectListViewNoHeaderFooter : Resource.Layout.ObjectListView; }
        }

        private EditableTrackListAdapter EditableAdapter
        {
            // Returns null before CreateView and after DestroyView; the setter does not check for
            // a missing list view.
            get { return editable_list_view == null ? null : editable_list_view.EditableAdapter; }
            set { editable_list_view.Adapter = value; }
        }

        public override bool IsFooterEnabled
        {
            get { return !IsPlaylistEditMode; }
        }

        private bool IsPlaylistEditMode
        {
            // Edit mode lives on the adapter, so without an adapter the fragment counts as not
            // editing.
            get { return EditableAdapter != null && EditableAdapter.IsPlaylistEditMode; }
        }
        #endregion

        #region Public Methods
        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            string type = null, key = null, selectedKey = null;
            bool syncedOnly = false;
            if (Arguments != null) {
                type = Arguments.GetString(NavigationManager.EXTRAS_TYPE);
                key = Arguments.GetString(NavigationManager.EXTRAS_KEY);
                selectedKey = Arguments.GetString(NavigationManager.EXTRAS_SELECTED_KEY);
                // Convert.ToBoolean(string) yields false for null and accepts "True"/"False" in
                // any case; any other text throws FormatException.
                syncedOnly = Convert.ToBoolean(Arguments.GetString(NavigationManager.EXTRAS_SYNCED_ONLY));
            }

            // Each presenter receives this fragment as its view; only the playlist presenter gets
            // the navigation arguments.
            AddPresenter<PlaylistPresenter>(() => new PlaylistPresenter(this, type, key, selectedKey, syncedOnly));
            AddPresenter<SearchSuggestionsPresenter>(() => new SearchSuggestionsPresenter(this, RESULT_TYPES, true));
            AddPresenter<SourceContextPresenter>(() => new SourceContextPresenter(this));
        }

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.CreateView(inflater, container, savedInstanceState);
            // Stays null if the inflated list is not an EditableListView, and later edit-mode
            // calls depend on it.
            editable_list_view = AdapterView as EditableListView;
            add_track_suggestions_list = view.FindViewById<ListView>(Resource.Id.add_track_suggestions_list);
            // Add the search view dynamically to ensure search layout.
            search_view_container = view.FindViewById<LinearLayout>(Resource.Id.search_view_container);
            // The SearchView is built in code and attached to search_view_container only when edit
            // mode begins.
            track_add_search_view = new SearchView(view.Context);
            // These ids belong to the SearchView's own internal layout, so they are looked up on
            // the SearchView rather than on the fragment view.
            search_text_field = track_add_search_view.FindViewById<EditText>(Resource.Id.search_src_text);
            search_close_button = track_add_search_view.FindViewById<ImageView>(Resource.Id.search_close_btn);
            SetupSearchView();

            return view;
        }

        protected override void SetupHeader(View view)
        {
            base.SetupHeader(view);
            if (header != null) {
                header.Click += HeaderClick;
                header.ImageClick += Header_ImageClick;
            }
        }

        private void SetupSearchView()
        {
            track_add_search_view.Focusable = false;
            // Not iconified, so the text field is shown expanded as soon as the view is attached.
            track_add_search_view.SetIconifiedByDefault(false);
            track_add_search_view.QueryTextChange += HandleQueryTextChange;
            track_add_search_view.QueryTextSubmit += HandleQueryTextSubmit;
            track_add_search_view.QueryHint = Catalog.GetString("Find something to add");
            track_add_search_view.ForceThemeSearchView(GravityFlags.CenterVertical | GravityFlags.Left, global::Android.Resource.Color.PrimaryTextLight,
                0, Resource.Drawable.text_cursor_drawable, Resource.Drawable.abc_text_select_handle_left_mtrl, 
                Resource.Drawable.abc_text_select_handle_right_mtrl, 0);
            search_close_button.Click += HandleClose;
            // Text selection and long click are turned off so no selection handles or copy menu
            // appear in the field.
            search_text_field.SetTextIsSelectable(false);
            search_text_field.LongClickable = false;

            var gestureDetector = new GestureDetector(new DisableLongAndDoubleClickGestureDetector());
            // A touch-down expands the header. Handled takes the detector's result, so double
            // taps, which the custom listener reports as handled, stop here.
            search_text_field.Touch += (sender, e) => 
            {
                if (e.Event.ActionMasked == MotionEventActions.Down)
                    AnimateHeader(true);
                e.Handled = gestureDetector.OnTouchEvent(e.Event);
            };
        }

        protected override void DestroyView()
        {
            if (header != null) {
                header.Click -= HeaderClick;
                header.ImageClick -= Header_ImageClick;
            }
            // Unsubscribes exactly what SetupHeader and SetupSearchView subscribed, before the
            // views are released.
            track_add_search_view.QueryTextChange -= HandleQueryTextChange;
            track_add_search_view.QueryTextSubmit -= HandleQueryTextSubmit;
            search_close_button.Click -= HandleClose;

            base.DestroyView();

            // References are dropped only after base.DestroyView so the base teardown can still
            // use the views.
            track_add_search_view = null;
            add_track_suggestions_list = null;
            editable_list_view = null;
            search_close_button = null;
            search_text_field = null;
        }

        protected override TrackListAdapter CreateAdapter(ListModel<Track> list)
        {
            // Re-reads the synced-only flag; with no arguments it parses "False", so the adapter
            // is not in offline mode.
            string syncedOnly = Arguments != null ? Arguments.GetString(NavigationManager.EXTRAS_SYNCED_ONLY) : Boolean.FalseString;
            bool isOffline = Convert.ToBoolean(syncedOnly);
            // Artwork is shown only when a source context exists and asks for it.
            bool displayArtwork = SourceContextForTracks != null && SourceContextForTracks.ShouldDisplayArtwork();
            return new EditableTrackListAdapter(Activity, list, editable_list_view, SourceContextForTracks, displayArtwork, display_artists, selected_track, isOffline);
        }

        protected override void OnCreateAdapter(TrackListAdapter adapter)
        {
            base.OnCreateAdapter(adapter);
            // Installs the adapter built by CreateAdapter on the list view; the two subscriptions
            // are undone in OnDestroyAdapter.
            editable_list_view.Adapter = (EditableTrackListAdapter)adapter;
            EditableAdapter.ListReordered += adapter_ListReordered;
            EditableAdapter.TrackDeleted += adapter_TrackDeleted;
            // Restores the edit state saved when the previous adapter was torn down, then clears
            // it so a later adapter starts outside edit mode.
            EditableAdapter.IsPlaylistEditMode = was_in_edit_mode;
            was_in_edit_mode = false;
        }

        protected override void OnDestroyAdapter(TrackListAdapter adapter)
        {
            base.OnDestroyAdapter(adapter);
            if (EditableAdapter != null) {
                EditableAdapter.ListReordered -= adapter_ListReordered;
                EditableAdapter.TrackDeleted -= adapter_TrackDeleted;
                // Remembers whether editing was on so the next adapter can resume it.
                was_in_edit_mode = EditableAdapter.IsPlaylistEditMode;
            }
            // Adapter teardown re-enables the sliding menu and footer, which edit mode turns off.
            if (Activity is BaseFragmentActivity) {
                (Activity as BaseFragmentActivity).SlidingMenu.SlidingEnabled = true;
                (Activity as BaseFragmentActivity).IsFooterEnabled = true;
            }
        }
                
        protected override void OnEditPressed(IMenuItem item)
        {
            OnEditPressed();
        }

        public event EditingToggledHandler EditingToggled;

        /// <summary>
        /// Toggles edit mode; it is reached from the edit menu item and from OnDestroyActionMode.
        /// Entering edit mode attaches and shows the search view, starts the action mode, shows the
        /// description (or a placeholder) and disables comments. Leaving removes the search view
        /// and restores the normal texts. The adapter flag is flipped only after the texts are set,
        /// and ToggleSourceText bypasses the SetSourceText guard either way.
        /// </summary>
        private void OnEditPressed()
        {
            if (EditableAdapter != null) {
                bool editMode = !EditableAdapter.IsPlaylistEditMode;

                // Shuffle is shown only outside edit mode with at least two tracks; with Count 1
                // it is hidden either way.
                SetShowsShuffleButton(!editMode && EditableAdapter.Count > 1);
                EditableAdapter.NotifyDataSetChanged();
                track_add_search_view.SetBoolAsViewState(editMode, ViewStates.Gone);
                View.FindViewById(Resource.Id.search_border).SetBoolAsViewState(editMode, ViewStates.Gone);
                if (editMode) {
                    // The Parent check keeps the view from being added twice, since Android
                    // refuses to add a child that already has a parent.
                    if (search_view_container != null && track_add_search_view.Parent == null) {
                        track_add_search_view.MaxWidth = search_view_container.Width;
                        search_view_container.AddView(track_add_search_view);
                    }
                    // Passing this makes the fragment the callback, so closing the action mode
                    // later calls OnDestroyActionMode and turns editing off again.
                    Activity.StartActionMode(this);
                    string description = editable_playlist.Description;
                    ToggleSourceText(editable_playlist.GetPrimaryText(), String.IsNullOrEmpty(description) ? Catalog.GetString("Write a description...") :
                        description, string.Empty);
                    SetCommentButton(false, string.Empty, string.Empty);
                } else {
                    if (search_view_container != null) {
                        search_view_container.RemoveView(track_add_search_view);
                    }
                    ToggleSourceText(editable_playlist.GetPrimaryText(), editable_playlist.GetSecondaryText(), editable_playlist.GetTertiaryText(true));
                    SetCommentButton(true, string.Empty, string.Empty);
                }

                if (header != null) {
                    // No badge while editing; otherwise the badge comes from the source's own
                    // state.
                    header.SetBadgeIcon(editMode ? SourceBadgeState.None : header.Source.GetBadgeState(header.Source, header.SyncedOnly));
                }
                EditableAdapter.IsPlaylistEditMode = editMode;
                if (Activity is BaseFragmentActivity) {
                    (Activity as BaseFragmentActivity).SlidingMenu.SlidingEnabled = !editMode;
                    (Activity as BaseFragmentActivity).IsFooterEnabled = !editMode;
                }
                // Entering edit mode passes false for both flags; leaving passes true for both.
                DisplayMainViewAndHeader(showMain: !editMode, showHeader: !editMode);

                var editingHandler = EditingToggled;
                if (editingHandler != null) {
                    editingHandler(editMode);
                }
            }
        }

        /// <summary>
        /// Calls the base directly so the fragment can change the header text while editing, which
        /// the override below blocks.
        /// </summary>
        private void ToggleSourceText(string primary, string secondary, string tertiary)
        {
            base.SetSourceText(primary, secondary, tertiary);
        }

        public override void SetSourceText(string primary, string secondary, string tertiary)
        {
            // Presenter updates during editing are ignored so they do not overwrite text the user
            // is changing.
            if (!IsPlaylistEditMode)
                base.SetSourceText(primary, secondary, tertiary); 
        }

        public void UpdateIconUri(Uri icon)
        {
            if (header != null) {
                header.SetImageUri(icon);
            }
            SetSourceImageUri(icon);
        }

        /// <summary>
        /// Hides the progress indicator that OnActivityResult shows after an image is picked.
        /// </summary>
        public void UpdateIconUriFailed()
        {
            SetHeaderProgressVisible(false);
        }

        private void SetHeaderProgressVisible(bool visible)
        {
            // Progress can only be shown when the header is an EditableListItemView; other headers
            // are left alone.
            EditableListItemView editableHeader = header as EditableListItemView;
            if (editableHeader != null) {
                editableHeader.SetProgressVisible(visible);
            }
        }

        public void SetPlaylistEditable(bool editable)
        {
            ShowEditMenuItem = editable;
            // Recreates the options menu so the new ShowEditMenuItem value takes effect.
            Activity.InvalidateOptionsMenu(); // Causes a refresh to the action bar.
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Taps on tracks do nothing while editing; outside edit mode the base handles them.
        /// </summary>
        protected override void adapter_ItemActivated(object sender, int index, int section, Track item)
        {
            if (!IsPlaylistEditMode) {
                base.adapter_ItemActivated(sender, index, section, item);
            }
        }

        protected override void adapter_ItemActionActivated(object sender, int index, int section, Track item, object userData)
        {
            if (!IsPlaylistEditMode) {
                base.adapter_ItemActionActivated(sender, index, section, item, userData);
            }
        }

        /// <summary>
        /// In edit mode, tapping the header opens the title and description dialog.
        /// </summary>
        void HeaderClick(object sender, EventArgs eventArgs)
        {
            if (IsPlaylistEditMode) {
                ShowMetadataDialog();
            }
        }

        void Header_ImageClick(object sender, EventArgs eventArgs)
        {
            if (IsPlaylistEditMode) {
                // Opens a chooser for any image content with request code 0. OnActivityResult
                // handles every Ok result without checking the code.
                Intent photoPickerIntent = new Intent(Intent.ActionGetContent);
                photoPickerIntent.SetType("image/*");
                StartActivityForResult(Intent.CreateChooser(photoPickerIntent, Catalog.GetString("Edit Playlist Artwork")), 0);
            }
        }

        protected override void Header_LongClick(object sender, View.LongClickEventArgs eventArgs)
        {
            if (!IsPlaylistEditMode) {
                base.Header_LongClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// Sends the full key list in its new order, not a single move.
        /// </summary>
        public void adapter_ListReordered(ListModel<Track> tracks)
        {
            PlaylistOrderChangedHandler handler = PlaylistOrderChanged;
            if (handler != null) {
                handler(editable_playlist, new List<ObjectKey>(tracks.Keys));
            }
        }

        /// <summary>
        /// Removes the row locally before reporting it. In portrait the index is reduced by one, so
        /// adapter index 3 is reported as 2; in landscape it is passed unchanged.
        /// </summary>
        public void adapter_TrackDeleted(ObjectKey track, int index)
        {
            EditableAdapter.RemoveTrackFromAdapter(index);
            TrackDeletedHandler handler = TrackDeleted;
            if (handler != null) {
                handler(editable_playlist, DeviceHelper.IsLandscape ? index : index - 1, track);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Forces the soft keyboard visible so the title can be typed at once.
        /// </summary>
        private void ShowMetadataDialog()
        {
            var dialog = CreateEditMetadataDialog();
            dialog.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
            dialog.Show();
        }

        private AlertDialog CreateEditMetadataDialog()
        {
            LayoutInflater inflater = Activity.LayoutInflater;

            // Inflate the dialog and find the title/subtitle EditText views
            View dialogView = inflater.Inflate(Resource.Layout.PlaylistEditDialog, null);
            EditText title = dialogView.FindViewById<EditText>(Resource.Id.title);
            title.Text = editable_playlist.Name;
            title.Hint = SelbevioCatalog.PlaylistTitleHint;
            // Puts the cursor after the existing name; a 7-character name gives selection 7.
            title.SetSelection(editable_playlist.Name.Length);
            EditText description = dialogView.FindViewById<EditText>(Resource.Id.description);
            description.Text = editable_playlist.Description;
            description.Hint = Catalog.GetString("Description");

            // Construct an AlertDialog with the resulting dialog view and the two EditText fields
            AlertDialog.Builder editMetadata = new AlertDialog.Builder(dialogView.Context);
            editMetadata.SetTitle(Catalog.GetString("Edit Title & Description"));
            editMetadata.SetView(dialogView);
            editMetadata.SetPositiveButton(SelbevioCatalog.Ok, delegate(object s, DialogClickEventArgs e) 
            { 
                // An empty title reopens a new dialog. That dialog is filled again from
                // editable_playlist, so the typed description is replaced by the stored one.
                if(String.IsNullOrEmpty(title.Text))
                    ShowMetadataDialog();
                else {
                    TitleDescriptionChangedHandler handler = TitleDescriptionChanged;
                    if (handler != null) {
                        handler(editable_playlist, title.Text, description.Text);
                    }
                    // Updates the header text directly, because SetSourceText is blocked while
                    // editing.
                    ToggleSourceText(title.Text, String.IsNullOrEmpty(description.Text) ? Catalog.GetString("Write a description...") : description.Text, string.Empty);
                }
            });
            // Cancel has no action; the dialog just closes and nothing is reported.
            editMetadata.SetNegativeButton(SelbevioCatalog.Cancel, delegate(object s, DialogClickEventArgs e) { });
            return editMetadata.Create();
        }

        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            // Only the lock item is handled; returning false for others lets the system process
            // them.
            if (item.ItemId == Resource.Id.album_lock) {
                TogglePrivacy(mode, item);
                return true;
            }
            return false;
        }

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            MenuInflater inflater = Activity.MenuInflater;
            inflater.Inflate(Resource.Menu.playlist_edit_menu, menu);
            // Assumes the first item of playlist_edit_menu is the lock item and sets its icon and
            // the toolbar title from the current published flag.
            UpdatePublishedState(editable_playlist.IsPublished, mode, menu.GetItem(0));
            return true;
        }

        /// <summary>
        /// Closing the action mode (for example with its done button) toggles edit mode off through
        /// OnEditPressed.
        /// </summary>
        public void OnDestroyActionMode(ActionMode mode)
        {
            OnEditPressed();
        }

        /// <summary>
        /// Returning false tells the system the menu was not changed.
        /// </summary>
        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            return false;
        }

        private void TogglePrivacy(ActionMode actionMode, IMenuItem item)
        {
            // Both calls negate IsPublished as it is now; this method does not change the flag
            // itself, only reports the new value.
            UpdatePublishedState(!editable_playlist.IsPublished, actionMode, item);
            SetPlaylistPublished(!editable_playlist.IsPublished);
        }

        private void UpdatePublishedState(bool published, ActionMode actionMode, IMenuItem item)
        {
            actionMode.Title = published ? Catalog.GetString("Public Playlist") : Catalog.GetString("Hidden Playlist");
            item.SetIcon(published ? Resource.Drawable.ic_action_privacy_on : Resource.Drawable.ic_action_privacy_off);
        }

        private void SetPlaylistPublished(bool published)
        {
            PrivacyChangedHandler handler = PrivacyChanged;
            if (handler != null) {
                handler(editable_playlist, published);
            }
        }
        #endregion

        #region IPlaylistView
        public override void SetSource(Source source)
        {
            // If the fragment has an adapter that EditableAdapter does not see, it is reattached
            // to the list view before checking edit mode.
            if (EditableAdapter == null && Adapter != null) // Assume we are coming from edit mode.
                EditableAdapter = (EditableTrackListAdapter)Adapter;
            if (!IsPlaylistEditMode) { // Do not update the source if currently editing
                base.SetSource(source);
                editable_playlist = source as Playlist;
            }
        }

        public override void SetList(ListModel<Track> list)
        {
            if (!IsPlaylistEditMode) {    // Do not update the list if currently editing
                base.SetList(list);
                // Also gives the editable adapter the new keys; an EditableAdapter must exist by
                // now or this throws.
                EditableAdapter.SetKeys(list);
            }
        }
        #endregion

        #region SearchView
        public override bool OnKeyUp(Keycode keyCode, KeyEvent keyEvent)
        {
            // Back while the search list is showing clears the query without submitting and
            // returns to the main view; otherwise false lets others handle the key.
            if (keyCode == Keycode.Back && flipper.DisplayedChild == SEARCH_LIST_VIEW) {
                track_add_search_view.SetQuery(string.Empty, false);
                DisplayMainViewAndHeader();
                return true;
            }
            return false;
        }

        #region ISearchSuggestionsView.
        /// <summary>
        /// Holds the trimmed text of the latest query change.
        /// </summary>
        public string Text { get; set; }
        public event EventHandler<SearchEventArgs> TextChanged;
        public event EventHandler<SearchEventArgs> ListSearchInvoked;
        public event EventHandler<SearchSuggestionsEventArgs> SuggestionClicked;
        public event EventHandler<SearchEventArgs> SearchCanceled;
        public event EventHandler<SearchEventArgs> SearchPageLoad;

        public void SetSuggestions(ListModel<ObjectModel> suggestions)
        {
            // The previous suggestions adapter is unhooked first, so a replaced adapter cannot
            // still trigger track additions.
            TrackSearchSuggestionsAdapter adapter = add_track_suggestions_list.Adapter as TrackSearchSuggestionsAdapter;
            if (adapter != null) {
                adapter.ItemActivated -= HandleSearchItemActivated;
            }

            SetSearchResultsVisibility(ViewStates.Visible);

            // An empty result shows a single "No Results" row whose adapter has no activation
            // handler, so tapping it does nothing.
            if (suggestions.Count == 0) {
                ArrayAdapter<string> noResultsAdapter = new ArrayAdapter<string>(Activity, global::Android.Resource.Layout.SimpleListItem1);
                noResultsAdapter.Insert(Catalog.GetString("No Results"), 0);
                add_track_suggestions_list.Adapter = noResultsAdapter;
            } else {
                TrackSearchSuggestionsAdapter suggestionsAdapter = new TrackSearchSuggestionsAdapter(Activity, suggestions);
                suggestionsAdapter.ItemActivated += HandleSearchItemActivated;
                add_track_suggestions_list.Adapter = suggestionsAdapter;
            }
        }

        private void HandleSearchItemActivated(object sender, int index, int section, ObjectModel item)
        {
            // Adding waits for the header animation, or runs with no delay if none has run. The
            // events below fire at once, before the track is in the adapter.
            DisplayMainViewAndHeader(false, false);
            // Wait for the animation to hide the search results;
            View.PostDelayed(() => 
            {
                AddTrack(item.ObjectKey);
                track_add_search_view.TryDismissKeyboard();
                // Clearing the query raises QueryTextChange with empty text, which returns early
                // at the length check.
                track_add_search_view.SetQuery(string.Empty, true);
            }, collapse_expand_anim == null ? 0 : collapse_expand_anim.Duration);

            TrackAddedHandler handler = TrackAdded;
            if (handler != null) {
                handler(editable_playlist, item.ObjectKey);
            }
            var suggestionClickedHandler = SuggestionClicked;
            if (suggestionClickedHandler != null) {
                // Reads the query at click time, before the delayed code clears it.
                suggestionClickedHandler(sender, new SearchSuggestionsEventArgs(SEARCH_LOCATION, track_add_search_view.Query, item, index));
            }
        }

        private void HandleQueryTextSubmit(object sender, SearchView.QueryTextSubmitEventArgs e)
        {
            // Submitting only reports the search and hides the keyboard; suggestions come from
            // text changes.
            var handler = SearchPageLoad;
            if (handler != null) {
                handler(sender, new SearchEventArgs(SEARCH_LOCATION, e.Query));
            }
            track_add_search_view.TryDismissKeyboard();
        }

        private void HandleQueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            // Trimming makes "abc " and "abc" the same query for the checks below.
            Text = e.NewText.Trim();
            bool clearText = Text.IsNullOrWhiteSpace();

            DisplayMainViewAndHeader(false, false);

            // Fewer than three characters starts no search: "ab" is ignored, "abc" is searched.
            if (Text.IsNullOrWhiteSpace() || Text.Length < 3)
            {
                return;
            }
            // Unchanged trimmed text sends no new request.
            if (Text == last_suggestion_query) {
                return;
            }
            last_suggestion_query = Text;
            var textChanged = TextChanged;
            if (textChanged != null) {
                textChanged(sender, new SearchEventArgs(SEARCH_LOCATION, Text));
            }
            ListModel<ObjectModel> suggestions = null;
            string query = Text;
            // The callback applies results only when response.Result is the list Search returned
            // and this query is still the latest. If "abc" is followed by "abcd", the late "abc"
            // response is dropped.
            suggestions = WebService.Search(response => 
            {
                if (suggestions != response.Result || query != last_suggestion_query)
                    return;
                suggestions = response.Result;
                SetSuggestions(response.Result);
            }, Text, types: RESULT_TYPES);
        }

        private void HandleClose(object sender, EventArgs e)
        {
            // The cancel is reported with the text as it was, before the field is cleared.
            var searchCancel = SearchCanceled;
            if (searchCancel != null) {
                searchCancel(sender, new SearchEventArgs(SEARCH_LOCATION, search_text_field.Text));
            }
            search_text_field.Text = string.Empty;
            track_add_search_view.TryDismissKeyboard();
            SetSearchResultsVisibility(ViewStates.Gone);
            DisplayMainViewAndHeader(false, false);
        }
        #endregion

        private void AddTrack(ObjectKey key)
        {
            // Marks the adapter as busy with an action before the new key is appended.
            EditableAdapter.IsPerformingAction = true;
            EditableAdapter.AddTrackToAdapter(key);
            // AlwaysScroll makes the list jump to the new last row when the data change is
            // applied.
            editable_list_view.TranscriptMode = TranscriptMode.AlwaysScroll;
            EditableAdapter.NotifyDataSetChanged();
            // Must add the track before the keys are set and only then can showing the track be done so all tracks are properly being tracked.
            editable_list_view.Post((Action)(()=> {
                editable_list_view.TranscriptMode = TranscriptMode.Disabled;
                var trackView = editable_list_view.GetViewForID(EditableAdapter.GetItemId(EditableAdapter.Count - 1));
                trackView.Visibility = ViewStates.Visible;
                SetSearchResultsVisibility(ViewStates.Gone);
            }));
        }
        #endregion

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // The picked stream is read off the main thread, then the event and progress indicator
            // run on the main thread. Results other than Ok go straight to the base.
            if (resultCode == (int)Result.Ok) {
                Hyena.ThreadAssist.InvokeOffMainThread(() => {
                    FileData imageFile;
                    using (Stream inputStream = Activity.ContentResolver.OpenInputStream(data.Data)) {
                        imageFile = new FileData(inputStream, "artwork", "image.png", "image/png");
                    }
                    Hyena.ThreadAssist.ProxyToMain(() => {
                        var imageChangedHandler = ImageChanged;
                        if (imageChangedHandler != null) {
                            imageChangedHandler(editable_playlist, imageFile);
                        }
                        SetHeaderProgressVisible(true);
                    });
                });
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Portrait also calls ShowHeader(showMain &amp;&amp; showHeader). AnimateHeader gets the
        /// inverse of showHeader: the default call collapses `header`, and (false, false) expands
        /// it.
        /// </summary>
        private void DisplayMainViewAndHeader(bool showMain = true, bool showHeader = true)
        {
            if (!DeviceHelper.IsLandscape)
                ShowHeader(showMain && showHeader);
            AnimateHeader(!showHeader);
        }

        private void AnimateHeader(bool showHeader)
        {
            // Does nothing when `header` is missing or already in the requested state.
            if (header == null || (showHeader && header.Visibility == ViewStates.Visible) || (!showHeader && header.Visibility == ViewStates.Gone))
                return;

            // Skips the call when an unfinished animation is already heading the same way; a
            // request in the opposite direction starts a new animation.
            if (collapse_expand_anim != null && !collapse_expand_anim.HasEnded && showHeader != collapse_expand_anim.Collapsing) {
                return;
            }

            if (showHeader)
                header.Visibility = ViewStates.Visible;
            // The animated height is two vertical margins plus the photo size; margins of 16 px
            // and a 64 px photo give 96.
            int totalHeight = (int) (Resources.GetDimension(Resource.Dimension.activity_vertical_margin) * 2
                              + Resources.GetDimension(Resource.Dimension.source_photo_size));
            collapse_expand_anim = new CollapseExpandAnimation(header, !showHeader, totalHeight);
			header.RunAnimation(collapse_expand_anim, 
			                    animationStart: null, animationRepeat: null, 
			                    animationEnd: (sender, e) => 
			{
	            // The header is hidden only after collapsing ends; for expanding, it is made
	            // visible before the animation starts.
	            if (!showHeader)
	                header.Visibility = ViewStates.Gone;
	        });
        }

        private void SetSearchResultsVisibility(ViewStates visibility)
        {
            add_track_suggestions_list.Visibility = visibility;
        }

        /// <summary>
        /// Reports double taps as handled and ignores long presses, so the search field's Touch
        /// handler swallows double taps.
        /// </summary>
        private class DisableLongAndDoubleClickGestureDetector : GestureDetector.SimpleOnGestureListener
        {
            public override bool OnDoubleTapEvent(MotionEvent e)
            {
                return true;
            }

            public override bool OnDoubleTap(MotionEvent e)
            {
                return true;
            }

            public override void OnLongPress(MotionEvent e)
            {
            }
        }
    }
}
