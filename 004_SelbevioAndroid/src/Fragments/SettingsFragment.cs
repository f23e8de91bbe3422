/*
 * Builds and drives the settings screen: account details, subscribe and gift-card buttons,
 * streaming and download quality, auto-sync, sleep timer, gapless playback and audio effects.
 * Three presenters created in CreatePresenters push state in through the ISettingsView,
 * ISleepTimerSettingsView and ISleepTimerStatusView setters and listen to the events this fragment
 * exposes. Choices are made through Android context menus: a row tap opens the menu registered on
 * that row, OnCreateContextMenu fills it from state stored earlier (quality options, sleep timer
 * options, current session values), and OnContextItemSelected maps the picked item back to an enum
 * and raises events. All view access goes through view_holder, which exists only between
 * CreateView and DestroyView, so setters and event subscriptions must fall inside that window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Hyena;
using Hyena.Json;
using Syroza;
using Syroza.Selbevio;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.MobileCarrier;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Player.AudioFx;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Activities;
using Selbevio.Android.Util;
using Vernacular;

namespace Selbevio.Android.Fragments
{
  // NOTE: SettingsFragment does (and will) use the obsolete ContextMenu interface/API
  //       due to one big reason: no need to write another dumb picker/selector dialog
  //       fragment UI; all that consistency across browsers, desktop apps, etc, is
  //       quite nice to have. That custom UI was already implemented using framework
  //       UI provided by Android, so, yeah, deal with the alternate API implementation.
  public class SettingsFragment : BaseFragment,
                                  ISettingsView,
                                  View.IOnLongClickListener,
                                  ISleepTimerSettingsView,
                                  ISleepTimerStatusView
  {
    const string TAG = "SettingsFragment";

    /// <summary>
    /// True when the fragment was rebuilt from saved state; OnResume then skips re-raising the gift
    /// card handlers so a rotation or restore does not reopen the redeem flow.
    /// </summary>
    bool suppress_redeem_dialog;
    /// <summary>
    /// Cached child views of the inflated layout; set in CreateView and nulled in DestroyView, and
    /// most members dereference it without a null check.
    /// </summary>
    SettingsFragmentViewHolder view_holder;
    /// <summary>
    /// Supplied by SetOptions; a sleep timer menu item's Order is its index in this list, so the
    /// list must not change between building the menu and handling the pick.
    /// </summary>
    IList<SleepTimerSetting> sleep_timer_options;

    /// <summary>
    /// Quality/kbps pairs listed, in this order, in all three quality menus;
    /// SetAvailableStreamQualityOptions must have run before any of those menus is opened, since
    /// LoadStreamQualityMenu iterates this list.
    /// </summary>
    IList<KeyValuePair<StreamQuality, int>> available_quality_options;
    StreamQuality recommended_wifi_quality;
    StreamQuality recommended_cellular_quality;
    StreamQuality recommended_offline_quality;
    /// <summary>
    /// The option whose menu item is enabled only for users with Unlimited or Plus.
    /// </summary>
    StreamQuality premium_quality;
    /// <summary>
    /// The option marked with an asterisk plus a disabled footnote item; StreamQuality.Unknown
    /// means no option is marked.
    /// </summary>
    StreamQuality asterisk_quality;


    /// <summary>
    /// Long clicks on the privacy policy row; OnLongClick acts on every third one.
    /// </summary>
    int times_long_clicked = 0;

    public SettingsFragment ()
    {
    }

    protected override void CreatePresenters (Bundle savedInstanceState)
    {
      // A null bundle means first creation, so the flag starts false; OnSaveInstanceState always
      // stores true, so any restore sets it.
      suppress_redeem_dialog = savedInstanceState != null &&
                               savedInstanceState.GetBoolean ("suppress_redeem_dialog");

      // Each presenter is handed this fragment as its view, which is why the class implements all
      // three view interfaces.
      AddPresenter<SettingsPresenter> (
        () => new SettingsPresenter (this)
      );
      AddPresenter<SleepTimerSettingsPresenter> (
        () => new SleepTimerSettingsPresenter (this)
      );
      AddPresenter<SleepTimerStatusPresenter> (
        () => new SleepTimerStatusPresenter (this)
      );
    }

    protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      // attachToRoot is false because the fragment framework attaches the returned view to the
      // container itself.
      var v = inflater.Inflate (Resource.Layout.SettingsFragment, container, false);
      // The holder is built before any handler below is attached, so the initial switch state it
      // sets does not fire OnToggleGaplessPlayback.
      view_holder = new SettingsFragmentViewHolder (this, v);

      // Registering lets Activity.OpenContextMenu on these views reach OnCreateContextMenu, and
      // also lets a long-press open the same menu.
      RegisterForContextMenu (view_holder.auto_sync_option_container);
      RegisterForContextMenu (view_holder.wifi_quality_container);
      RegisterForContextMenu (view_holder.cellular_quality_container);
      RegisterForContextMenu (view_holder.offline_quality_container);
      RegisterForContextMenu (view_holder.sleep_timer_view);

      // Most of these handlers just open the context menu registered above; the offline row
      // instead raises OfflineStreamQualityActivated.
      view_holder.auto_sync_option_container.Click += OnAutoSyncActivated;
      view_holder.wifi_quality_container.Click += OnWifiQualityActivated;
      view_holder.cellular_quality_container.Click += OnCellularQualityActivated;
      view_holder.offline_quality_container.Click += OnOfflineQualityActivated;
      view_holder.attribution_info.Click += OnAttributionActivated;
      view_holder.sleep_timer_view.Click += OnSleepTimerActivated;
      // The switch and the audio effects row may be missing from the inflated layout, in which
      // case FindViewById left them null.
      if (view_holder.gapless_switch != null) {
        view_holder.gapless_switch.CheckedChange += OnToggleGaplessPlayback;
      }
      if (view_holder.audio_effects_view != null) {
        view_holder.audio_effects_view.Click += OnAudioFxActivated;
      }

      return v;
    }

    public event EventHandler RefreshNeeded;

    /// <summary>
    /// True only when the map holds an entry for fxType and that JSON object has an "Enable" member
    /// read as true; a missing entry or a missing member gives false.
    /// </summary>
    private static bool IsAudioFxEnabled (IDictionary<AudioFxType, JsonObject> availFx, AudioFxType fxType)
    {
      bool enabled = false;
      JsonObject objValue = null;

      return availFx.TryGetValue (fxType, out objValue) &&
            (objValue.TryGetValue<bool> ("Enable", out enabled) && enabled);
    }

    /// <summary>
    /// Writes a one-line summary of the active effects, listed in the fixed order Equalizer, Bass
    /// Boost, Virtualizer; with equalizer and virtualizer on it reads "Equalizer, Virtualizer
    /// Enabled", and with none on it reads "Disabled". Called from OnResume so returning from the
    /// effects screen refreshes it.
    /// </summary>
    private void UpdateAudioFxStatus ()
    {
      // Skipped entirely when the layout has no status view.
      if (view_holder.audio_effects_status != null) {
        var availFx = Session.AvailableAudioFx;
        var enabledFx = new List<string> ();

        if (IsAudioFxEnabled (availFx, AudioFxType.Equalizer)) {
          enabledFx.Add (Catalog.GetString ("Equalizer"));
        }

        if (IsAudioFxEnabled (availFx, AudioFxType.BassBoost)) {
          enabledFx.Add (Catalog.GetString ("Bass Boost"));
        }

        if (IsAudioFxEnabled (availFx, AudioFxType.Virtualizer)) {
          enabledFx.Add (Catalog.GetString ("Virtualizer"));
        }

        string enabledFxSummary = string.Empty;
        if (enabledFx.Count > 0) {
          enabledFxSummary = string.Format ("{0} {1}", string.Join (", ", enabledFx), Catalog.GetString ("Enabled"));
        } else {
          enabledFxSummary = Catalog.GetString ("Disabled");
        }
        view_holder.audio_effects_status.Text = enabledFxSummary;
      }
    }

    /// <summary>
    /// Detaches every handler CreateView attached plus the long-click listener
    /// SetHasAdvancedSettings may have installed, then drops the holder; any setter or event
    /// accessor that uses view_holder needs a new CreateView after this.
    /// </summary>
    protected override void DestroyView ()
    {
      view_holder.privacy_policy_view.SetOnLongClickListener (null);

      view_holder.auto_sync_option_container.Click -= OnAutoSyncActivated;
      view_holder.wifi_quality_container.Click -= OnWifiQualityActivated;
      view_holder.cellular_quality_container.Click -= OnCellularQualityActivated;
      view_holder.offline_quality_container.Click -= OnOfflineQualityActivated;
      view_holder.attribution_info.Click -= OnAttributionActivated;
      view_holder.sleep_timer_view.Click -= OnSleepTimerActivated;
      if (view_holder.gapless_switch != null) {
        view_holder.gapless_switch.CheckedChange -= OnToggleGaplessPlayback;
      }
      if (view_holder.audio_effects_view != null) {
        view_holder.audio_effects_view.Click -= OnAudioFxActivated;
      }

      view_holder = null;
    }

    /// <summary>
    /// Hidden developer toggle, reachable only while SetHasAdvancedSettings has installed this
    /// fragment as the privacy policy row's long-click listener. On devices with a media decoder it
    /// flips the playback backend and relabels the license row and the debug menu item; otherwise
    /// it flips the "chunkedEncoding" setting. Either way a toast reports the new state.
    /// </summary>
    public bool OnLongClick (View view)
    {
      // Pre-increment: the first long click makes the count 1 and does nothing, the third makes it
      // 3 and toggles, then again at 6, 9 and so on.
      if (++times_long_clicked % 3 == 0) {
        string message;

        if (DeviceHelper.HasMediaDecoder) {
          // The chained assignment flips the device flag and keeps the new value for the message
          // and labels below.
          var value = DeviceHelper.UseNativePlayback = !DeviceHelper.UseNativePlayback;
          message = string.Format ("Now using {0}", value ? "NativeAudio" : "AudioTrack");

          if (view_holder != null && view_holder.attribution_info != null) {
            // The label is rebuilt from the base text rather than appended to, so repeated toggles
            // never stack suffixes.
            view_holder.attribution_info.Text = Vernacular.Catalog.GetString ("Open Source Licenses") + (
              value ? " - NativeAudio" : " - AudioTrack"
            );
          }

          if (SelbevioDebugHelper.TogglePlaybackMenuItem != null) {
            // The title shown is the opposite of the current backend: AudioTrackTitle while native
            // playback is on, NativeAudioTitle while it is off.
            SelbevioDebugHelper.TogglePlaybackMenuItem.SetTitle (DeviceHelper.UseNativePlayback
              ? SelbevioDebugHelper.AudioTrackTitle : SelbevioDebugHelper.NativeAudioTitle
            );
          }
        } else {
          // A missing key counts as off, so the first toggle stores true; an existing value is
          // inverted and written back.
          if (!Syroza.Services.Settings.TryGetValue<bool> ("chunkedEncoding", out bool enabled)) {
            Syroza.Services.Settings["chunkedEncoding"] = enabled = true;
          } else {
            Syroza.Services.Settings["chunkedEncoding"] = enabled = !enabled;
          }

          string enabledMessage = string.Empty;
          if (enabled) {
            // string: "special encoding is now" should be the same as "[on|off]"
            enabledMessage = Catalog.GetString ("on");
          } else {
            enabledMessage = Catalog.GetString ("off");
          }
          message = Catalog.Format (Catalog.GetString (
            "Special encoding is now {0}!",
            "{0} is the activation state of this preference"),
            enabledMessage
          );
        }

        // Reached for both branches; only the message differs.
        DialogManager.ShowToast (ToastType.Info, message);
      }
      // Returns true even on the two non-toggling clicks, so every long click is consumed.
      return true;
    }

    public override void OnSaveInstanceState (Bundle outState)
    {
      base.OnSaveInstanceState (outState);
      // Always true, so any recreation from this bundle suppresses the automatic redeem dialog.
      outState.PutBoolean ("suppress_redeem_dialog", true);
    }

    public override void OnResume ()
    {
      base.OnResume ();

      // When the fragment was opened with the "show_redeem_dialog" argument, nag events stay
      // suppressed until OnStop, and the gift card handlers are raised directly as if the gift
      // card row had been tapped, unless the fragment was restored.
      if (Arguments != null && Arguments.ContainsKey ("show_redeem_dialog")) {
        Session.SubscriptionMonitor.SuppressNagEvents = true;
        // Copied to a local before the null check so a concurrent unsubscribe cannot null it
        // between check and call.
        var giftCardActivated = gift_card_activated;
        if (giftCardActivated != null && !suppress_redeem_dialog) {
          giftCardActivated (this, EventArgs.Empty);
        }
      }

      UpdateAudioFxStatus ();

      // Lets the presenter reload its state every time the screen comes back to the foreground.
      var refreshNeeded = RefreshNeeded;
      if (refreshNeeded != null) {
        refreshNeeded (this, EventArgs.Empty);
      }
    }

    public override void OnStop ()
    {
      base.OnStop ();
      // Undoes the suppression OnResume may have set, whether or not it was set.
      Session.SubscriptionMonitor.SuppressNagEvents = false;
    }

    /// <summary>
    /// These accessors forward straight to the button's Click, so handlers must be added after
    /// CreateView and removed before DestroyView, and the sender they receive is the button, not
    /// the fragment.
    /// </summary>
    public event EventHandler SubscribeButtonActivated {
      add { view_holder.subscribe_button.Click += value; }
      remove { view_holder.subscribe_button.Click -= value; }
    }
    public event EventHandler SignOutButtonActivated {
      add { view_holder.sign_out_button.Click += value; }
      remove { view_holder.sign_out_button.Click -= value; }
    }
    /// <summary>
    /// Mirror of the handlers added through GiftCardActivated so OnResume can invoke them without a
    /// click.
    /// </summary>
    event EventHandler gift_card_activated;
    public event EventHandler GiftCardActivated {
      add {
        view_holder.gift_card_view.Click += value;
        gift_card_activated += value;
      }
      remove {
        view_holder.gift_card_view.Click -= value;
        gift_card_activated -= value;
      }
    }
    public event EventHandler TermsOfServiceActivated {
      add { view_holder.terms_of_service_view.Click += value; }
      remove { view_holder.terms_of_service_view.Click -= value; }
    }
    public event EventHandler PrivacyPolicyActivated {
      add { view_holder.privacy_policy_view.Click += value; }
      remove { view_holder.privacy_policy_view.Click -= value; }
    }
    /// <summary>
    /// Handlers added here are not stored anywhere, so this event never reaches them.
    /// </summary>
    public event EventHandler UserActivated {
      add { }
      remove { }
    }
    /// <summary>
    /// If the holder or the container is missing, the handler is dropped silently and is not
    /// attached later when the view appears.
    /// </summary>
    public event EventHandler ResetDownloadsActivated
    {
      add
      {
        if (view_holder != null && view_holder.reset_downloads_container != null)
          view_holder.reset_downloads_container.Click += value;
      }
      remove
      {
        if (view_holder != null && view_holder.reset_downloads_container != null)
          view_holder.reset_downloads_container.Click -= value;
      }
    }

    /// <summary>
    /// Only Plus or Unlimited users are affected; for anyone else the call is ignored and the row
    /// keeps the state the holder constructor left it in.
    /// </summary>
    public void SetResetDownloadsVisible (bool visible)
    {
      if (Session.CurrentUser != null) {
        if (Session.CurrentUser.IsPlusSubscriber || Session.CurrentUser.HasUnlimited) {
          if (view_holder != null && view_holder.reset_downloads_container != null)
            view_holder.reset_downloads_container.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }
      }
    }

    /// <summary>
    /// Start and finish each toggle once, so a matched pair swaps the gift card row for its spinner
    /// and back; the success flag does not change what is shown.
    /// </summary>
    public void OnGiftCardApplyStarted ()
    {
      ToggleGiftCardActivatedProgress ();
    }

    public void OnGiftCardApplyFinished (bool success)
    {
      ToggleGiftCardActivatedProgress ();
    }

    /// <summary>
    /// Subscribe and mobile-trial requests share the subscribe button's button/spinner pair.
    /// </summary>
    public void OnSubscribeStarted ()
    {
      ToggleSubscribeButtonProgress ();
    }

    public void OnSubscribeFinished (bool success)
    {
      ToggleSubscribeButtonProgress ();
    }

    public void OnStartMobileTrialStarted ()
    {
      ToggleSubscribeButtonProgress ();
    }

    public void SetInTrialQuality(bool isInTrial) { }

    /// <summary>
    /// A presenter-supplied message wins; only a null or empty one is replaced by a success or
    /// error text.
    /// </summary>
    public void OnStartMobileTrialFinished (bool success, string message)
    {
      if (String.IsNullOrEmpty (message)) {
        if (success) {
          message = Catalog.GetString ("Your trial of [product_name] mobile access starts now. Enjoy unlimited music on your mobile devices.");
        } else {
          message = Catalog.GetString ("An error occurred, please try again.");
        }
      }

      DialogManager.Show (null, message, null);
      // The toggle pairs with OnStartMobileTrialStarted, then both views are hidden anyway, so the
      // subscribe button stays gone until SetSubscribeButtonVisible shows it again.
      ToggleSubscribeButtonProgress ();
      view_holder.subscribe_button.Visibility = ViewStates.Gone;
      view_holder.subscribe_progress_indicator.Visibility = ViewStates.Gone;
    }

    private void ToggleSubscribeButtonProgress ()
    {
      ToggleButtonProgress (view_holder.subscribe_button, view_holder.subscribe_progress_indicator);
    }

    private void ToggleGiftCardActivatedProgress ()
    {
      ToggleButtonProgress (view_holder.gift_card_view, view_holder.gift_card_progress_indicator);
    }

    /// <summary>
    /// Decides only from the button's visibility: a visible button is swapped for the spinner, and
    /// a Gone or Invisible one is shown again with the spinner hidden. Example: button visible,
    /// start call hides it; finish call sees Gone and restores it. Calls must come in pairs or the
    /// two views end up swapped.
    /// </summary>
    private void ToggleButtonProgress (View buttonView, View progressView)
    {
      if (buttonView.Visibility != ViewStates.Visible) {
        progressView.Visibility = ViewStates.Gone;
        buttonView.Visibility = ViewStates.Visible;
      } else {
        progressView.Visibility = ViewStates.Visible;
        buttonView.Visibility = ViewStates.Gone;
      }
    }

    /// <summary>
    /// Maps the session setting to its item id in the inflated auto-sync menu; -1 for an unknown
    /// value makes FindItem return null, so no item is checked.
    /// </summary>
    private int MenuResourceForAutoSyncSetting (AutoSyncSetting setting)
    {
      switch (setting) {
      case AutoSyncSetting.Always: return Resource.Id.auto_sync_full;
      case AutoSyncSetting.WifiOnly: return Resource.Id.auto_sync_wifi_only;
      case AutoSyncSetting.Disabled: return Resource.Id.auto_sync_off;
      default: return -1;
      }
    }

    /// <summary>
    /// Item ids for the Wi-Fi menu; OnContextItemSelected holds the reverse mapping, so both must
    /// change together.
    /// </summary>
    private int ResourceIdForWifiQualitySetting (StreamQuality quality)
    {
      switch (quality) {
      case StreamQuality.SuperLow: return Resource.Id.wifi_quality_premium_lossless_48;
      case StreamQuality.VeryLow: return Resource.Id.wifi_quality_plus_160;
      case StreamQuality.Low: return Resource.Id.wifi_quality_web_app_96;
      case StreamQuality.High: return Resource.Id.wifi_quality_apollo_192;
      case StreamQuality.VeryHigh: return Resource.Id.wifi_quality_stream14_320;
      default: return -1;
      }
    }

    /// <summary>
    /// Same five qualities with cellular ids, kept distinct so a pick identifies which setting it
    /// belongs to.
    /// </summary>
    private int ResourceIdForCellularQualitySetting (StreamQuality quality)
    {
      switch (quality) {
      case StreamQuality.SuperLow: return Resource.Id.cellular_quality_premium_lossless_48;
      case StreamQuality.VeryLow: return Resource.Id.cellular_quality_plus_160;
      case StreamQuality.Low: return Resource.Id.cellular_quality_web_app_96;
      case StreamQuality.High: return Resource.Id.cellular_quality_apollo_192;
      case StreamQuality.VeryHigh: return Resource.Id.cellular_quality_stream14_320;
      default: return -1;
      }
    }

    /// <summary>
    /// Offline counterpart; its ids are reversed in OnContextItemSelected like the other two.
    /// </summary>
    private int ResourceIdForOfflineQualitySetting (StreamQuality quality)
    {
      switch (quality) {
      case StreamQuality.SuperLow: return Resource.Id.offline_quality_premium_lossless_48;
      case StreamQuality.VeryLow: return Resource.Id.offline_quality_plus_160;
      case StreamQuality.Low: return Resource.Id.offline_quality_web_app_96;
      case StreamQuality.High: return Resource.Id.offline_quality_apollo_192;
      case StreamQuality.VeryHigh: return Resource.Id.offline_quality_stream14_320;
      default: return -1;
      }
    }

    /// <summary>
    /// All items share sleep_timer_group and item id 0; only the order value, equal to the index in
    /// sleep_timer_options, tells them apart. Example: the third option gets order 2.
    /// </summary>
    private void CreateSleepTimerContextMenu (IContextMenu menu)
    {
      menu.SetHeaderTitle (Catalog.GetString ("Sleep Timer"));
      int order = 0;
      foreach (var setting in sleep_timer_options) {
        menu.Add (Resource.Id.sleep_timer_group, 0, order, setting.Label);

        order++;
      }
    }

    /// <summary>
    /// Reads the chosen option back by item.Order, so order 2 selects sleep_timer_options[2];
    /// nothing is raised when no presenter listens.
    /// </summary>
    private void HandleSleepTimerContextMenuItemSelected (IMenuItem item)
    {
      var eh = SettingChanged;
      if (eh != null) {
        var setting = sleep_timer_options [item.Order];
        eh (this, new SleepTimerSettingChangedEventArgs {Setting = setting});
      }
    }

    /// <summary>
    /// Lets one loader build all three quality menus, each with its own id mapping.
    /// </summary>
    delegate int ResourceIdForQualitySetting (StreamQuality quality);

    /// <summary>
    /// Adds one item per option in list order, titled "N kbps", with "* " after the asterisk option
    /// and " (Recommended)" after the recommended one. Example: options (Low, 100) and (High, 200)
    /// with High recommended and no asterisk give "100 kbps" and "200 kbps (Recommended)". The
    /// premium item is enabled only when hasPremiumQuality is true, and a disabled footnote follows
    /// when any asterisk was used.
    /// </summary>
    private void LoadStreamQualityMenu (
        IContextMenu menu,
        int groupId,
        ResourceIdForQualitySetting getResourceId,
        bool hasPremiumQuality,
        IList<KeyValuePair<StreamQuality, int>> options,
        StreamQuality recommended,
        StreamQuality premium,
        StreamQuality asteriskQuality)
    {
      bool hasAsteriskQuality = false;

      foreach (var option in options) {
        string title = string.Format (Catalog.GetString("{0} kbps", "{0} is an integer indicating the kilobits per second"), option.Value);
        // Checking Unknown first keeps an option whose key is Unknown from being marked when no
        // asterisk is wanted.
        if (asteriskQuality != StreamQuality.Unknown && asteriskQuality == option.Key) {
          title += "* "; //extra space needed to prevent * from being cut off
          hasAsteriskQuality = true;
        }

        if (option.Key == recommended) {
          title += Catalog.GetString (" (Recommended)");
        }

        // Every item gets order 0, so they appear in insertion order; the item id from
        // getResourceId is what OnContextItemSelected switches on.
        var item = menu.Add (groupId, getResourceId (option.Key), 0, title);

        // Only the one option equal to premium can be disabled; all others stay enabled.
        if (option.Key == premium) {
          item.SetEnabled (hasPremiumQuality);
        }
      }

      if (hasAsteriskQuality) {
        // The number in the footnote is the enum's underlying integer value, not a bitrate taken
        // from options; the item is disabled so it cannot be picked.
        var asteriskLabelItem = menu.Add (Catalog.Format (Catalog.GetString ("*Up to {0} kbps", "{0} is an integer indicating the kilobits per second"), (int)asteriskQuality));
        asteriskLabelItem.SetEnabled (false);
      }
    }

    /// <summary>
    /// Builds whichever menu belongs to the view that opened it: sleep timer, auto-sync, or one of
    /// the three quality menus, then sets the header and checks the item for the current session
    /// value.
    /// </summary>
    public override void OnCreateContextMenu (IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
    {
      base.OnCreateContextMenu (menu, v, menuInfo);

      // A detached fragment has no Activity, whose MenuInflater the auto-sync branch needs.
      if (Activity == null) {
        return;
      }

      if (v == view_holder.sleep_timer_view) {
        CreateSleepTimerContextMenu (menu);
        return;
      }

      int resourceId = 0;
      string header = null;
      int selectedResourceId = 0;

      var user = Session.CurrentUser;
      bool hasUnlimited = user != null && user.HasUnlimited;
      // Plus or Unlimited unlocks the premium quality item.
      bool hasPremiumQuality = user != null && (user.HasUnlimited || user.IsPlusSubscriber);

      if (v == view_holder.auto_sync_option_container) {
        header = Catalog.GetString ("Allow Downloads");
        resourceId = Resource.Menu.SettingsAutoSyncOptions;

        // The auto-sync items come from a menu resource whose ids are the three
        // MenuResourceForAutoSyncSetting returns.
        Activity.MenuInflater.Inflate (resourceId, menu);

        selectedResourceId = MenuResourceForAutoSyncSetting (Session.EnableAutoSyncing);
      } else if (v == view_holder.wifi_quality_container) {
        header = Catalog.GetString ("Wi-Fi Sound Quality");
        int groupId = Resource.Id.wifi_quality_group;
        LoadStreamQualityMenu (menu, groupId, ResourceIdForWifiQualitySetting, hasPremiumQuality,
                              available_quality_options, recommended_wifi_quality, premium_quality, 
                              asterisk_quality);
        // Exclusive checkable makes the group behave as radio buttons, so only one quality shows
        // as checked.
        menu.SetGroupCheckable (groupId, true, true);
        selectedResourceId = ResourceIdForWifiQualitySetting (Session.WifiStreamQuality);
      } else if (v == view_holder.cellular_quality_container) {
        header = Catalog.GetString ("Cellular Sound Quality");
        int groupId = Resource.Id.cellular_quality_group;
        LoadStreamQualityMenu (menu, groupId, ResourceIdForCellularQualitySetting, hasPremiumQuality,
                              available_quality_options, recommended_cellular_quality, premium_quality, 
                              asterisk_quality);
        menu.SetGroupCheckable (groupId, true, true);
        selectedResourceId = ResourceIdForCellularQualitySetting (Session.CellularStreamQuality);
      } else if (v == view_holder.offline_quality_container) {
        header = Catalog.GetString ("Downloads Sound Quality");
        int groupId = Resource.Id.offline_quality_group;
        LoadStreamQualityMenu (menu, groupId, ResourceIdForOfflineQualitySetting, hasPremiumQuality,
                              available_quality_options, recommended_offline_quality, premium_quality, 
                              asterisk_quality);
        menu.SetGroupCheckable (groupId, true, true);
        selectedResourceId = ResourceIdForOfflineQualitySetting (Session.OfflineStreamQuality);
      }

      menu.SetHeaderTitle (new Java.Lang.String (header));

      // An id of 0 or -1 matches no item, so nothing is checked.
      var selectedItem = menu.FindItem (selectedResourceId);
      if (selectedItem != null) {
        selectedItem.SetChecked (true);
      }
    }

    /// <summary>
    /// Starts from the current session values, replaces only the one the picked item sets, then
    /// raises all four chosen events. Example: picking a cellular item sends its quality to
    /// CellularStreamQualityChosen, while the Wi-Fi, offline and auto-sync events receive the
    /// unchanged session values. Any item id not listed throws ArgumentOutOfRangeException.
    /// </summary>
    public override bool OnContextItemSelected (IMenuItem item)
    {
      // Sleep timer items are matched by group, since their item ids are all 0.
      if (item.GroupId == Resource.Id.sleep_timer_group) {
        HandleSleepTimerContextMenuItemSelected (item);
        return true;
      }

      var autoSyncSetting = Session.EnableAutoSyncing;
      var wifiQualitySetting = Session.WifiStreamQuality;
      var cellularQualitySetting = Session.CellularStreamQuality;
      var offlineQualitySetting = Session.OfflineStreamQuality;

      switch (item.ItemId) {
      case Resource.Id.auto_sync_full:
        autoSyncSetting = AutoSyncSetting.Always;
        break;
      case Resource.Id.auto_sync_off:
        autoSyncSetting = AutoSyncSetting.Disabled;
        break;
      case Resource.Id.auto_sync_wifi_only:
        autoSyncSetting = AutoSyncSetting.WifiOnly;
        break;
      case Resource.Id.wifi_quality_premium_lossless_48:
        wifiQualitySetting = StreamQuality.SuperLow;
        break;
      case Resource.Id.wifi_quality_plus_160:
        wifiQualitySetting = StreamQuality.VeryLow;
        break;
      case Resource.Id.wifi_quality_web_app_96:
        wifiQualitySetting = StreamQuality.Low;
        break;
      case Resource.Id.wifi_quality_apollo_192:
        wifiQualitySetting = StreamQuality.High;
        break;
      case Resource.Id.wifi_quality_stream14_320:
        wifiQualitySetting = StreamQuality.VeryHigh;
        break;
      case Resource.Id.cellular_quality_premium_lossless_48:
        cellularQualitySetting = StreamQuality.SuperLow;
        break;
      case Resource.Id.cellular_quality_plus_160:
        cellularQualitySetting = StreamQuality.VeryLow;
        break;
      case Resource.Id.cellular_quality_web_app_96:
        cellularQualitySetting = StreamQuality.Low;
        break;
      case Resource.Id.cellular_quality_apollo_192:
        cellularQualitySetting = StreamQuality.High;
        break;
      case Resource.Id.cellular_quality_stream14_320:
        cellularQualitySetting = StreamQuality.VeryHigh;
        break;
      case Resource.Id.offline_quality_premium_lossless_48:
        offlineQualitySetting = StreamQuality.SuperLow;
        break;
      case Resource.Id.offline_quality_plus_160:
        offlineQualitySetting = StreamQuality.VeryLow;
        break;
      case Resource.Id.offline_quality_web_app_96:
        offlineQualitySetting = StreamQuality.Low;
        break;
      case Resource.Id.offline_quality_apollo_192:
        offlineQualitySetting = StreamQuality.High;
        break;
      case Resource.Id.offline_quality_stream14_320:
        offlineQualitySetting = StreamQuality.VeryHigh;
        break;
      default:
        throw new ArgumentOutOfRangeException ("Context menu item id is not supported");
      }

      // Updates the radio check at once, without waiting for the menu to be rebuilt.
      item.SetChecked (true);

      var autoSyncSettingChanged = AutoSyncSettingChosen;
      if (autoSyncSettingChanged != null) {
        autoSyncSettingChanged (this, autoSyncSetting);
      }

      var wifiStreamQualityChosen = WifiStreamQualityChosen;
      if (wifiStreamQualityChosen != null) {
        wifiStreamQualityChosen (this, wifiQualitySetting);
      }

      var cellularStreamQualityChosen = CellularStreamQualityChosen;
      if (cellularStreamQualityChosen != null) {
        cellularStreamQualityChosen (this, cellularQualitySetting);
      }

      var offlineStreamQualityChosen = OfflineStreamQualityChosen;
      if (offlineStreamQualityChosen != null) {
        offlineStreamQualityChosen (this, offlineQualitySetting);
      }

      return true;
    }

    /// <summary>
    /// Raised together after every pick, carrying the full current value whether or not it changed.
    /// </summary>
    public event Action<object, AutoSyncSetting> AutoSyncSettingChosen;
    public event Action<object, StreamQuality> WifiStreamQualityChosen;
    public event Action<object, StreamQuality> CellularStreamQualityChosen;
    public event Action<object, StreamQuality> OfflineStreamQualityChosen;
    /// <summary>
    /// Raised on an offline row tap in place of opening the menu; a listener can then call
    /// ShowOfflineQualitySettings.
    /// </summary>
    public event EventHandler OfflineStreamQualityActivated;

    public void SetEmail (string email)
    {
      // A null or empty email hides the row instead of showing blank text.
      if (String.IsNullOrEmpty (email)) {
        view_holder.email_view.Visibility = ViewStates.Gone;
      } else {
        view_holder.email_view.Visibility = ViewStates.Visible;
        view_holder.email_view.Text = email;
      }
    }

    public void SetUserName (string name)
    {
    }

    public void SetUserIcon (Uri icon)
    {
    }

    public void SetAccountType (string account_type, string subtitle)
    {
      view_holder.account_type_view.Text = account_type;
      // The subtitle row is shown only when there is text for it.
      if (String.IsNullOrEmpty (subtitle)) {
        view_holder.account_type_subtitle.Visibility = ViewStates.Gone;
      } else {
        view_holder.account_type_subtitle.Visibility = ViewStates.Visible;
        view_holder.account_type_subtitle.Text = subtitle;
      }
    }

    public void SetAutoSyncStatus (AutoSyncSetting setting)
    {
      view_holder.auto_sync_status_view.Text = SelbevioCatalog.GetAutoDownloadStatusString (setting);
    }

    /// <summary>
    /// Only stores the options; they take effect the next time a quality menu is opened, and the
    /// status text is unchanged.
    /// </summary>
    public void SetAvailableStreamQualityOptions (
      IList<KeyValuePair<StreamQuality, int>> options,
      StreamQuality recommendedWifi, StreamQuality recommendedCellular,
      StreamQuality recommendedOffline, StreamQuality premium, StreamQuality asteriskQuality)
    {
      available_quality_options = options;
      recommended_wifi_quality = recommendedWifi;
      recommended_cellular_quality = recommendedCellular;
      recommended_offline_quality = recommendedOffline;
      premium_quality = premium;
      asterisk_quality = asteriskQuality;
    }

    /// <summary>
    /// The status line is built from bitrate alone, e.g. 200 gives "200 kbps" in the current
    /// language.
    /// </summary>
    public void SetWifiStreamQuality (StreamQuality quality, int bitrate)
    {
      view_holder.wifi_quality_status_view.Text = string.Format (Catalog.GetString ("{0} kbps", 
        "{0} is an integer indicating the kilobits per second"), bitrate);
    }

    public void SetCellularStreamQuality (StreamQuality quality, int bitrate)
    {
      view_holder.cellular_quality_status_view.Text = string.Format (Catalog.GetString ("{0} kbps",
        "{0} is an integer indicating the kilobits per second"), bitrate);
    }

    public void SetOfflineStreamQuality (StreamQuality quality, int bitrate)
    {
      view_holder.offline_quality_status_view.Text = string.Format (Catalog.GetString ("{0} kbps",
        "{0} is an integer indicating the kilobits per second"), bitrate);
    }

    public void SetSubscribeButtonVisible (bool visible)
    {
      view_holder.subscribe_button.Visibility = visible
        ? ViewStates.Visible
        : ViewStates.Gone;
      // The fine print appears only for one specific carrier type and only while the button is
      // visible.
      view_holder.subscription_fine_print.Visibility =
        MobileCarrierHelper.MobileCarrierType == MobileCarrierType.Telus && visible
        ? ViewStates.Visible : ViewStates.Gone;
      // Always hides the spinner, which also resets any half-finished button/spinner toggle.
      view_holder.subscribe_progress_indicator.Visibility = ViewStates.Gone;
    }

    public void SetSubscribeButtonEnabled (bool enabled)
    {
      view_holder.subscribe_button.Enabled = enabled;
    }

    public void SetGiftCardButtonEnabled (bool enabled)
    {
      view_holder.gift_card_view.Enabled = enabled;
    }

    public void SetSubscribeButtonTitle (string title)
    {
      view_holder.subscribe_button.Text = title;
    }

    public void SetStreamingSectionVisible (bool visible)
    {
      view_holder.streaming_container.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
    }

    public void SetDownloadsSectionVisible (bool visible)
    {
      view_holder.downloads_container.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
    }

    public void SetDownloadsQualityVisible (bool visible)
    {
      var containerState = visible ? ViewStates.Visible : ViewStates.Gone;

      view_holder.offline_quality_container.Visibility = containerState;
      // The separator follows the offline row so no stray divider is left behind.
      view_holder.offline_separator.Visibility = containerState;
    }

    public void ShowAutoSyncSettings()
    {
      // Reuses the tap handler, so the menu opens only while attached to an Activity.
      OnAutoSyncActivated(this, null);
    }

    public void SetHasAdvancedSettings (bool hasAdvancedSettings)
    {
      // Installing this fragment as the listener enables the hidden toggle in OnLongClick; passing
      // null removes it.
      view_holder.privacy_policy_view.SetOnLongClickListener (hasAdvancedSettings
        ? this
        : null);

      if (hasAdvancedSettings && DeviceHelper.HasMediaDecoder) {
        // Appends the current backend name to whatever text the license row holds.
        view_holder.attribution_info.Text += DeviceHelper.UseNativePlayback
          ? " - NativeAudio"
          : " - AudioTrack";
      }

      if (view_holder.audio_effects_container != null) {
        // Shown only when advanced settings are on and the device supports audio effects.
        view_holder.audio_effects_container.Visibility = hasAdvancedSettings && DeviceHelper.SupportsAudioFx
          ? ViewStates.Visible
          : ViewStates.Gone;
      }
    }

    #pragma warning disable 1591

    public void SetPremiumStreamQualityAvailable (bool premiumStreamQualityAvailable)
    {
    }

    /// <summary>
    /// Only hiding does something: the status reads "Disabled"; showing waits for SetTimeText to
    /// supply the countdown text.
    /// </summary>
    public void SetTimeVisible (bool visible)
    {
      if (!visible) {
        view_holder.sleep_timer_status.Text = Catalog.GetString ("Disabled");
      }
    }

    public void SetTimeText (string text)
    {
      view_holder.sleep_timer_status.Text = text;
    }

    public event EventHandler<SleepTimerSettingChangedEventArgs> SettingChanged;
    #pragma warning restore

    /// <summary>
    /// Replaces the list the next sleep timer menu is built from and that picks are indexed into.
    /// </summary>
    public void SetOptions (IList<SleepTimerSetting> options)
    {
      sleep_timer_options = options;
    }

    #pragma warning restore

    private void OnAttributionActivated (object sender, EventArgs args)
    {
      (Activity as BaseFragmentActivity).PresentDialogFragment (new OpenSourceLicenseFragment(), true);
    }

    private void OnAutoSyncActivated (object sender, EventArgs args)
    {
      // A detached fragment cannot open a context menu, so the tap is ignored.
      if (Activity != null) {
        Activity.OpenContextMenu (view_holder.auto_sync_option_container);
      }
    }

    private void OnWifiQualityActivated (object sender, EventArgs args)
    {
      if (Activity != null) {
        Activity.OpenContextMenu (view_holder.wifi_quality_container);
      }
    }

    private void OnCellularQualityActivated (object sender, EventArgs args)
    {
      if (Activity != null) {
        Activity.OpenContextMenu (view_holder.cellular_quality_container);
      }
    }

    private void OnOfflineQualityActivated (object sender, EventArgs args)
    {
      // Does not open the menu itself; the listener decides, through ShowOfflineQualitySettings.
      var eh = OfflineStreamQualityActivated;
      if (eh != null) {
        eh (this, EventArgs.Empty);
      }
    }

    public void ShowOfflineQualitySettings()
    {
      if (Activity != null) {
        Activity.OpenContextMenu (view_holder.offline_quality_container);
      }
    }

    private void OnSleepTimerActivated (object sender, EventArgs args)
    {
      if (Activity != null) {
        Activity.OpenContextMenu (view_holder.sleep_timer_view);
      }
    }

    private void OnToggleGaplessPlayback (object sender, EventArgs args)
    {
      // Free radio users get an upsell and the switch is turned back off, so PlaybackMode is left
      // unchanged for them.
      if (Session.CurrentUser != null && Session.CurrentUser.IsFreeRadio)
      {
        SubscriptionHelper.ShowTrackedNotification(GaplessUpsellPrimary, GaplessUpsellSecondary, "gapless playback");
        view_holder.gapless_switch.Checked = false;
        return;
      }

      // For everyone else the switch state maps directly to the session playback mode.
      Session.PlaybackMode = view_holder.gapless_switch.Checked
        ? AudioPlaybackMode.Gapless
        : AudioPlaybackMode.Normal;
    }

    /// <summary>
    /// Picks the headline by eligibility: a mobile trial wins over a negative option trial, and
    /// with neither, or with no user, the generic upgrade text is used.
    /// </summary>
    private string GaplessUpsellPrimary
    {
      get
      {
        if (Session.CurrentUser != null) {
          if (Session.CurrentUser.CanGetMobileTrial) {
            return Catalog.GetString("Try [product_name] Unlimited to turn on gapless playback.");
          }
          if (Session.CurrentUser.CanGetNegativeOptionTrial) {
            return Catalog.GetString("Start a free trial to turn on gapless playback");
          }
        }
        return Catalog.GetString ("Upgrade to turn on gapless playback.");
      }
    }

    private string GaplessUpsellSecondary
    {
      // Mobile-trial-eligible users get the "Play" wording; everyone else, including no user, gets
      // "Listen".
      get
      {
        return Session.CurrentUser != null &&
            Session.CurrentUser.CanGetMobileTrial ?
          Catalog.GetString("Play unlimited music seamlessly.") :
          Catalog.GetString("Listen to unlimited music seamlessly.");
      }
    }

    private void OnHelpActivated (object sender, EventArgs args)
    {
      // Opens the partner's help address outside the app.
      NavigationManager.NavigateToExternalUri (Partner.HelpUri);
    }

    private void OnAudioFxActivated(object sender, EventArgs args)
    {
      // Navigation goes by view interface type; the navigation manager resolves which screen
      // implements it.
      NavigationManager.Navigate(typeof (IAudioFxSettingsView));
    }

    public void SetSubscriptionHeaders (string title, string message)
    {
    }

    /// <summary>
    /// Looks up every child view once per inflated layout and applies initial state that does not
    /// depend on the presenters; views the layout lacks are left null.
    /// </summary>
    private class SettingsFragmentViewHolder
    {
      public TextView account_type_view;
      public TextView account_type_subtitle;
      public TextView email_view;
      public Button subscribe_button;
      public View subscribe_progress_indicator;
      public TextView subscription_fine_print;
      public Button sign_out_button;
      public View wifi_quality_container;
      public TextView wifi_quality_status_view;
      public View cellular_quality_container;
      public TextView cellular_quality_status_view;
      public View streaming_container;
      public View downloads_container;
      public View offline_quality_container;
      public View offline_separator;
      public TextView offline_quality_status_view;
      public View auto_sync_option_container;
      public TextView auto_sync_status_view;
      public Switch gapless_switch;
      public View audio_effects_container;
      public View audio_effects_view;
      public TextView audio_effects_status;
      public View sleep_timer_view;
      public TextView sleep_timer_status;
      public View terms_of_service_view;
      public View privacy_policy_view;
      public View gift_card_view;
      public View gift_card_progress_indicator;
      public TextView company_address;
      public TextView attribution_info;
      public LinearLayout reset_downloads_container;

      public SettingsFragmentViewHolder (SettingsFragment fragment, View view)
      {
        account_type_view = view.FindViewById<TextView> (Resource.Id.account_type);
        account_type_subtitle = view.FindViewById<TextView> (Resource.Id.account_type_subtitle);
        email_view = view.FindViewById<TextView> (Resource.Id.email_view);
        subscribe_button = view.FindViewById<Button> (Resource.Id.subscribe_button);
        subscribe_progress_indicator = view.FindViewById<View> (Resource.Id.subscribe_progress_indicator);
        subscription_fine_print = view.FindViewById<TextView> (Resource.Id.subscription_fine_print);
        sign_out_button = view.FindViewById<Button> (Resource.Id.sign_out);
        wifi_quality_container = view.FindViewById<View> (Resource.Id.wifi_quality_container);
        wifi_quality_status_view = view.FindViewById<TextView> (Resource.Id.wifi_quality_status);
        cellular_quality_container = view.FindViewById<View> (Resource.Id.cellular_quality_container);
        cellular_quality_status_view = view.FindViewById<TextView> (Resource.Id.cellular_quality_status);
        streaming_container = view.FindViewById<View> (Resource.Id.streaming_container);
        downloads_container = view.FindViewById<View> (Resource.Id.downloads_container);
        offline_quality_container = view.FindViewById<View> (Resource.Id.offline_quality_container);
        offline_separator = view.FindViewById<View> (Resource.Id.offline_separator);
        offline_quality_status_view = view.FindViewById<TextView> (Resource.Id.offline_quality_status);
        auto_sync_option_container = view.FindViewById<View> (Resource.Id.auto_sync_option_container);
        auto_sync_status_view = view.FindViewById<TextView> (Resource.Id.auto_sync_status);
        gapless_switch = view.FindViewById<Switch> (Resource.Id.gapless_switch);
        audio_effects_container = view.FindViewById<View> (Resource.Id.audio_effects_container);
        audio_effects_view = view.FindViewById<View> (Resource.Id.audio_effects);
        audio_effects_status = view.FindViewById<TextView> (Resource.Id.audio_effects_status);
        sleep_timer_view = view.FindViewById<View> (Resource.Id.sleep_timer_view);
        sleep_timer_status = view.FindViewById<TextView> (Resource.Id.sleep_timer_status);
        terms_of_service_view = view.FindViewById<View> (Resource.Id.terms_of_service_view);
        privacy_policy_view = view.FindViewById<View> (Resource.Id.privacy_policy_view);
        gift_card_view = view.FindViewById<View> (Resource.Id.gift_card_view);
        gift_card_progress_indicator = view.FindViewById<View> (Resource.Id.gift_card_progress_indicator);
        company_address = view.FindViewById<TextView> (Resource.Id.selbevio_address);
        attribution_info = view.FindViewById<TextView> (Resource.Id.attribution_info);
        reset_downloads_container = view.FindViewById<LinearLayout>(Resource.Id.reset_downloads_container);

        // The reset-downloads row is shown only for Unlimited or Plus users; otherwise it keeps
        // the layout's default visibility.
        if (Session.CurrentUser != null) {
          if (Session.CurrentUser.HasUnlimited || Session.CurrentUser.IsPlusSubscriber) {
            if (reset_downloads_container != null)
              reset_downloads_container.Visibility = ViewStates.Visible;
          }
        }

        // Hidden until SetEmail supplies a non-empty address.
        if (email_view != null) {
          email_view.Visibility = ViewStates.Gone;
        }

        if (gapless_switch != null) {
          var gaplessEnabled = Session.PlaybackMode == AudioPlaybackMode.Gapless;
          // Compared first so the switch is only written when it disagrees with the session mode.
          if (gapless_switch.Checked != gaplessEnabled) {
            gapless_switch.Checked = gaplessEnabled;
          }
        }

        string versionString = Catalog.Format (
          Catalog.GetString("Version {0}", "{0} is the version number"), 
          Selbevio.Android.Application.Instance.AppVersion) + " - " + Partner.CopyrightMessage;
        view.FindViewById<TextView>(Resource.Id.settings_version_number).Text = versionString;

        company_address.Text = "Example Music, Inc. P.O. Box 100, Springfield, CA 90000";

        // Base label; OnLongClick and SetHasAdvancedSettings add the playback backend suffix to
        // it.
        attribution_info.Text = Vernacular.Catalog.GetString ("Open Source Licenses");

        // For one carrier type the fine print and address are shown, and the placeholder tags in
        // the translated text become bold tags so Html.FromHtml renders the first sentence in
        // bold; translators must keep those tags.
        if (MobileCarrierHelper.MobileCarrierType == MobileCarrierType.Telus) {
          var message = Catalog.GetString ("%(strong)Try free for 30 days.%(endStrong) $9.99/month + sales tax billed to your TELUS account when free trial ends. Cancel any time.", "please be careful to preserve the %(strong) tags")
            .Replace ("%(strong)", "<b>").Replace ("%(endStrong)", "</b>");
          subscription_fine_print.SetText (global::Android.Text.Html.FromHtml (message), TextView.BufferType.Spannable);
          subscription_fine_print.Visibility = ViewStates.Visible;
          company_address.Visibility = ViewStates.Visible;
        }
      }
    }
  }
}
