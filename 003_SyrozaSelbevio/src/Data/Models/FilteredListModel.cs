/*
 * An observable collection holding the items of a base ListModel that pass a predicate. The public
 * constructor fills it at once through InitializeFromBaseModel, while the protected one lets a
 * subclass put off that step until it is ready. Items arriving from change events may be models or
 * ObjectKeys, and GetItem turns keys into models through ModelFactory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Syroza.Data;

namespace Syroza.Selbevio.Data.Models
{
	public partial class FilteredListModel<T> : ObservableCollection<T> where T : ObjectModel
	{
		public FilteredListModel(ListModel<T> model, Predicate<T> filter)
			: this(model, filter, true)
		{ }
		
		protected FilteredListModel(ListModel<T> model, Predicate<T> filter, bool initializeFromBaseModel)
		{
			this.filter = filter;
			BaseModel = model;
			
			if(initializeFromBaseModel) {
				InitializeFromBaseModel();
			}
		}
		
		public ListModel<T> BaseModel { get; private set; }
		
		/// <summary>
		/// Rebuild runs before subscribing to CollectionChanged, so the first fill does not depend
		/// on change events.
		/// </summary>
		protected void InitializeFromBaseModel()
		{
			Rebuild();
			BaseModel.CollectionChanged += OnBaseModelCollectionChanged;
		}
		
		protected virtual bool OnFilter(T item)
		{
			// A null filter rejects every item, which leaves the collection empty.
			return filter != null ? filter(item) : false;
		}

		private void ForEach(System.Collections.IEnumerable items, Predicate<T> filter, Action<T> filterMatch)
		{
			foreach(object item in items) {
				T model = GetItem(item);
				if(model != null && filter(model)) {
					filterMatch(model);
				}
			}
		}
		
		private void ForEach(IEnumerable<T> items, Predicate<T> filter, Action<T> filterMatch)
		{
			foreach(T model in items) {
				if(model != null && filter(model)) {
					filterMatch(model);
				}
			}
		}
		
		/// <summary>
		/// Returns null for anything that is neither a T nor an ObjectKey; both ForEach overloads
		/// skip null models.
		/// </summary>
		private T GetItem(object item)
		{
			T model = item as T;
			if(model == null) {
				model = item is ObjectKey
					? ModelFactory.GetInstance<T>((ObjectKey)item)
					: null;
			}
			
			return model;
		}
		
		private void RemoveItem(T item)
		{
			Remove(item);
		}
		
		private Predicate<T> filter;
	}
}
