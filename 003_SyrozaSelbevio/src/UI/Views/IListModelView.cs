/*
 * Feeds a list view whole ListModels to set, append or update, and reports collection changes
 * together with the list.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Views
{
	public interface IListModelView<T> : IListView<T> where T : ObjectModel
	{
		void SetList(ListModel<T> list);
		void AddRangeToList(ListModel<T> list);
		void UpdateList(ListModel<T> list);

		event Action<object, ListModel<T>> CollectionChanged;
	}
}
