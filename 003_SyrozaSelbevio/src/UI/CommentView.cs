/*
 * Turns a comment into the two shapes the UI shows: a spotlight card item and a list row. The
 * extension method builds the card around the commented item's name and icon, with the comment
 * quoted through the localization catalog. FromComment builds the row around the commenter and
 * adds track details only for track reviews. Both format relative time from UtcNow minus
 * DateLastEdited once, at build time, so the text does not update on its own afterwards.
 */
using Syroza.Selbevio.Data;
using System.Text;
using Syroza.Selbevio.UI.Presenters;
using System;
using Vernacular;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.UI
{
	public static class CommentExtensions
	{
		public static SpotlightContentItem GetSpotlightContentItem(this Comment comment)
		{
			Uri displayedIconUri = null;
			// A Track's GridIconUri is preferred; if the item is not a Track, or its GridIconUri
			// is null, the generic IconUri is used.
			if (comment.CommentedItem is Track) {
				displayedIconUri = (comment.CommentedItem as Track).GridIconUri;
			}

			if (displayedIconUri == null) {
				displayedIconUri = comment.CommentedItem.IconUri;
			}

			// Key depends on IsReply: a reply uses the key of the item it comments on, and a
			// top-level comment uses its own key.
			return new SpotlightContentItem() {
				Primary = comment.CommentedItem.Name,
				Secondary = comment.CommentedItem.GetSecondary(),
				Tertiary = Catalog.Format(
								Catalog.GetString("\"{0}\"", "{0} is the comment to be quoted"),
								new object[]{comment.CommentMessage}
								),
				RelativeTime = SelbevioCatalog.GetWhenString(DateTime.UtcNow - comment.DateLastEdited),
				ContentUri = displayedIconUri,
				Username = comment.Commenter.Name,
				Key = comment.IsReply ? comment.CommentedItem.ObjectKey.ToString() : comment.ObjectKey.ToString(),
				LikeCount = comment.LikeCount,
				ReplyCount = comment.ReplyCount,
				Liked = comment.Liked,
			};
		}
	}

	public class CommentListItem : ListItem
	{
		public CommentListItem ()
		{
		}

		public string CommentDateText {
			get; set;
		}
		
		public string TrackPrimaryText {
			get; set;
		}

		public string TrackSecondaryText {
			get; set;
		}

		public Uri TrackIconUri {
			get; set;
		}

		public bool IsTrackComment {
			get; set;
		}

		public SourceBadgeState TrackBadgeState {
			get; set;
		}

		public int ReplyCount {
			get; set;
		}

		public int LikeCount {
			get; set;
		}

		public bool Liked {
			get; set;
		}

		public bool IsReply {
			get; set;
		}

		public User[] Likes {
			get; set;
		}

		/// <summary>
		/// Builds a row with the commenter's name as the primary text, the message as the secondary
		/// text and the commenter's icon. A null comment gives null, not an empty row.
		/// </summary>
		public static CommentListItem FromComment (Comment comment)
		{
			if (comment == null) {
				return null;
			}

			var cmt = new CommentListItem () {
				PrimaryText = comment.Commenter.Name,
				SecondaryText = comment.CommentMessage,
				IconUri = comment.Commenter.IconUri,
				CommentDateText = SelbevioCatalog.GetWhenString (DateTime.UtcNow - comment.DateLastEdited),
				IsTrackComment = comment.IsTrackReview,
				ReplyCount = comment.ReplyCount,
				LikeCount = comment.LikeCount,
				Liked = comment.Liked,
				IsReply = comment.IsReply,
				Likes = comment.Likes,
			};

			// IsTrackComment is set from IsTrackReview above, but the track fields are filled only
			// when the commented item is also a Track. A track review on any other item keeps
			// IsTrackComment true with null track text and icon.
			if (comment.IsTrackReview) {
				if (comment.CommentedItem is Track) {
					Track track = comment.CommentedItem as Track;

					cmt.TrackPrimaryText = track.Name;
					cmt.TrackSecondaryText = track.AlbumName;
					cmt.TrackIconUri = track.GridIconUri;
					cmt.TrackBadgeState = track.GetBadgeState (null, false);
				}
			}

			return cmt;
		}
	}
}
