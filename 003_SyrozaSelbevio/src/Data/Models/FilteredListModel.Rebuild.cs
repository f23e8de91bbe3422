using System.Collections.Specialized;

namespace Syroza.Selbevio.Data.Models
{
	public partial class FilteredListModel<T>
	{
		/// <summary>
		/// Refills the subset from the whole base list.
		/// </summary>
		protected void Rebuild()
		{
			Clear();
			ForEach(BaseModel, OnFilter, Add);
		}

		/// <summary>
		/// Added and removed base entries (models or bare keys) pass through the filter; any other
		/// change rebuilds the subset.
		/// </summary>
		private void OnBaseModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			switch(args.Action) {
				case NotifyCollectionChangedAction.Add:
					ForEach(args.NewItems, OnFilter, Add);
					break;
				case NotifyCollectionChangedAction.Remove:
					ForEach(args.OldItems, OnFilter, RemoveItem);
					break;
				default:
					Rebuild();
					break;
			}
		}
	}
}
