/*
 * Guides the user to pick enough favorite artists to unlock a personalized taste profile station.
 * The constructor requests the user's favorite artists from the web service and fills the view's
 * fixed texts. Each load, add or remove refreshes the list and recomputes the state as one of
 * Locked, Creating, Error or Unlocked. That state comes from the artist count against
 * StationUnlockCount and two flags. Reaching the count reloads the current user, and an empty
 * TasteProfileRadioKey marks an error that Try Again retries. Removals update the list locally
 * before the server call, then reload from the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;
using Vernacular;
using Util;
using System.Collections;

namespace Syroza.Selbevio.UI.Presenters
{
    public class UnlockTasteProfilePresenter : Presenter<IUnlockTasteProfileView>
    {
        /// <summary>
        /// Last state pushed to the view; UpdateUnlockState compares against it, so SetUnlockState
        /// is called only on a change.
        /// </summary>
        private UnlockState current_unlock_state;
        /// <summary>
        /// Null until the first favorites response arrives; afterwards holds only Artist models, in
        /// reverse of the server's order.
        /// </summary>
        private ListModel<ObjectModel> favorite_artist_list;

        private bool is_creating;
        private bool is_error;

        public UnlockTasteProfilePresenter(IUnlockTasteProfileView view)
            : base(view)
        {
            LoadFavoriteArtists();
            SetUnlockCount();
            SetHeaderData();
            SetCreatingText();
            SetReadyText();
            SetErrorText();

            // The view is told Locked on creation; later states are sent only when
            // UpdateUnlockState finds a different one.
            current_unlock_state = UnlockState.Locked;
            View.SetUnlockState(current_unlock_state);

            view.ArtistActivated += view_ArtistActivated;
            view.RemoveActivated += view_RemoveActivated;
            view.ItemActivated += view_ItemActivated;
            view.NavigateActivated += view_NavigateActivated;
            view.ChangeActivated += view_ChangeActivated;
            view.TryAgainActivated += view_TryAgainActivated;
        }

        private ListModel<ObjectModel> FavoriteArtistList
        {
            get
            {
                return favorite_artist_list;
            }

            // A null assignment is ignored, so the previous list stays. Example: a server list
            // [A1, Album, A2] becomes [A2, A1].
            set
            {
                if (value != null)
                {
                    var list = (IEnumerable<ObjectModel>)value;
                    var filtered = list.Where(model => model is Artist);
                    var reversed = filtered.Reverse();
                    favorite_artist_list = new ListModel<ObjectModel>(reversed);
                }
            }
        }

        private int UnlockCount
        {
            get
            {
                // With no current user the count is 0, so any artist count, even zero, counts as
                // having reached it.
                return (Session.CurrentUser != null) ? (int)Session.CurrentUser.StationUnlockCount : 0;
            }
        }

        private string TasteProfileStationName
        {
            get
            {
                return (Session.CurrentUser != null) ? Session.CurrentUser.LockedStationName : string.Empty;
            }
        }

        private int ArtistCount
        {
            get
            {
                return FavoriteArtistList != null ? FavoriteArtistList.Count : 0;
            }
        }

        private bool IsCreating
        {
            get
            {
                return is_creating;
            }
            // Setting either flag recomputes the state at once, so each assignment in
            // LoadTasteProfileKey and ReloadCurrentUser can push a state to the view.
            set
            {
                is_creating = value;
                UpdateUnlockState();
            }
        }

        private bool IsError
        {
            get
            {
                return is_error;
            }
            set
            {
                is_error = value;
                UpdateUnlockState();
            }
        }

        public override void Dispose()
        {
            View.ArtistActivated -= view_ArtistActivated;
            View.RemoveActivated -= view_RemoveActivated;
            View.ItemActivated -= view_ItemActivated;
            View.NavigateActivated -= view_NavigateActivated;
            View.ChangeActivated -= view_ChangeActivated;
            View.TryAgainActivated -= view_TryAgainActivated;

            base.Dispose();
        }

        private void LoadFavoriteArtists()
        {
            // Asks for artist favorites only, with the avatar icon and album count fields;
            // OnArtistsLoaded receives the result.
            SelbevioServices.WebService.GetFavorites(OnArtistsLoaded,
                null, new List<GetFavorites_Types> { GetFavorites_Types.Artists }, null, null, null,
                "avatarIcon, Artist.albumCount", false);
        }

        private void OnArtistsLoaded(SelbevioResult<ListModel<ObjectModel>> result)
        {
            // A null result or payload leaves the current list and state untouched, and no error
            // is shown.
            if (Disposed || result == null || result.Result == null)
                return;

            FavoriteArtistList = result.Result;
            UpdateListItemsAndState();
        }

        private void UpdateListItemsAndState()
        {
            SetListItems();

            // Runs on every list update that ends at or above the count. Example: UnlockCount 3
            // with 3 artists starts a user reload and sets IsCreating, so the view shows Creating;
            // a later removal that still leaves 3 or more starts another reload.
            if (ArtistCount >= UnlockCount)
            {
                OnUnlockCountReached();
            }

            UpdateUnlockState();
        }

        private void SetListItems()
        {
            var items = new List<ListItem>();

            foreach (var model in FavoriteArtistList)
            {
                var artist = model as Artist;
                if (artist != null)
                {
                    var item = CreateListItem(artist);
                    items.Add(item);
                }
            }

            // The view's items line up index for index with FavoriteArtistList, which the remove
            // and item handlers rely on when they use view indices.
            View.SetListItems(items);
        }

        private void SetHeaderData()
        {
            SetHeaderText();
            SetHeaderImageUri();
        }

        private void SetHeaderText()
        {
            if (Session.CurrentUser == null)
                return;

            var message_format = Catalog.GetString("Unlock {0}", "{0} is the name of the user's taste profile station, e.g. 'Bob FM'");
            var instruction_format = Catalog.GetString("Tell us {0} of your favorite artists to unlock and start personalizing your station.", "{0} is the number of artists needed to unlock");

            // Station name and unlock count are read only here, at construction, so the header is
            // not refreshed when the user is reloaded.
            var message = Catalog.Format(message_format, TasteProfileStationName);
            var instruction = Catalog.Format(instruction_format, UnlockCount);

            View.SetHeaderText(message, instruction);
        }

        private void SetHeaderImageUri()
        {
            if (Session.CurrentUser == null ||
                Session.CurrentUser.StationIconUri == null)
                return;

            // new Uri throws UriFormatException when StationIconUri is not a valid absolute URI.
            var stationIconUri = new Uri(Session.CurrentUser.StationIconUri);

            View.SetHeaderImageUri(stationIconUri);
        }

        private void SetUnlockCount()
        {
            View.SetUnlockCount(UnlockCount);
        }

        private void view_ArtistActivated(object sender, EventArgs<string> args)
        {
            var objectKey = args.Value;

            // The incoming key string is cast to ObjectKey and checked against the loaded list to
            // stop a duplicate add; with no list yet the check is skipped.
            if (FavoriteArtistList != null && FavoriteArtistList.Any(artist => artist.ObjectKey == (ObjectKey)objectKey))
            {
                DialogManager.ShowToast(ToastType.Error, Catalog.GetString("Artist already added. Please try again."), true);
                return;
            }

            var keys = new List<ObjectKey> {(ObjectKey)objectKey};

            // On success the whole list is fetched again rather than added locally, so order,
            // count and state come from the server.
            SelbevioServices.WebService.AddToFavorites(response =>
            {
                if (!Disposed)
                {
                    if (response != null && response.Result)
                    {
                        LoadFavoriteArtists();
                    }
                    else
                    {
                        DialogManager.ShowToast(ToastType.Error, Catalog.GetString("Couldn't add artist. Please try again."), true);
                    }
                }
            }, keys);
        }

        private void view_RemoveActivated(object sender, EventArgs<int> args)
        {
            var index = args.Value;
            RemoveArtist(index);
        }

        private void view_ItemActivated(object sender, EventArgs<int> args)
        {
            var index = args.Value;

            // Any index at or past ArtistCount, for example 2 when two artists are loaded, starts
            // an artist search; indices of loaded artists do nothing here.
            if (index >= ArtistCount)
            {
                View.StartSearch();
            }
        }

        private void view_NavigateActivated(object sender, EventArgs args)
        {
            if (Session.CurrentUser != null)
            {
                NavigateToTasteProfileStation(Session.CurrentUser.TasteProfileRadioKey);
            }
        }

        private void view_ChangeActivated(object sender, EventArgs args)
        {
            // Removes the last entry, which after the setter's reversal is the first artist in the
            // server's order.
            if (FavoriteArtistList != null && FavoriteArtistList.Count > 0)
            {
                var removeIndex = FavoriteArtistList.Count - 1;
                RemoveArtist(removeIndex);
            }
        }

        private void view_TryAgainActivated(object sender, EventArgs args)
        {
            LoadTasteProfileKey();
        }

        private void RemoveArtist(int index)
        {
            // Indices at or past Count are ignored.
            if (FavoriteArtistList != null && FavoriteArtistList.Count > index)
            {
                var artist_key = FavoriteArtistList[index].ObjectKey;
                var keys = new List<ObjectKey> {artist_key};
                // Removed locally and shown before the server answers, so the state can drop back
                // to Locked at once.
                FavoriteArtistList.RemoveAt(index);
                UpdateListItemsAndState();

                SelbevioServices.WebService.RemoveFromFavorites(response =>
                {
                    if (!Disposed)
                    {
                        if (response == null || !response.Result)
                        {
                            DialogManager.ShowToast(ToastType.Error, Catalog.GetString("Couldn't remove artist. Please try again."), true);
                        }

                        // Reloads after failure too, so a failed removal puts the artist back into
                        // the list.
                        LoadFavoriteArtists();
                    }
                }, keys);
            }
        }

        private ListItem CreateListItem(Artist artist)
        {
            if (artist == null)
            {
                return null;
            }

            // Prefers the avatar icon when its string is set, otherwise the artist's general icon.
            var iconUri = !string.IsNullOrEmpty(artist.AvatarIconUriString) ?
                artist.AvatarIconUri :
                artist.IconUri;

            var item = new ListItem
            {
                IconUri = iconUri,
                PrimaryText = artist.GetPrimaryText(),
                SecondaryText = artist.GetSecondaryText(),
            };

            return item;
        }

        #region Taste Profile Creation

        private void OnUnlockCountReached()
        {
            LoadTasteProfileKey();
        }

        private void LoadTasteProfileKey()
        {
            // Order matters: coming from Error, IsCreating goes true first, giving Creating, then
            // clearing IsError keeps Creating. Reversed, the view would briefly show Unlocked.
            IsCreating = true;
            IsError = false;

            ReloadCurrentUser();
        }

        private void ReloadCurrentUser()
        {
            // The callback decides success: no user, or a user whose TasteProfileRadioKey is
            // empty, counts as an error.
            Session.ReloadCurrentUser(user =>
            {
                if (Disposed)
                    return;

                // IsError is set before IsCreating is cleared, so the state moves straight from
                // Creating to Error or Unlocked; clearing IsCreating first would flash Unlocked
                // before Error.
                IsError = (user == null) || (user.TasteProfileRadioKey == ObjectKey.Empty);
                IsCreating = false;

            }, false);
        }

        #endregion

        #region Unlock State

        private void SetCreatingText()
        {
            var messageFormat = Catalog.GetString("Creating {0}", "{0} is the name of the user's taste profile station - e.g. Bob FM");
            // The station name is read once at construction, like the header and ready texts.
            var message = Catalog.Format(messageFormat, TasteProfileStationName);

            View.SetCreatingStationText(message);
        }

        private void SetReadyText()
        {
            var messageFormat = Catalog.GetString("{0} is ready for you.", "{0} is the name of the user's taste profile station - e.g. Bob FM");
            var messageMain = Catalog.Format(messageFormat, TasteProfileStationName);
            var messageFooter = Catalog.GetString("Your station is always evolving. Keep playing and favoriting to update the sound of your station.");

            var buttonTextLeft = Catalog.GetString("Check out your station");
            var buttonTextRight = Catalog.GetString("Change your favorite artists");

            View.SetStationReadyText(messageMain, messageFooter, buttonTextLeft, buttonTextRight);
        }

        private void SetErrorText()
        {
            var errorText = Catalog.GetString("Sorry, there was an error creating your station.");
            var tryAgainText = Catalog.GetString("Try Again");

            View.SetErrorText(errorText, tryAgainText);
        }

        private void NavigateToTasteProfileStation(ObjectKey key)
        {
            // Opens the station view for the taste profile key as the top view, tagged with type
            // "tp".
            var extras = new Dictionary<string, string>
            {
                { NavigationManager.EXTRAS_KEY, (string)key },
                { NavigationManager.EXTRAS_TYPE, "tp" },
                { NavigationManager.EXTRAS_TOP_VIEW, bool.TrueString }
            };

            NavigationManager.Navigate(typeof(IStationView), extras);
        }

        private void UpdateUnlockState()
        {
            // Too few artists always gives Locked, whatever the flags, and Creating outranks
            // Error. Example: UnlockCount 5, 3 artists, is_error true gives Locked.
            var new_unlock_state = UnlockState.Locked;

            if (ArtistCount < UnlockCount)
            {
                new_unlock_state = UnlockState.Locked;
            }
            else if (IsCreating)
            {
                new_unlock_state = UnlockState.Creating;
            }
            else if (IsError)
            {
                new_unlock_state = UnlockState.Error;
            }
            else
            {
                new_unlock_state = UnlockState.Unlocked;
            }

            if (current_unlock_state != new_unlock_state)
            {
                current_unlock_state = new_unlock_state;
                View.SetUnlockState(current_unlock_state);
            }
        }

        #endregion
    }
}
