/*
 * An ObjectModel list whose More event reports a value of type T.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface IMultiTypeListView<T> : IListView<Syroza.Selbevio.Data.ObjectModel>
	{
		event Action<object, T> MoreActivated;
	}
}
