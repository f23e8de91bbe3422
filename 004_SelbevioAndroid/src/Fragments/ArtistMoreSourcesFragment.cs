/*
 * Shows an artist's list of Source items. Presenter creation reads a category type and an object
 * key from the fragment arguments. The base list fragment gets its adapter from CreateAdapter,
 * built over the list model.
 */
namespace Selbevio.Android.Fragments {
  public class ArtistMoreSourcesFragment: BaseListModelFragment<UI.Adapters.MoreSourcesAdapter, Syroza.Selbevio.Data.Source, Selbevio.Android.UI.ListItemView>, Syroza.Selbevio.UI.Views.IArtistMoreSourcesView {
    public ArtistMoreSourcesFragment() {
    }

    public void SetCurrentScope(Syroza.Selbevio.UI.ScopeAction scope) {
    }

    protected override void CreatePresenters(global::Android.OS.Bundle savedInstanceState) {
      base.CreatePresenters(savedInstanceState);
      // Without arguments, the presenter gets the enum's default category and a null key.
      var type = default(Syroza.Selbevio.UI.Views.ArtistViewCategory.ValueType);
      string key = null;
      if (Arguments != null) {
        // Enum.Parse throws if the stored type string is missing or names no enum member.
        type = (Syroza.Selbevio.UI.Views.ArtistViewCategory.ValueType)System.Enum.Parse(typeof(Syroza.Selbevio.UI.Views.ArtistViewCategory.ValueType), Arguments.GetString(Syroza.Selbevio.UI.NavigationManager.EXTRAS_TYPE));
        key = Arguments.GetString(Syroza.Selbevio.UI.NavigationManager.EXTRAS_KEY);
      }
      AddPresenter<Syroza.Selbevio.UI.Presenters.ArtistMoreSourcesPresenter>(() => new Syroza.Selbevio.UI.Presenters.ArtistMoreSourcesPresenter(this, (Syroza.Data.ObjectKey)key, new Syroza.Selbevio.UI.Views.ArtistViewCategory(type), 30));
    }

    /// <summary>
    /// The adapter uses the hosting Activity as its context.
    /// </summary>
    protected override UI.Adapters.MoreSourcesAdapter CreateAdapter(Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.Source> list) {
      return new UI.Adapters.MoreSourcesAdapter(Activity, list);
    }
  }
}
