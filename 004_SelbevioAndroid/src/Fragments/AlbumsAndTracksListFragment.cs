/*
 * Shows albums and tracks in a list and adds a footer button that the presenter can relabel, show,
 * hide and listen to for a more-from-artist action. The button exists only between CreateView and
 * DestroyView, so the interface event and SetMoreButton must be used inside that window.
 */
using System;
using Syroza.Selbevio.Data;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Android.Widget;
using Android.Views;
using Android.OS;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Abstract Fragment for viewing a list of albums and/or tracks in list state.
	/// </summary>
	public abstract class AlbumsAndTracksListFragment : 
        BaseListModelFragment
            <AlbumsAndTracksListAdapter, ObjectModel, ListItemView>, 
        IAlbumsAndTracksInCollectionListView
    {
        protected AlbumsAndTracksListFragment ()
        {
        }

		private Button more_button;

		#region IAlbumsAndTracksInCollectionListView

	    /// <summary>
	    /// Handlers go straight onto the button's Click, so adding one before CreateView has run
	    /// finds no button to attach to.
	    /// </summary>
	    event EventHandler IAlbumsAndTracksInCollectionListView.MoreFromArtistActivated
	    {
	        add
	        {
				more_button.Click += value;
	        }
	        remove
	        {
				more_button.Click -= value;
	        }
	    }

	    void IAlbumsAndTracksInCollectionListView.SetMoreButton(bool visible, string title)
	    {
			more_button.Text = title;
			more_button.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
	    }
		#endregion

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var top_view = base.CreateView (inflater, container, savedInstanceState);
			// Inflated with no parent, since AddFooterView below attaches it to the list.
			var more_view = inflater.Inflate (Resource.Layout.albums_and_tracks_list_more_button, null);
			more_button = more_view.FindViewById<Button> (Resource.Id.albums_and_tracks_list_more_button);

			// Requires the adapter view built by the base class to be a ListView; as a footer the
			// button scrolls as the last row of the list.
			var list = AdapterView as ListView;
			list.AddFooterView (more_view);

			return top_view;
		}

		protected override void DestroyView ()
		{
			// Drops the reference before the base tears down the view, so the fragment keeps no
			// button from a destroyed layout.
			more_button = null;
			base.DestroyView ();
		}
    }
}
