/*
 * Shows one user's profile as a list screen: a header with the user's picture, name, follow and
 * station buttons and four counters sits above a list of navigation destinations. A UserPresenter,
 * built from the user key in the fragment arguments, drives the screen through the IUserView
 * methods, which set texts, visibility and counts. The view's events forward straight to the Click
 * events of the header buttons and counter areas. The header views are looked up in CreateView and
 * released in DestroyView, so the members that touch them only work while the view exists. Focus
 * changes on the four counter areas recolor their number text.
 */
using System;
using Android.OS;
using Syroza.Android.UI;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Native = Android;
using Syroza.Selbevio.Localization;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// The list items are Type values set by SetNavigationList, while the user's details live in a
	/// list header rather than in the items.
	/// </summary>
	public class UserFragment : BaseListFragment<UserListAdapter, Type, ListItemView>, IUserView
	{
		private CircleListItemView item_view;
		private Button follow_button;
		private Button station_button;
		private View songs_layout;
		private View playlists_layout;
		private View followers_layout;
		private View following_layout;

		private TextView follows_text;
		private TextView songs_text;
		private TextView playlists_text;
		private TextView followers_text;
		private TextView following_text;

		public UserFragment() : base()
		{
		}

		protected override void CreatePresenters(Native.OS.Bundle savedInstanceState)
		{
			base.CreatePresenters(savedInstanceState);

			// With no arguments the key is null, and that null is passed on to the presenter
			// unchanged.
			var user_key = Arguments == null ? null : Arguments.GetString(NavigationManager.EXTRAS_KEY);
			// AddPresenter receives a factory rather than an instance, so the base class decides
			// when the presenter is built.
			this.AddPresenter(() => new UserPresenter(user_key, this, true, true, true, false));
		}

		protected override View CreateView(LayoutInflater inflater, ViewGroup container, Native.OS.Bundle savedInstanceState)
		{
			// The base view is built first because the header is added to its AdapterView, which
			// must already exist.
			var view = base.CreateView(inflater, container, savedInstanceState);

			// The header is inflated with a null parent, so the list supplies its layout params
			// once it is added as a header.
			var header = inflater.Inflate(Resource.Layout.UserHeaderView, null);

			(AdapterView as ListView).AddHeaderView(header);
			// Every field set below is used by the IUserView methods, so those calls only work
			// between CreateView and DestroyView.
			this.item_view = header.FindViewById<CircleListItemView>(Resource.Id.user_header_info_layout);
			this.follow_button = header.FindViewById<Button>(Resource.Id.user_header_follow_button);
			this.follows_text = header.FindViewById<TextView>(Resource.Id.user_header_follows_text);
			this.station_button = header.FindViewById<Button>(Resource.Id.user_header_station_text);
			this.songs_layout = header.FindViewById<View>(Resource.Id.user_header_songs_layout);
			this.songs_text = header.FindViewById<TextView>(Resource.Id.user_header_songs_text);
			this.playlists_layout = header.FindViewById<View>(Resource.Id.user_header_playlists_layout);
			this.playlists_text = header.FindViewById<TextView>(Resource.Id.user_header_playlists_text);
			this.followers_layout = header.FindViewById<View>(Resource.Id.user_header_followers_layout);
			this.followers_text = header.FindViewById<TextView>(Resource.Id.user_header_followers_text);
			this.following_layout = header.FindViewById<View>(Resource.Id.user_header_following_layout);
			this.following_text = header.FindViewById<TextView>(Resource.Id.user_header_following_text);

			// The focus handlers are attached here and detached in DestroyView, and the two lists
			// must be kept in step.
			songs_layout.FocusChange += Songs_FocusChange;
			playlists_layout.FocusChange += Playlists_FocusChange;
			followers_layout.FocusChange += Followers_FocusChange;
			following_layout.FocusChange += Following_FocusChange;

			return view;
		}

		protected override void DestroyView()
		{
			// The handlers come off before the fields are nulled, because the -= needs the layout
			// references.
			songs_layout.FocusChange -= Songs_FocusChange;
			playlists_layout.FocusChange -= Playlists_FocusChange;
			followers_layout.FocusChange -= Followers_FocusChange;
			following_layout.FocusChange -= Following_FocusChange;

			// The event accessors below reach these fields, so any unsubscribe from
			// FollowActivated and the others after this point would dereference null.
			this.item_view = null;
			this.follow_button = null;
			this.follows_text = null;

			this.songs_layout = null;
			this.songs_text = null;

			this.playlists_layout = null;
			this.playlists_text = null;

			this.followers_layout = null;
			this.followers_text = null;

			this.following_layout = null;
			this.following_text = null;

			this.station_button = null;

			base.DestroyView();
		}

		private void Songs_FocusChange(object sender, Native.Views.View.FocusChangeEventArgs args)
		{
			SetTextFocusColors(songs_text, args.HasFocus);
		}

		private void Playlists_FocusChange(object sender, Native.Views.View.FocusChangeEventArgs args)
		{
			SetTextFocusColors(playlists_text, args.HasFocus);
		}

		private void Followers_FocusChange(object sender, Native.Views.View.FocusChangeEventArgs args)
		{
			SetTextFocusColors(followers_text, args.HasFocus);
		}

		private void Following_FocusChange(object sender, Native.Views.View.FocusChangeEventArgs args)
		{
			SetTextFocusColors(following_text, args.HasFocus);
		}

		/// <summary>
		/// A focused area gets light blue text and an unfocused one dark blue; the color id is
		/// resolved through the fragment's Resources.
		/// </summary>
		private void SetTextFocusColors(TextView view, bool hasFocus)
		{
			var color = hasFocus ? Resource.Color.selbevio_light_blue : Resource.Color.selbevio_dark_blue;
			view.SetTextColor(Resources.GetColor(color));
		}

		#region IUserView methods

		public event EventHandler<KeyedListItemEventArgs> TrackActivated;
		public event EventHandler<KeyedListItemEventArgs> TrackActionActivated;

		/// <summary>
		/// Add and remove forward straight to the button's Click, so handlers receive the button as
		/// sender, and the button must exist when subscribing.
		/// </summary>
		public event EventHandler FollowActivated
		{
			add { follow_button.Click += value; }
			remove { follow_button.Click -= value; }
		}

		/// <summary>
		/// A tap anywhere on the songs area fires this, not only a tap on its number.
		/// </summary>
		public event EventHandler SongsActivated
		{
			add { songs_layout.Click += value; }
			remove { songs_layout.Click -= value; }
		}

		public event EventHandler PlaylistsActivated
		{
			add { playlists_layout.Click += value; }
			remove { playlists_layout.Click -= value; }
		}

		public event EventHandler FollowersActivated
		{
			add { followers_layout.Click += value; }
			remove { followers_layout.Click -= value; }
		}

		public event EventHandler FollowingActivated
		{
			add { following_layout.Click += value; }
			remove { following_layout.Click -= value; }
		}

		public event EventHandler NowPlayingActivated { add { } remove { } }
		public event EventHandler NowPlayingMenuActivated { add { } remove { } }

		public event EventHandler PlayStationActivated
		{
			add { station_button.Click += value; }
			remove { station_button.Click -= value; }
		}

		/// <summary>
		/// This hides the base SetLoading with new, so a call made through a base-typed reference
		/// runs the base version instead. Here true maps to Loading and false to Loaded.
		/// </summary>
		public new void SetLoading(bool is_loading)
		{
			var state = is_loading ? ListViewState.Loading : ListViewState.Loaded;
			this.State = state;
		}

		/// <summary>
		/// The picture goes on the header's circular item view.
		/// </summary>
		public void SetImageUri(Uri uri)
		{
			this.item_view.SetImageUri(uri);
		}

		public void SetBackgroundImageUri(Uri uri)
		{
		}

		public void SetBackgroundImageUriNone()
		{
		}

		public new void SetNowPlaying(Uri sourceArtUri, string primary, string secondary, string tertiary, bool showSpeakerIcon, SourceBadgeState badgeState)
		{
		}

		public void HideNowPlaying()
		{

		}

		// header view
		public void SetUser(string name, string location, bool isProtected)
		{
			// The name and location fill the first two text slots of the header item, and the
			// third slot is passed null.
			item_view.SetText(name, location, null);
		}

		public void SetUserDetailsVisible(bool visible)
		{

		}

		public void SetUserStationName(string name)
		{
			// The station name becomes the button's label.
			station_button.Text = name;
		}

		public void SetUserStationVisible(bool visible)
		{
			this.station_button.SetBoolAsViewState(visible, ViewStates.Gone);
		}

		public void SetUserStationAppearsEnabled(bool enabled)
		{
			// A disabled look is only an alpha of 0.3; the button's Enabled flag is not changed
			// here.
			this.station_button.ChangeAlpha(enabled ? 1f : 0.3f);
		}

		public void SetFollow(bool visible, bool isFollowing, string text)
		{
			// Visibility and label are set independently, so the text is updated even while the
			// button is Gone.
			follow_button.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
			follow_button.Text = text;
		}

		public void SetFollows(bool visible, string text)
		{
			// Gone removes the text from layout, so the header shrinks instead of leaving a blank
			// gap.
			follows_text.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
			follows_text.Text = text;
		}

		public void SetFollowingState(UserFollowingState state)
		{

		}

		public void SetFollowButtonVisible(bool visible)
		{

		}

		public void SetFavoriteCount(long songs, long playlists)
		{
			// Both counts are written in one call, so callers must always supply both.
			songs_text.Text = SelbevioCatalog.GetFormattedNumber(songs);
			playlists_text.Text = SelbevioCatalog.GetFormattedNumber(playlists);
		}

		public void SetFollowerCount(long followers, long following)
		{
			followers_text.Text = SelbevioCatalog.GetFormattedNumber(followers);
			following_text.Text = SelbevioCatalog.GetFormattedNumber(following);
		}

		public void SetNavigationList(params Type[] destinations)
		{
			// Each call replaces the adapter with a new one over the given destination types. With
			// no arguments, params gives an empty array, and the list under the header is empty.
			Adapter = new UserListAdapter(Activity, destinations);
		}

		public event ProfileChangedHandler ProfileChanged { add { } remove { } }
		public event EmailChangedHandler EmailChanged { add { } remove { } }
		public event PasswordChangedHandler PasswordChanged { add { } remove { } }

		public void SetProfileEditable(bool editable)
		{

		}

		public void SetFullName(string name, string first, string last)
		{

		}
		public void SetUserName(string name)
		{

		}

		public void SetAvailablePhotoSources(List<LabeledPhotoSource> types)
		{

		}

		public void SetEmail(string email)
		{

		}

		public void SetLocation(string location)
		{

		}

		public void SetGender(Gender gender)
		{

		}

		public void SetEditing(bool editing)
		{

		}

		public void SetSponsoredProfile(bool containsSponsoredProfile)
		{

		}

		public void SetTracks(IList<KeyedListItem> tracks)
		{

		}

		#endregion
	}
}
