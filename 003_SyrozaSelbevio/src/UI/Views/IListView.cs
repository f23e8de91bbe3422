using System;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// Item events: the two ints are positional indices of the activated item, and T is the item.
	/// </summary>
	public interface IListViewEvents<T>
	{
		event Action<object, int, int, T> ItemActivated;
		/// <summary>
		/// The extra object carries data about which action on the item was chosen.
		/// </summary>
		event Action<object, int, int, T, object> ItemActionActivated;
	}

	/// <summary>
	/// Implemented by views which display a list view
	/// </summary>
	public interface IListView<T> : IView, IListViewEvents<T>
	{
		/// <summary>
		/// Raised when the view needs data, for example on drag refresh or a scroll near the end.
		/// </summary>
		event ListLoadHandler LoadActivated;
		/// <summary>
		/// Offered from the error state when can_go_online was true.
		/// </summary>
		event EventHandler GoOnlineActivated;

		/// <summary>
		/// Drives which of the loading, empty, error or content states the view shows.
		/// </summary>
		ListViewState State { get; set; }

		/// <summary>
		/// Display the loading indicator on the list view when the user scrolls near the bottom of the
		/// list, and more items are being loaded
		/// </summary>
		bool ShowScrollLoadingIndicator { get; set; }

		/// <summary>
		/// Display the loading indicator on the list view when the user drags the list to refresh
		/// </summary>
		/// <value><c>true</c> to display; otherwise, <c>false</c>.</value>
		bool ShowDragLoadingIndicator {set; get; }

		/// <summary>
		/// Texts shown when State indicates an empty list.
		/// </summary>
		void SetEmptyText (string primary, string secondary);
		/// <summary>
		/// The flags decide whether retry and go-online actions appear with the error.
		/// </summary>
		void SetErrorText (string primary, bool can_retry, bool can_go_online);

		/// <summary>
		/// Sets drag to refresh reversal mechanism on.
		/// </summary>
		void EnableDragRefresh();

		/// <summary>
		/// Sets drag to refresh reversal mechanism off.
		/// </summary>
		void DisableDragRefresh();

		/// <summary>
		/// Sets scroll load more indicator on.
		/// </summary>
		/// <param name="enabled">If set to <c>true</c> enabled.</param>
		void SetScrollLoadIndicatorEnabled(bool enabled);
	}
}
