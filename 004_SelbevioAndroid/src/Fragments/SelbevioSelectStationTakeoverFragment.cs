/*
 * Shows a blurred takeover prompting the user to start a station, with its presenter built from
 * the station key in the navigation arguments. CreateView looks up three text views that the
 * layout may lack. Each setter and the StartStationActivated event check for null, so calls aimed
 * at an absent view are ignored. Close dismisses the enclosing modal wrapper when there is one,
 * then runs the base close.
 */
namespace Selbevio.Android.Fragments {

  using System;

  using global::Android.OS;
  using global::Android.Content;
  using global::Android.Views;
  using global::Android.Widget;

  using Syroza.Data;
  using Syroza.Selbevio.UI;
  using Syroza.Selbevio.UI.Views;
  using Syroza.Selbevio.UI.Presenters;

  public class SelbevioSelectStationTakeoverFragment : BlurredTakeoverFragment, ISelbevioSelectStationTakeoverView {

    TextView start_station_text_view;
    TextView takeover_description;
    TextView download_description;

    #region "BaseFragment Overrides"

    protected override int Layout {
      get {
        return Resource.Layout.takeover_select_station_promotion;
      }
    }

    protected override void CreatePresenters(Bundle savedInstanceState) {
      base.CreatePresenters(savedInstanceState);
      // With no Arguments the key is null, and that null still goes through the ObjectKey cast to
      // the presenter.
      var station_key = Arguments == null ? null : Arguments.GetString(NavigationManager.EXTRAS_KEY);

      AddPresenter(
        () => new SelbevioSelectStationTakeoverPresenter(this, (ObjectKey) station_key)
      );
    }

    protected override View CreateView(
      LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState
    ) {
      // The base call's return value is discarded; lookups run against the inherited root_view,
      // which is also what gets returned.
      base.CreateView(inflater, container, savedInstanceState);

      // get views
      start_station_text_view = root_view.FindViewById<TextView>(Resource.Id.start_station_text_view);
      if (start_station_text_view != null) {
        // set drawables in code because it's easier
        start_station_text_view.CompoundDrawablePadding = Resources.GetDimensionPixelSize(Resource.Dimension.FullPaddingLarge);
        // The third argument is the right-hand drawable, so the play arrow sits after the text;
        // the zeros mean no drawable on the other sides.
        start_station_text_view.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_play_arrow_small, 0);
      }

      takeover_description = root_view.FindViewById<TextView>(Resource.Id.takeover_description);
      download_description = root_view.FindViewById<TextView>(Resource.Id.download_description);

      return root_view;
    }

    public override void Close() {
      // The wrapper is dismissed only when this fragment is hosted inside a ModalFragmentWrapper;
      // the base close always runs afterwards.
      var mod_wrapper = ParentFragment as ModalFragmentWrapper;
      if (mod_wrapper != null) {
        mod_wrapper.Dismiss();
      }

      base.Close();
    }

    #endregion

    #region ISelbevioSelectStationTakeoverView implementation

    public event EventHandler StartStationActivated {
      // Handlers attach straight to the text view's Click. If the view is missing, or CreateView
      // has not run yet, a subscription is silently dropped.
      add { if (start_station_text_view != null) start_station_text_view.Click += value; }
      remove { if (start_station_text_view != null) start_station_text_view.Click -= value; }
    }

    public void SetTakeoverMessage(string title, string subtitle) {
      // The title goes to the takeover description and the subtitle to the download description.
      if (takeover_description != null)
        takeover_description.Text = title;
      if (download_description != null)
        download_description.Text = subtitle;
    }

    public void SetStartStationMessage(string message) {
      if (start_station_text_view != null)
        start_station_text_view.Text = message;
    }

    #endregion
  }
}
