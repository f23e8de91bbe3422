/*
 * A base for presenters that show several list models at once and derive one view state from all
 * of them. GetState walks the lists in order and returns Loading or Error for the first list found
 * in that condition. Only when all lists are settled does it sum their counts, so counts of 0 and
 * 2 give Loaded. A null collection counts as Empty.
 */
namespace Syroza.Selbevio.UI.Presenters
{
    using System.Collections.Generic;

    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.Data.Models;
    using Syroza.Selbevio.UI.Views;

    public abstract class AggregateListPresenter<TModel, TView> : ListPresenter<TModel, TView>
        where TModel : ObjectModel
        where TView : class, IListView<TModel>
    {
        public AggregateListPresenter (TView view) : base (view)
        {
        }

        protected virtual ListViewState GetState (ICollection<ListModel<TModel>> lists)
        {
            if (lists == null) {
                return ListViewState.Empty;
            }

            int total_count = 0;
            foreach (ListModel<TModel> model in lists) {
                if (model.IsLoading) {
                    return ListViewState.Loading;
                }

                if (model.HasErrors) {
                    return ListViewState.Error;
                }

                total_count += model.Count;
            }

            return total_count > 0 ? ListViewState.Loaded : ListViewState.Empty;
        }
    }
}
