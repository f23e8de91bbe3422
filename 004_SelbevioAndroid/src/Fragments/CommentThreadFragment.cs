/*
 * Shows a comment thread for a CommentThreadPresenter. The parent comment is a header cell added
 * to the list, and the replies live in a list owned by the fragment that the adapter reads
 * directly. The presenter fills the screen through SetParentListItem, SetListItems for a fresh set
 * and AddRangeToList to append, and each list change is followed by a data-set notification. Taps
 * on the header cell and on its like text are forwarded as the parent-comment events. Title,
 * subtitle and color go to the header view only when the fragment has one.
 */
using System;
using System.Collections.Generic;
using Util;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// One comment and its replies: the parent comment heads the list, with its like description
	/// under it; the replies follow and page in as the list scrolls.
	/// </summary>
	public class CommentThreadFragment : BaseListFragment<CommentThreadFragment.ReplyListAdapter, CommentListItem, CommentCellView>, ICommentThreadView
	{
		CommentCellView parent_cell;
		TextView like_description;
		/// <summary>
		/// The adapter holds this same list by reference, and its Count and indexer read from it.
		/// The list must therefore be changed in place and followed by NotifyDataSetChanged, never
		/// replaced.
		/// </summary>
		readonly List<CommentListItem> replies = new List<CommentListItem> ();

		public CommentThreadFragment ()
		{
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			string key = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_KEY);
			AddPresenter (() => new CommentThreadPresenter (this, key));
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.CreateView (inflater, container, savedInstanceState);
			parent_cell = new CommentCellView (Activity);
			// The like text is looked up inside the parent cell's own layout and may be absent,
			// which is why every use of it is null-checked.
			like_description = parent_cell.FindViewById<TextView> (Resource.Id.comment_like_count);
			parent_cell.CommentUserActivated += OnParentUserActivated;
			parent_cell.CommentTrackActivated += OnParentTrackActivated;
			if (like_description != null)
				like_description.Click += OnLikeDescriptionClick;
			var list = AdapterView as ListView;
			if (list != null)
				list.AddHeaderView (parent_cell, null, false);
			// The fragment can outlive its view, so a recreated view starts with an empty reply
			// list until the presenter fills it again.
			replies.Clear ();
			Adapter = new ReplyListAdapter (Activity, replies);
			return view;
		}

		protected override void DestroyView ()
		{
			parent_cell.CommentUserActivated -= OnParentUserActivated;
			parent_cell.CommentTrackActivated -= OnParentTrackActivated;
			if (like_description != null)
				like_description.Click -= OnLikeDescriptionClick;
			parent_cell = null;
			like_description = null;
			base.DestroyView ();
		}

		void OnParentUserActivated (object sender, EventArgs args)
		{
			ParentCommentUserActivated.SafeRaise (this);
		}

		void OnParentTrackActivated (object sender, EventArgs args)
		{
			ParentCommentTrackActivated.SafeRaise (this);
		}

		void OnLikeDescriptionClick (object sender, EventArgs args)
		{
			ParentCommentLikeListActivated.SafeRaise (this);
		}

		public event EventHandler ParentCommentUserActivated;

		public event EventHandler ParentCommentTrackActivated;

		public event EventHandler ParentCommentLikeActivated;

		public event EventHandler ParentCommentLikeListActivated;

		public event EventHandler<global::Util.EventArgs<int>> UserActivated;

		public event EventHandler<global::Util.EventArgs<int>> LikeActivated;

		public event EventHandler<global::Util.EventArgs<int>> LikeCountActivated;

		public void SetParentListItem (CommentListItem parentListItem)
		{
			// Uses the same Populate as the reply rows, so the parent is drawn like a reply. This
			// needs parent_cell, which exists only between CreateView and DestroyView.
			ReplyListAdapter.Populate (parentListItem, parent_cell);
		}

		public void SetLikeDescription (string description)
		{
			if (like_description != null)
				like_description.Text = description;
		}

		public void SetListItems (IList<CommentListItem> listItems)
		{
			// Replaces the whole set, whereas AddRangeToList keeps the current replies and appends
			// after them.
			replies.Clear ();
			replies.AddRange (listItems);
			Adapter.NotifyDataSetChanged ();
		}

		public void AddRangeToList (IList<CommentListItem> listItems)
		{
			replies.AddRange (listItems);
			Adapter.NotifyDataSetChanged ();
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

		/// <summary>
		/// Shows the replies of the thread, one comment cell each.
		/// </summary>
		public class ReplyListAdapter : BaseListAdapter<CommentListItem, CommentCellView>
		{
			readonly IList<CommentListItem> items;

			public ReplyListAdapter (Context context, IList<CommentListItem> items) : base (context)
			{
				this.items = items;
			}

			public override int Count {
				get { return items.Count; }
			}

			public override CommentListItem this [int position] {
				get { return position < items.Count ? items [position] : null; }
			}

			protected override CommentCellView CreateView (int position, View.IOnClickListener activatedListener, View.IOnClickListener actionActivatedListener)
			{
				return new CommentCellView (Context, activatedListener, actionActivatedListener);
			}

			protected override void PopulateView (CommentListItem model, CommentCellView view)
			{
				Populate (model, view);
			}

			internal static void Populate (CommentListItem model, CommentCellView view)
			{
				view.SetCommenter (model.PrimaryText, model.IconUri);
				view.SetCommentMessage (model.SecondaryText);
				view.SetCommentDate (model.CommentDateText);
				if (model.IsTrackComment) {
					view.SetCommentedTrack (model.TrackIconUri, model.TrackPrimaryText, model.TrackSecondaryText, model.TrackBadgeState);
				} else {
					view.SetCommentedTrack (null);
				}
				// N0 groups digits with no decimals, so 1234 replies show as 1,234 under an
				// English culture. A count of 0 shows nothing.
				view.SetLikeReplyCount (model.ReplyCount > 0 ? model.ReplyCount.ToString ("N0") : string.Empty);
			}
		}
	}
}
