/*
 * Shows a live radio station's detail screen as one sectioned list and acts as the view for four
 * presenters, all built from the type and key passed in the navigation arguments. The presenters
 * push data in through the view interfaces. SetSectionList creates the section adapter, and the
 * other setters then fill or reveal sections of it. Those setters use Adapter without a null
 * check, so they rely on SetSectionList having run first. Button clicks and taps on nested list
 * items are relayed out as this fragment's own events. The nested recent-listener and track
 * adapters are replaced wholesale, and each old one is unhooked first.
 */
namespace Selbevio.Android.Fragments {

  using System;
  using System.Collections.Generic;

  using Util;

  using global::Android.OS;
  using global::Android.Views;
  using global::Android.Widget;

  using Syroza.Data;
  using Syroza.Selbevio.Data;
  using Syroza.Selbevio.UI;
  using Syroza.Selbevio.UI.Views;
  using Syroza.Selbevio.UI.Presenters;

  using Selbevio.Android.UI.Adapters;

  public class LiveRadioDetailFragment : BaseCatalogFragment< LiveRadioSectionListAdapter,
                                                              LiveRadioSectionListAdapter.LiveRadioGroup,
                                                              View >,
                                         ILiveRadioView,
                                         IRelatedStationsView, IRecentListenersListItemView, ICarouselTracksView {

    /// <summary>
    /// Last states handed in by the presenters. Setting either one to Loaded reveals its section,
    /// while other values are only stored.
    /// </summary>
    ListViewState recent_listeners_state;
    ListViewState recently_played_tracks_state;

    #region BaseFragment Overrides

    /// <summary>
    /// Type and key stay null when no Arguments were supplied, and the presenters are still created
    /// with those nulls. Each presenter is given as a factory lambda, so AddPresenter decides when
    /// it is constructed. The recent-listeners presenter receives only the key.
    /// </summary>
    protected override void CreatePresenters(Bundle savedInstanceState) {
      base.CreatePresenters(savedInstanceState);

      string type = null, key = null;
      if (Arguments != null) {
        type = Arguments.GetString(NavigationManager.EXTRAS_TYPE);
        key = Arguments.GetString(NavigationManager.EXTRAS_KEY);
      }

      AddPresenter(
        () => new LiveRadioPresenter(this, type, key)
      );
      AddPresenter(
        () => new RelatedStationsPresenter(this, type, key)
      );
      AddPresenter(
        () => new RecentListenersListItemPresenter(this, key)
      );
      AddPresenter(
        () => new RecentlyPlayedTracksPresenter(this, type, key)
      );
    }

    /// BaseCatalogFragment Overrides ///

    protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
      // The base call builds the view first; the click handlers and margins below are then applied
      // to the inherited buttons.
      View view = base.CreateView(inflater, container, savedInstanceState);

      play_button.Click += OnPlayActivated;
      share_button.Click += OnShareActivated;
      favorite_button.Click += OnFavoriteActivated;

      // Adds the padding dimension to the left of share and the right of favorite. The params are
      // assigned back so the changed margins are applied to the views.
      var share_params = (ViewGroup.MarginLayoutParams) share_button.LayoutParameters;
      share_params.LeftMargin = Resources.GetDimensionPixelSize(Resource.Dimension.Padding);
      share_button.LayoutParameters = share_params;

      var favorite_params = (ViewGroup.MarginLayoutParams) favorite_button.LayoutParameters;
      favorite_params.RightMargin = Resources.GetDimensionPixelSize(Resource.Dimension.Padding);
      favorite_button.LayoutParameters = favorite_params;

      // remove the second divider that it base adds in favor of this cards
      if (AdapterView is ListView) ((ListView) AdapterView).DividerHeight = 0;

      return view;
    }

    /// <summary>
    /// Handlers are detached before the references are dropped so the buttons no longer call into
    /// this fragment. The adapter is torn down before the base teardown runs.
    /// </summary>
    protected override void DestroyView() {
      play_button.Click -= OnPlayActivated;
      share_button.Click -= OnShareActivated;
      favorite_button.Click -= OnFavoriteActivated;

      play_button = null;
      share_button = null;

      if (Adapter != null) Adapter.OnDestroy();

      base.DestroyView();
    }

    /// <summary>
    /// Each relay copies the event into a local first, so a subscriber removed between the null
    /// check and the call cannot cause a null invocation. The original sender is passed through
    /// unchanged.
    /// </summary>
    void OnPlayActivated(object sender, EventArgs args) {
      var handler = PlayActivated;
      if (handler != null) handler(sender, args);
    }

    void OnShareActivated(object sender, EventArgs args) {
      var handler = ShareActivated;
      if (handler != null) handler(sender, args);
    }

    void OnFavoriteActivated(object sender, EventArgs args) {
      var handler = FavoriteActivated;
      if (handler != null) handler(sender, args);
    }

    #endregion

    #region LiveRadioView implementation

    /// <summary>
    /// Maps the presenter-facing state straight onto the base catalog State.
    /// </summary>
    public ListViewState LiveRadioState { get { return State; } set { State = value; } }

    public void SetSectionList(IList<LiveRadioSection> sectionList) {
      // While the section list scrolls, the sliding menu is disabled, and it is re-enabled when
      // scrolling stops: scrolling=true leads to SetSlidingMenuEnabled(false). This only happens
      // when the hosting activity is a BaseFragmentActivity.
      Adapter = new LiveRadioSectionListAdapter(this.Activity, sectionList, (scrolling) => {
        if (this.Activity is Activities.BaseFragmentActivity) {
          ((Activities.BaseFragmentActivity) this.Activity).SetSlidingMenuEnabled(!scrolling);
        }
      });
      // The list is marked Loaded only after the new adapter is in place.
      State = ListViewState.Loaded;
    }

    public event EventHandler PlayActivated;
    public event EventHandler ShareActivated;
    public event EventHandler FavoriteActivated;
    public event EventHandler MoreActivated;

    /// <summary>
    /// Does nothing while favorite_button is null; otherwise it swaps between the enabled and plain
    /// favorite tiles.
    /// </summary>
    public void SetFavoriteStatus(bool isFavorited) {
      if (favorite_button != null) {
        int favorite_drawable = isFavorited ?
          Resource.Drawable.tile_live_radio_favorite_enabled :
          Resource.Drawable.tile_live_radio_favorite;

        favorite_button.SetImageResource(favorite_drawable);
      }
    }

    public void SetLiveRadioErrorText(string primary, bool canRetry) {
    }

    public event EventHandler RetryActivated;

    public void SetShowCatalogLabels(bool showLabels) {
    }

    /// <summary>
    /// Only reveals the section; passing false leaves it as it was.
    /// </summary>
    public void SetShowAbout(bool showAbout) {
      if (showAbout) {
        Adapter.ShowLiveRadioSection(LiveRadioSectionType.AboutThisLiveStation);
      }
    }

    public void SetStationDescriptionText(string descriptionText) {
      // A null or empty description leaves the existing text untouched.
      if (!string.IsNullOrEmpty(descriptionText)) {
        Adapter.AboutThisLiveStationView.Text = descriptionText;
      }
    }

    public void SetShowMoreBy(bool show) {
    }

    public void SetMoreByMeta(string prefixText, string liveRadioName, Uri iconUri) {
    }

    #endregion

    #region RelatedStationView implementation

    public event Action<object, int, int, Syroza.Selbevio.UI.ListItem> ItemActivated;

    public event Action<object, int, int, Syroza.Selbevio.UI.ListItem, object> ItemActionActivated;

    /// <summary>
    /// Delegates to the inherited source menu with the same arguments and returns its result.
    /// </summary>
    public bool ShowStationMenu(Source source, int index, object userData) {
      return ShowSourceMenu(source, index, userData);
    }

    public void SetListItems(IList<Syroza.Selbevio.UI.ListItem> listItems) {
      // The private relay methods are handed to the adapter, so taps on related stations surface
      // as this view's ItemActivated and ItemActionActivated events. The section is revealed
      // whenever a list arrives, even an empty one.
      Adapter.SetRelatedStations(listItems, OnRelatedStationsItemActivated, OnRelatedStationsItemActionActivated);
      Adapter.ShowLiveRadioSection(LiveRadioSectionType.RelatedStations);
    }

    public void AddRangeToList(IList<Syroza.Selbevio.UI.ListItem> listItems) {
    }

    void OnRelatedStationsItemActivated(object obj, int arg1, int arg2, Syroza.Selbevio.UI.ListItem item) {
      var handler = ItemActivated;
      if (handler != null) handler(obj, arg1, arg2, item);
    }

    void OnRelatedStationsItemActionActivated(object obj, int arg1, int arg2, Syroza.Selbevio.UI.ListItem item, object data) {
      var handler = ItemActionActivated;
      if (handler != null) handler(obj, arg1, arg2, item, data);
    }

    #endregion

    #region RecentListenersView implementation

    public event EventHandler<global::Util.EventArgs<int>> UserSelected;

    public void SetUserListItems(IList<Syroza.Selbevio.UI.ListItem> userListItems) {
      // clean up any old numbers...
      if (Adapter.RecentListenersItem.Adapter is RecentListenersListItemAdapter) {
        var adapter = ((RecentListenersListItemAdapter) Adapter.RecentListenersItem.Adapter);
        adapter.ItemActivated -= OnUserSelected;
        adapter.OnDestroy();
      }

      var list_adapter = new RecentListenersListItemAdapter(Activity, userListItems);
      list_adapter.LayoutResource = Resource.Layout.dj_recent_listener_item;
      list_adapter.ItemActivated += OnUserSelected;
      Adapter.RecentListenersItem.Adapter = list_adapter;
    }

    public ListViewState RecentListenersState {
      get { return recent_listeners_state; }
      set {
        recent_listeners_state = value;
        // Only Loaded reveals the section; other states never hide it again.
        if (value == ListViewState.Loaded) {
          Adapter.ShowLiveRadioSection(LiveRadioSectionType.RecentListeners);
        }
      }
    }

    void OnUserSelected(object itemListener, int position, int section, Syroza.Selbevio.UI.ListItem listItem) {
      // Forwards only the tapped position, wrapped in EventArgs<int>, with this fragment as the
      // sender rather than the adapter.
      if (UserSelected != null) UserSelected(this, new global::Util.EventArgs<int>(position));
    }

    #endregion

    #region RecentlyPlayedTracksView implementation

    /// <summary>
    /// Position, section and userData are dropped; subscribers receive only the tapped item.
    /// </summary>
    void OnTrackActivated(Object itemListener, Int32 position, Int32 section, KeyedListItem listItem) {
      var handler = TrackActivated;
      if (handler != null) handler(this, new KeyedListItemEventArgs(listItem));
    }

    void OnTrackActionActivated(Object itemListener, Int32 position, Int32 section, KeyedListItem listItem, Object userData) {
      var handler = TrackActionActivated;
      if (handler != null) handler(this, new KeyedListItemEventArgs(listItem));
    }

    public event EventHandler<KeyedListItemEventArgs> TrackActivated;

    public event EventHandler<KeyedListItemEventArgs> TrackActionActivated;

    public void SetTracks(IList<KeyedListItem> tracks) {
      // clean up any old numbers...
      if (Adapter.RecentlyPlayedTracksItem.Adapter is UI.Adapters.RecentlyPlayedTracksListItemAdapter) {
        var adapter = ((UI.Adapters.RecentlyPlayedTracksListItemAdapter) Adapter.RecentlyPlayedTracksItem.Adapter);
        adapter.ItemActivated -= OnTrackActivated;
        adapter.ItemActionActivated -= OnTrackActionActivated;
        adapter.OnDestroy();
      }

      var track_adapter = new UI.Adapters.RecentlyPlayedTracksListItemAdapter(Activity, tracks);
      track_adapter.ItemActivated += OnTrackActivated;
      track_adapter.ItemActionActivated += OnTrackActionActivated;
      Adapter.RecentlyPlayedTracksItem.Adapter = track_adapter;
    }

    public void UpdateTracks(IList<KeyedListItem> tracks) {
      // Rebuilds the whole track adapter instead of updating the existing one in place.
      SetTracks(tracks);
    }

    public ListViewState RecentlyPlayedTracksState {
      get { return recently_played_tracks_state; }
      set {
        recently_played_tracks_state = value;
        if (value == ListViewState.Loaded) {
          Adapter.ShowLiveRadioSection(LiveRadioSectionType.RecentlyPlayed);
        }
      }
    }

    #endregion

    #region CatalogView Implementation

    /// <summary>
    /// These explicit IListView&lt;ListItem&gt; members forward to the inherited members of the
    /// same names, so callers using the interface get the base catalog behaviour.
    /// </summary>
    event ListLoadHandler IListView<ListItem>.LoadActivated {
      add { LoadActivated += value; }
      remove { LoadActivated -= value; }
    }

    event EventHandler IListView<ListItem>.GoOnlineActivated {
      add { GoOnlineActivated += value; }
      remove { GoOnlineActivated -= value; }
    }

    bool IListView<ListItem>.ShowScrollLoadingIndicator {
      get { return ShowScrollLoadingIndicator; }
      set { ShowScrollLoadingIndicator = value; }
    }

    bool IListView<ListItem>.ShowDragLoadingIndicator {
      get { return ShowDragLoadingIndicator; }
      set { ShowDragLoadingIndicator = value; }
    }

    void IListView<ListItem>.SetEmptyText(string primary, string secondary) {
      SetEmptyText(primary, secondary);
    }

    void IListView<ListItem>.SetErrorText(string primary, bool can_retry, bool can_go_online) {
      SetErrorText(primary, can_retry, can_go_online);
    }

    void IListView<ListItem>.EnableDragRefresh() {
      EnableDragRefresh();
    }

    void IListView<ListItem>.DisableDragRefresh() {
      DisableDragRefresh();
    }

    void IListView<ListItem>.SetScrollLoadIndicatorEnabled(bool enabled) {
      SetScrollLoadIndicatorEnabled(enabled);
    }

    #endregion
  }

}
