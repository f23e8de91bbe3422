/*
 * Shows a transparent full-screen upsell modal made of a header, three feature blocks (stations,
 * downloads, audio quality) and close and upgrade buttons. The presenter supplies all of its text
 * and needs no arguments. CreateView inflates the layout and caches every view. The presenter then
 * fills the views through the setters and subscribes to the dismiss and upgrade events, which
 * attach directly to the buttons' Click. The setters skip views that are missing, but the event
 * accessors use the buttons directly, so subscribing requires CreateView to have run.
 */
namespace Selbevio.Android.Fragments {

  using System;

  using global::Android.OS;
  using global::Android.Views;
  using global::Android.Widget;

  using Syroza.Selbevio.UI;
  using Syroza.Selbevio.UI.Views;
  using Syroza.Selbevio.UI.Presenters;

  public class SelbevioSelectTakeoverFragment : BaseFragment, ISelbevioSelectTakeoverView {

    ImageButton close_button;
    Button upgrade_button;

    TextView introduction_title;
    TextView introduction_subtitle;

    TextView stations_title;
    TextView stations_content;

    TextView downloads_title;
    TextView downloads_content;

    TextView audio_title;
    TextView audio_content;

    #region "BaseFragment Overrides"

    /// <summary>
    /// Fixed overrides: the modal layout resource, transparency and orientation-reload flags are
    /// always these constant values.
    /// </summary>
    public override int ModalLayoutResource { get { return Resource.Layout.takeover_modal; } }
    public override bool ShouldBeTransparent { get { return true; } }
    public override bool ReloadOnOrientationChange { get { return true; } }

    protected override void CreatePresenters(Bundle savedInstanceState) {
      base.CreatePresenters(savedInstanceState);

      AddPresenter(
        () => new SelbevioSelectTakeoverPresenter(this)
      );
    }

    protected override View CreateView(
      LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState
    ) {
      // Inflating with attachToRoot false returns the layout unattached; the container only
      // supplies layout parameters.
      var view = inflater.Inflate(Resource.Layout.takeover_select_promotion, container, false);

      upgrade_button = view.FindViewById<Button>(Resource.Id.upgrade_button);

      introduction_title = view.FindViewById<TextView>(Resource.Id.introduction_title);
      introduction_subtitle = view.FindViewById<TextView>(Resource.Id.introduction_subtitle);

      close_button = view.FindViewById<ImageButton>(Resource.Id.close_button);

      stations_title = view.FindViewById<TextView>(Resource.Id.stations_title);
      stations_content = view.FindViewById<TextView>(Resource.Id.stations_content);

      downloads_title = view.FindViewById<TextView>(Resource.Id.downloads_title);
      downloads_content = view.FindViewById<TextView>(Resource.Id.downloads_content);

      audio_title = view.FindViewById<TextView>(Resource.Id.audio_title);
      audio_content = view.FindViewById<TextView>(Resource.Id.audio_content);

      return view;
    }

    protected override void DestroyView() {
    }

    #endregion

    #region ISelbevioSelectTakeoverView implementation

    public event EventHandler DismissTakeoverActivated {
      // Subscribing adds the handler straight to the button's Click, so close_button must already
      // be assigned by CreateView.
      add { close_button.Click += value; }
      remove { close_button.Click -= value; }
    }

    public event EventHandler UpgradeActivated {
      // The same requirement applies here: upgrade_button must already exist when a handler is
      // added or removed.
      add { upgrade_button.Click += value; }
      remove { upgrade_button.Click -= value; }
    }

    public void SetHeaderText(string title, string subtitle) {
      // Title and subtitle are set independently, so one can be updated even if the other view is
      // missing.
      if (introduction_title != null) introduction_title.Text = title;
      if (introduction_subtitle != null) introduction_subtitle.Text = subtitle;
    }

    public void SetStationsText(string title, string content) {
      // Unlike the header, each feature block is written only when both its views exist; if either
      // is missing, neither is changed.
      if (stations_title != null && stations_content != null) {
        stations_title.Text = title;
        stations_content.Text = content;
      }
    }

    public void SetDownloadsText(string title, string content) {
      // Same both-or-neither rule for the downloads block.
      if (downloads_title != null && downloads_content != null) {
        downloads_title.Text = title;
        downloads_content.Text = content;
      }
    }

    public void SetAudioQualityText(string title, string content) {
      // Same both-or-neither rule for the audio quality block.
      if (audio_title != null && audio_content != null) {
        audio_title.Text = title;
        audio_content.Text = content;
      }
    }

    public void SetButtonText(string text) {
      // Only the label changes; the click wiring goes through UpgradeActivated.
      if (upgrade_button != null)
        upgrade_button.Text = text;
    }

    #endregion
  }
}
