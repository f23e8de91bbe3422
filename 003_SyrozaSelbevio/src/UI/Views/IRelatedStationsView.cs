/*
 * ListItem list whose station menu call returns a bool result.
 */
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.UI.Views
{
	public interface IRelatedStationsView : IListView<ListItem>, IListItemView<ListItem>
	{
		bool ShowStationMenu(Source source, int index, object userData);
	}
}
