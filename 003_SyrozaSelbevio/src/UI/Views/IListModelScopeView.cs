/*
 * Adds a scope setter to a list-model view over ObjectModel subtypes.
 */
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Views
{
	public interface IListModelScopeView<T> : IListModelView<T> where T : ObjectModel
	{
		void SetCurrentScope(ScopeAction scope);
	}
}
