using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using System.Collections.Generic;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// A list view displaying recommended stations.
	/// </summary>
	public interface IRecommendedView : IListModelScopeView<Source>, IContextMenuView, IHeaderedView
	{
		/// <summary>
		/// SetSection takes a concrete List, while SetRows accepts any sequence of rows.
		/// </summary>
		void SetSection(List<RecommendationRow> list);
		void SetRows(IEnumerable<RecommendationRow> rows);
	}
}
