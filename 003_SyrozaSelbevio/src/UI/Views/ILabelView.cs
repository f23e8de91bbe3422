/*
 * Declares a header-bearing list of albums and artists with radio, share and favorite events.
 * Because its type argument is Type, its More event reports a System.Type.
 */
using System;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data;

namespace Syroza.Selbevio.UI.Views
{
	public interface ILabelView : IMultiTypeListView<Type>, IContextMenuView, IHeaderedView
	{
		event EventHandler RadioActivated;
		event EventHandler ShareActivated;
		event EventHandler FavoriteActivated;

		void SetResults(ListModel<Album> albums, ListModel<Artist> artists);
		void SetRadioEnabled(bool enabled);
		void SetRadioLoading(bool loading);
		void SetFavoriteStatus(bool isFavorited, string favoriteText);
	}
}
