/*
 * Headered list of topics that reports how many columns it shows.
 */
namespace Syroza.Selbevio.UI.Views
{
    using Syroza;
    using Syroza.Data;
    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.UI.Presenters;

    public interface ITopicsView : IListModelView<Topic>, IHeaderedView
    {
        int ColumnCount { get; }
    }
}
