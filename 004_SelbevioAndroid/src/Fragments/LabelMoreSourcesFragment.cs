/*
 * Lists Source items: the base list fragment supplies the ListModel that CreateAdapter wraps in a
 * MoreSourcesAdapter, and a LabelMoreSourcesPresenter is built from the type and key taken from
 * the fragment's arguments.
 */
using Android.OS;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
    public class LabelMoreSourcesFragment
        : BaseListModelFragment<MoreSourcesAdapter, Syroza.Selbevio.Data.Source, UI.ListItemView>, ILabelMoreSourcesView
    {
        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);

            // Both values stay null when the fragment has no arguments, and the presenter is then
            // built with nulls.
            string type = null;
            string key = null;
            if (Arguments != null) {
                type = Arguments.GetString(NavigationManager.EXTRAS_TYPE);
                key = Arguments.GetString(NavigationManager.EXTRAS_KEY);
            }

            // The presenter takes key before type, which is the reverse of the order they are read
            // above.
            AddPresenter(() => new LabelMoreSourcesPresenter(this, key, type));
        }

        protected override MoreSourcesAdapter CreateAdapter(ListModel<Syroza.Selbevio.Data.Source> list)
        {
            return new MoreSourcesAdapter(Activity, list);
        }
    }
}
