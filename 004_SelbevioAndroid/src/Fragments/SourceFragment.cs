using System;

using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;

using Util;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.UI;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.Localization;


namespace Selbevio.Android.Fragments
{
	public class SourceFragment
		: BaseListModelCatalogFragment<TrackListAdapter, Track, ListItemView>
		, ISourceListView, ISourceView
	{
		/// <summary>
		/// Set in SetupHeader from the list_item view; null when that view is absent, which is why
		/// every use is null-checked.
		/// </summary>
		protected ListItemView header;

		private SourceFooterView source_footer_view;
		protected bool display_artists = false;
		protected ObjectKey selected_track = ObjectKey.Empty;

		public bool SourceIsSetAvailableOffline
		{
			get; private set;
		}
		

		public SourceFragment()
		{
		}

		// ====== Presenter Methods ======

		protected override void CreatePresenters( Bundle savedInstanceState )
		{
			base.CreatePresenters( savedInstanceState );

			string type = null;
			string key = null;
			string selectedKey = null;
			bool syncedOnly =false;
			bool disableMoreByArtist = false;
			bool fetch_review = true;
			bool write_comments = true;

			if ( Arguments != null )
			{
				type = Arguments.GetString( NavigationManager.EXTRAS_TYPE );
				key = Arguments.GetString( NavigationManager.EXTRAS_KEY );
				selectedKey = Arguments.GetString( NavigationManager.EXTRAS_SELECTED_KEY );
				// Convert.ToBoolean on a missing (null) string gives false; any text other than
				// "True" or "False", in any letter case, throws FormatException.
				syncedOnly = Convert.ToBoolean( Arguments.GetString( NavigationManager.EXTRAS_SYNCED_ONLY ) );
				disableMoreByArtist = Convert.ToBoolean( Arguments.GetString( NavigationManager.EXTRAS_DISABLE_MORE_BY_ARTIST ) );
			}
				
			// fetch_review and write_comments are always true here; only type, key, selection and
			// the two flags come from the arguments.
			AddPresenter( () =>
				new SourceListPresenter<ISourceListView>( type , key , selectedKey , syncedOnly , disableMoreByArtist, false, this, fetch_review, write_comments ) );
		}



		// ====== View Methods ======

		protected override View CreateView( LayoutInflater inflater , ViewGroup container , Bundle savedInstanceState )
		{
			// The base view must exist first, since the footer is attached to its AdapterView and
			// the base buttons are made visible.
			var view = base.CreateView( inflater , container , savedInstanceState );

			download_button.Visibility = ViewStates.Visible;
			more_button.Visibility = ViewStates.Visible;
			
			//legal copy footers
			source_footer_view = new SourceFooterView( Activity );
			source_footer_view.SetBackgroundResource( Resource.Color.white );
			( AdapterView as ListView ).AddFooterView( source_footer_view );

			if ( header != null )
			{
				// Both the header's action button and a long press raise SourceActionActivated, as
				// does more_button below.
				header.ActionButtonClick += OnSourceActionActivated;
				header.LongClick += Header_LongClick;
			}
			
			more_button.Click += OnSourceActionActivated;

			return view;
		}

		protected override void SetupHeader( View view )
		{
			base.SetupHeader( view );
			header = view.FindViewById<ListItemView>( Resource.Id.list_item );
		}

		protected override void DestroyView()
		{
			if ( header != null )
			{
				header.ActionButtonClick -= OnSourceActionActivated;
				header.LongClick -= Header_LongClick;
			}

			// Cleanup runs before the reference is dropped; the base DestroyView runs last, after
			// the handlers on this class's views are detached.
			source_footer_view.Cleanup();

			header = null;
			source_footer_view = null;

			base.DestroyView();
		}

		protected override TrackListAdapter CreateAdapter( ListModel<Track> list )
		{
			// Re-reads the synced-only flag from the arguments; with no arguments it parses
			// "False".
			var sync = Arguments != null ? Arguments.GetString( NavigationManager.EXTRAS_SYNCED_ONLY ) : bool.FalseString;
			var syncedOnly = Convert.ToBoolean( sync );
			// Artwork is shown only when a track source context exists and asks for it.
			var shouldDisplayArtwork = SourceContextForTracks == null ? false : SourceContextForTracks.ShouldDisplayArtwork();

			// Passes the cached display_artists and selected_track, so values set before the
			// adapter existed still take effect.
			return new TrackListAdapter(Activity, list, SourceContextForTracks, shouldDisplayArtwork, display_artists, selected_track, syncedOnly );
		}

		// ====== ISourceView Methods ======


		public event System.Action<object, object> SourceActionActivated;
		public event EventHandler ShuffleSourceActivated;

		public void SetSourceImageUri(Uri uri)
		{
			if ( header != null )
				header.SetImageUri( uri );

			// Besides the header row, the image also goes to the base class's header via
			// SetHeaderImageUri.
			SetHeaderImageUri( uri );
		}

		public void SetBackgroundImageUri(Uri uri, bool useImageServer)
		{
		}

		public override void SetDominantColor(DominantColor dominantColor)
		{
			base.SetDominantColor( dominantColor );
		}

		public virtual void SetSourceText(string primary, string secondary, string teriary)
		{
			if ( header != null )
				header.SetText( primary, secondary, teriary );

			SetHeaderText( primary ,secondary );
		}



		public virtual void SetSource(Syroza.Selbevio.Data.Source source)
		{
			if ( header != null )
				header.SetSource( source );

			// Kept so callers can read SourceIsSetAvailableOffline later; header.SetSource only
			// updates the row.
			SourceIsSetAvailableOffline = source.IsSetAvailableOffline;
		}

		public void SetCopyright(string copyright)
		{
			// These footer setters need source_footer_view, which exists only between CreateView
			// and DestroyView.
			source_footer_view.SetCopyrightText( copyright );
		}

		public void SetDateInfo(string releaseInfo)
		{
			source_footer_view.SetReleaseText( releaseInfo );
		}

		public void SetSourceLength(string sourceLength)
		{
		}

		public void SetPlayCount(string count)
		{
			source_footer_view.SetPlaysNumber( count );
		}

		public void SetPlaylistCount(string count)
		{
			source_footer_view.SetPlaylistsNumber( count );
		}

		public void SetSocialHeatUserInfo(System.Uri[] userIconUris)
		{
		}

		public void SetCriticReviews(string review , string miniReview)
		{
			source_footer_view.SetCriticsReview( review , miniReview );
		}

		public void SetShowCatalogLabels(bool showLabels)
		{
			// Android does not currently support catalog labels
		}

		protected void OnSourceActionActivated( object sender, EventArgs args )
		{
			var handler = SourceActionActivated;
			if ( handler != null )
				handler( sender, header );
		}

		protected virtual void Header_LongClick( object sender, View.LongClickEventArgs args )
		{
			OnSourceActionActivated( sender, args );
			// Marking the long click handled stops Android from processing it any further.
			args.Handled = true;
		}


		// ====== ISourceInfo Methods ======


		public event EventHandler SourceInfoActivated;

		public string GetFormattedDate(DateTime date)
		{
			return DateLocalization.GetLongLocalizedDate( date );
		}

		public event EventHandler FavoriteActivated
		{
			add { favorite_button.Click += value; }
			remove { favorite_button.Click -= value; }
		}

		public void SetFavoriteStatus(bool isFavorite)
		{
			// Swaps between the favorited and plain icons; the download status below works the
			// same way.
			favorite_button.SetImageResource( isFavorite ? Resource.Drawable.ic_favorited : Resource.Drawable.ic_favorite );
		}

		public event EventHandler DownloadActivated
		{
			add { download_button.Click += value; }
			remove { download_button.Click -= value; }
		}

		public void SetDownloadStatus(bool isDownloaded)
		{
			download_button.SetImageResource( isDownloaded ? Resource.Drawable.ic_downloaded : Resource.Drawable.ic_download );
		}

		public virtual event EventHandler PlayActivated
		{
			add { play_button.Click += value; }
			remove { play_button.Click -= value; }
		}

		public event EventHandler ShareActivated
		{
			add { share_button.Click += value; }
			remove { share_button.Click -= value; }
		}

		public event EventHandler LabelActivated
		{
			// The footer-based events attach to source_footer_view parts, so subscribing before
			// CreateView or after DestroyView has no footer to use.
			add { source_footer_view.LabelContainer.Click += value; }
			remove { source_footer_view.LabelContainer.Click -= value; }
		}

		public event EventHandler RecentListenersActivated
		{
			add { source_footer_view.PlaysContainer.Click += value; }
			remove { source_footer_view.PlaysContainer.Click -= value; }
		}

		public event EventHandler AlbumPlaylistsActivated
		{
			add { source_footer_view.PlaylistsContainer.Click += value; }
			remove { source_footer_view.PlaylistsContainer.Click -= value; }
		}

		public event EventHandler MoreFromArtistActivated
		{
			add { source_footer_view.MoreButton.Click += value; }
			remove { source_footer_view.MoreButton.Click -= value; }
		}

		public event EventHandler CommentButtonActivated
		{
			add { source_footer_view.ReviewsButton.Click += value; }
			remove { source_footer_view.ReviewsButton.Click -= value; }
		}

		public event EventHandler<EventArgs<int>> RecentListenerActivated
		{
			// Both accessors do nothing, so handlers added here are never stored or called.
			add { }
			remove { }
		}

		public void SetSocialHeatUsers( ListModel<User> users )
		{
		}



		// ====== ISourceListView Methods ======



		public void SetDisplayArtists( bool display_artists )
		{
			this.display_artists = display_artists;

			// The adapter is updated at once when it exists; otherwise the cached field is used
			// when CreateAdapter runs.
			if ( Adapter != null ) Adapter.DisplayArtists = display_artists;
		}

		public void SetSelectedTrack( ObjectKey selected )
		{
			selected_track = selected;

			if ( Adapter != null ) Adapter.SelectedTrack = selected;
		}

		public void SetMoreButton( bool visible, string title )
		{
			source_footer_view.MoreButton.Text = title;
			// Gone removes the button from the layout entirely rather than leaving a blank space.
			source_footer_view.MoreButton.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
		}

		public void SetCommentButton( bool visible , string title , string subtitle )
		{
			source_footer_view.ReviewsButton.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
			source_footer_view.SetReviewsLabel( title , subtitle );
		}

		public void SetShowsShuffleButton( bool show )
		{
		}

		public void ScrollToIndex( int index )
		{
			// The index is a position in AdapterView, passed as is to SetSelection.
			AdapterView.SetSelection( index );
		}
	}
}
