using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Options after a station vote: on thumbs up, favourite or download the song, or take the vote
	/// back; on thumbs down, ban the song or its artist, or take the vote back. The navigation
	/// extras name the voted track and say which options apply.
	/// </summary>
	public class StationTuningFragment : BaseFragment, IStationTuningView
	{
		TextView title;
		TextView subtitle;
		View favorite;
		View download;
		View thumbs_up;
		View ban_song;
		View ban_artist;
		View thumbs_down;

		public StationTuningFragment ()
		{
		}

		bool GetBool (string key)
		{
			return Arguments != null && Arguments.GetString (key) == true.ToString ();
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			var track_key = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_KEY);
			var artist_key = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_ARTIST_KEY);
			AddPresenter (() => new StationTuningPresenter (this, GetBool (NavigationManager.EXTRAS_IS_UP_VOTING), track_key, artist_key,
				GetBool (NavigationManager.EXTRAS_IS_FAVORITED), GetBool (NavigationManager.EXTRAS_IS_DOWNLOADED), GetBool (NavigationManager.EXTRAS_SHOW_DOWNLOAD)));
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.station_tuning, container, false);
			title = view.FindViewById<TextView> (Resource.Id.station_tuning_title);
			subtitle = view.FindViewById<TextView> (Resource.Id.station_tuning_subtitle);
			favorite = view.FindViewById (Resource.Id.station_tuning_favorite);
			download = view.FindViewById (Resource.Id.station_tuning_download);
			thumbs_up = view.FindViewById (Resource.Id.station_tuning_thumbs_up);
			ban_song = view.FindViewById (Resource.Id.station_tuning_ban_song);
			ban_artist = view.FindViewById (Resource.Id.station_tuning_ban_artist);
			thumbs_down = view.FindViewById (Resource.Id.station_tuning_thumbs_down);

			title.Text = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_PRIMARY_TEXT);
			subtitle.Text = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_SECONDARY_TEXT);
			// Only the options of the vote made are shown; download only where it is offered.
			bool up = GetBool (NavigationManager.EXTRAS_IS_UP_VOTING);
			favorite.Visibility = thumbs_up.Visibility = up ? ViewStates.Visible : ViewStates.Gone;
			download.Visibility = up && GetBool (NavigationManager.EXTRAS_SHOW_DOWNLOAD) ? ViewStates.Visible : ViewStates.Gone;
			ban_song.Visibility = ban_artist.Visibility = thumbs_down.Visibility = up ? ViewStates.Gone : ViewStates.Visible;
			return view;
		}

		protected override void DestroyView ()
		{
			title = subtitle = null;
			favorite = download = thumbs_up = null;
			ban_song = ban_artist = thumbs_down = null;
		}

		/// <summary>
		/// Forwards to the option's Click event, so it is subscribed once the view exists.
		/// </summary>
		public event EventHandler FavoriteActivated {
			add { favorite.Click += value; }
			remove { if (favorite != null) favorite.Click -= value; }
		}

		public event EventHandler DownloadActivated {
			add { download.Click += value; }
			remove { if (download != null) download.Click -= value; }
		}

		public event EventHandler ThumbsUpActivated {
			add { thumbs_up.Click += value; }
			remove { if (thumbs_up != null) thumbs_up.Click -= value; }
		}

		public event EventHandler BanSongActivated {
			add { ban_song.Click += value; }
			remove { if (ban_song != null) ban_song.Click -= value; }
		}

		public event EventHandler BanArtistActivated {
			add { ban_artist.Click += value; }
			remove { if (ban_artist != null) ban_artist.Click -= value; }
		}

		public event EventHandler ThumbsDownActivated {
			add { thumbs_down.Click += value; }
			remove { if (thumbs_down != null) thumbs_down.Click -= value; }
		}

		/// <summary>
		/// The presenter's timer calls this off the main thread, so the close is posted to it.
		/// </summary>
		public void Close (float delay = 0f)
		{
			new Handler (Looper.MainLooper).PostDelayed (() => {
				if (IsAdded)
					Close ();
			}, (long) (delay * 1000));
		}
	}
}
