/*
 * Same set-or-append list contract, generic over any ListItem subtype.
 */
using System.Collections.Generic;

namespace Syroza.Selbevio.UI.Views
{
	public interface IListItemView<T> where T : ListItem
	{
		void SetListItems(IList<T> listItems);

        void AddRangeToList(IList<T> listItems);
	}
}
