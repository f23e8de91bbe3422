/*
 * Takes KeyedListItem entries through SetListItems, or adds more through AddRangeToList.
 */
using System.Collections.Generic;

namespace Syroza.Selbevio.UI.Views
{
	public interface IKeyedListItemView
	{
		void SetListItems (IList<KeyedListItem> listItems);

        void AddRangeToList(IList<KeyedListItem> listItems);
	}
}
