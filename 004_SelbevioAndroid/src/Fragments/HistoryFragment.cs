/*
 * Shows a play-history list. The presenter is built from an optional user key in the fragment
 * arguments, and CreateAdapter wraps the base class's list model in a PlaySequenceListAdapter.
 */
namespace Selbevio.Android.Fragments {
  public class HistoryFragment: BaseListModelFragment<UI.Adapters.PlaySequenceListAdapter, Syroza.Selbevio.Data.ObjectModel, Selbevio.Android.UI.ListItemView>, Syroza.Selbevio.UI.Views.IHistoryView {
    public HistoryFragment() {
    }

    protected override void CreatePresenters(global::Android.OS.Bundle savedInstanceState) {
      base.CreatePresenters(savedInstanceState);
      // Missing arguments leave the key null instead of failing, and that null is passed straight
      // to HistoryPresenter.
      string userKey = Arguments == null ? null : Arguments.GetString(Syroza.Selbevio.UI.NavigationManager.EXTRAS_KEY);
      AddPresenter<Syroza.Selbevio.UI.Presenters.HistoryPresenter>(() => new Syroza.Selbevio.UI.Presenters.HistoryPresenter(userKey, this, 10));
    }

    protected override UI.Adapters.PlaySequenceListAdapter CreateAdapter(Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.ObjectModel> list) {
      return new UI.Adapters.PlaySequenceListAdapter(Activity, list);
    }
  }
}
