/*
 * Shows a collection's albums and tracks as a list with a footer button under the last row. The
 * two concrete fragments differ only in the presenter they attach, favorites or downloads, and
 * each builds it from a key and a user key read from the fragment arguments. The footer button
 * exists only between CreateView and DestroyView. The view interface's event and SetMoreButton act
 * on that button directly, so a presenter may subscribe to the event or call SetMoreButton only
 * while the view is alive.
 */
using System;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Util;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using Stream = System.IO.Stream;

namespace Selbevio.Android.Fragments
{
	public abstract class BaseCollectionAlbumAndTracksListFragment : BaseListModelFragment<AlbumsAndTracksListAdapter, ObjectModel, ListItemView>, IAlbumsAndTracksInCollectionListView
	{
		const string TAG = "BaseCollectionAlbumAndTracksListFragment";

		Button more_button;

		protected override AlbumsAndTracksListAdapter CreateAdapter (ListModel<ObjectModel> list)
		{
			return new AlbumsAndTracksListAdapter (Activity, list);
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.CreateView (inflater, container, savedInstanceState);
			// The footer is inflated without a parent and is attached only by AddFooterView below.
			var footer = inflater.Inflate (Resource.Layout.footer, null);
			more_button = footer.FindViewById<Button> (Resource.Id.footer_button);
			(AdapterView as ListView).AddFooterView (footer);
			return view;
		}

		protected override void DestroyView ()
		{
			// Once the reference is cleared, the event accessors and SetMoreButton need a fresh
			// CreateView before they can be used again.
			more_button = null;
			base.DestroyView ();
		}

		#region IAlbumsAndTracksInCollectionListView members

		/// <summary>
		/// Handlers go straight onto the button's Click, so they receive the button as the sender.
		/// </summary>
		event EventHandler IAlbumsAndTracksInCollectionListView.MoreFromArtistActivated
		{
			add { more_button.Click += value; }
			remove { more_button.Click -= value; }
		}

		void IAlbumsAndTracksInCollectionListView.SetMoreButton (bool visible, string title)
		{
			more_button.Text = title;
			// Gone takes the button out of the layout, so a hidden footer leaves no blank gap.
			more_button.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
		}

		#endregion
	}

	public class FavoritesAlbumAndTracksListFragment : BaseCollectionAlbumAndTracksListFragment, IFavoriteAlbumAndTracksListView
	{
		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			// A missing Arguments bundle gives the presenter null keys, not an exception; the
			// lambda captures these locals, so the presenter uses the values read here.
			string key = Arguments == null ? null : Arguments.GetString (Syroza.Selbevio.UI.NavigationManager.EXTRAS_KEY);
			string userKey = Arguments == null ? null : Arguments.GetString (Syroza.Selbevio.UI.NavigationManager.EXTRAS_USER_KEY);
			AddPresenter (() => new FavoriteAlbumAndTracksListPresenter (key, userKey, this));
		}
	}

	public class DownloadsAlbumAndTracksListFragment : BaseCollectionAlbumAndTracksListFragment, IDownloadAlbumAndTracksListView
	{
		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			string key = Arguments == null ? null : Arguments.GetString (Syroza.Selbevio.UI.NavigationManager.EXTRAS_KEY);
			string userKey = Arguments == null ? null : Arguments.GetString (Syroza.Selbevio.UI.NavigationManager.EXTRAS_USER_KEY);
			AddPresenter (() => new DownloadAlbumAndTracksListPresenter (key, userKey, this));
		}
	}
}
