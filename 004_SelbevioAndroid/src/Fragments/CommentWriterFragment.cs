/*
 * Binds the comment writer layout to a CommentWriterPresenter. Text edits and track selection are
 * relayed as CommentChanged and CommentedTrackChanged, while the post and cancel events are wired
 * straight onto the buttons' Click events. The presenter drives everything else through setters
 * for the post button, progress indicator, user image, album header and track list. The presenter
 * is created after CreateView, so every field it touches is already set when it subscribes. The
 * setters and Comment dereference fields that DestroyView clears, so they need the view to exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Writes a comment on the item named by the key argument. For an album a track list lets the
	/// comment be about one of its songs.
	/// </summary>
	public class CommentWriterFragment : BaseFragment, ICommentWriterView
	{
		EditText comment_text_view;
		Button post_button;
		View cancel_button;
		View spinner;
		Spinner track_spinner;
		AsyncImageView user_image;
		TextView album_primary;
		TextView album_secondary;

		public CommentWriterFragment ()
		{
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			string key = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_KEY);
			AddPresenter (() => new CommentWriterPresenter (this, key));
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.comment_writer_view, container, false);
			comment_text_view = view.FindViewById<EditText> (Resource.Id.comment_text_view);
			post_button = view.FindViewById<Button> (Resource.Id.review_post_button);
			cancel_button = view.FindViewById (Resource.Id.cancel_button);
			spinner = view.FindViewById (Resource.Id.progress);
			track_spinner = view.FindViewById<Spinner> (Resource.Id.spinner);
			user_image = view.FindViewById<AsyncImageView> (Resource.Id.image_view);
			album_primary = view.FindViewById<TextView> (Resource.Id.header_primary);
			album_secondary = view.FindViewById<TextView> (Resource.Id.header_secondary);
			track_spinner.ItemSelected += OnTrackSelected;
			comment_text_view.AfterTextChanged += OnCommentTextChanged;
			return view;
		}

		protected override void DestroyView ()
		{
			track_spinner.ItemSelected -= OnTrackSelected;
			comment_text_view.AfterTextChanged -= OnCommentTextChanged;
			comment_text_view = null;
			post_button = null;
			cancel_button = spinner = null;
			track_spinner = null;
			user_image = null;
			album_primary = album_secondary = null;
		}

		void OnTrackSelected (object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var handler = CommentedTrackChanged;
			if (handler != null)
				handler (this, new TrackIndexEventArgs (e.Position));
		}

		/// <summary>
		/// Reads and writes the live EditText, so there is no stored copy of the text outside the
		/// view.
		/// </summary>
		public string Comment {
			get { return comment_text_view.Text; }
			set { comment_text_view.Text = value; }
		}

		void OnCommentTextChanged (object sender, global::Android.Text.AfterTextChangedEventArgs e)
		{
			var handler = CommentChanged;
			if (handler != null)
				handler (this, EventArgs.Empty);
		}

		public event EventHandler CommentChanged;

		/// <summary>
		/// Adding and removing go straight to the button's Click, so subscriptions must be removed
		/// before DestroyView nulls the button. BaseFragment disposes presenters before it calls
		/// DestroyView.
		/// </summary>
		public event EventHandler PostActivated {
			add { post_button.Click += value; }
			remove { post_button.Click -= value; }
		}

		public event EventHandler CancelActivated {
			add { cancel_button.Click += value; }
			remove { cancel_button.Click -= value; }
		}

		public event EventHandler<TrackIndexEventArgs> CommentedTrackChanged;

		public void SetPostEnabled (bool enabled)
		{
			post_button.Enabled = enabled;
		}

		public void SetSpinnerVisible (bool visible)
		{
			// Gone rather than Invisible, so the hidden indicator takes no room in the layout.
			spinner.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
		}

		public void SetUserImageUri (Uri uri)
		{
			user_image.LoadUriFromWeb (uri);
		}

		public void SetTrackCommentingEnabled (bool enabled)
		{
			track_spinner.Visibility = enabled ? ViewStates.Visible : ViewStates.Gone;
		}

		public void SetTrackNames (IEnumerable<string> trackNames)
		{
			// The names are copied into an array, and each call replaces the whole adapter rather
			// than updating the existing one.
			track_spinner.Adapter = new ArrayAdapter<string> (Activity, global::Android.Resource.Layout.SimpleListItem1, trackNames.ToArray ());
		}

		public void SetAlbumInfo (string primary, string secondary)
		{
			album_primary.Text = primary;
			album_secondary.Text = secondary;
		}

		public void SetTitle (string title)
		{
			if (HeaderView != null)
				HeaderView.Title = title;
		}

		public void SetSubtitle (string subtitle)
		{
			if (HeaderView != null)
				HeaderView.Subtitle = subtitle;
		}

		public void SetDominantColor (DominantColor dominantColor)
		{
			if (HeaderView != null)
				HeaderView.SetDominantColor (dominantColor);
		}
	}
}
