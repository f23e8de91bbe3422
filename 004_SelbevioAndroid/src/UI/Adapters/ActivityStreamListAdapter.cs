/*
 * Shows a feed of user activity updates in an Android list, choosing a view class for each update
 * kind and filling it with localized text. The adapter keeps its own copy of the updates. Callers
 * replace or extend that copy, and each change refreshes the list. For each row the base adapter
 * asks for a view type and builds a view through CreateView when it has none to recycle. It then
 * calls PopulateView, which writes the owner and the update's age and sentence, then passes
 * kind-specific data to the matching view subclass.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Widget;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data.Updates;
using Syroza.Selbevio.Localization;

using Vernacular;

namespace Selbevio.Android.UI.Adapters {
	public class ActivityStreamListAdapter : BaseListAdapter<Update, UpdateItemViewBase> {
		
		/// <summary>
		/// Row kinds reported to the list for view recycling. Their declaration order gives the ids
		/// 0 to 5, and ViewTypeCount counts the members, so every id returned by GetItemViewType
		/// stays below the count the list expects.
		/// </summary>
		enum UpdateViewTypes {
			None,
			AddToCollection,
			AddToPlaylist,
			ReviewedItem,
			FollowedUser,
			UserJoined
		}

		/// <summary>
		/// SetUpdateSet replaces this copy and AddRangeToUpdateSet appends to it, so the caller's
		/// UpdateSet is never modified.
		/// </summary>
		List<Update> updates = null;

		/// <summary>
		/// Handlers attached here are added to each AddToCollectionUpdateItemView in PopulateView,
		/// but only if the event has subscribers when that row is populated.
		/// </summary>
		public event EventHandler SourcesBeganScrolling;
		public event EventHandler SourcesEndedScrolling;
		
		/// <summary>
		/// The List constructor throws on a null sequence, so updateSet.Updates must not be null
		/// here or in SetUpdateSet, whereas AddRangeToUpdateSet simply ignores a null Updates.
		/// </summary>
		public ActivityStreamListAdapter (Context context, UpdateSet updateSet) : base (context) {
			this.updates = new List<Update> (updateSet.Updates);
		}
		
		public void SetUpdateSet(UpdateSet updateSet) {
			this.updates = new List<Update> (updateSet.Updates);
			this.NotifyDataSetChanged();
		}
		
		public void AddRangeToUpdateSet(UpdateSet updateSet) {
			if (updateSet.Updates != null) {
				this.updates.AddRange(updateSet.Updates);
				this.NotifyDataSetChanged();
			}
		}
		
		public override Update this [int position] {
			get {
				// Positions at or past the end yield null instead of throwing.
				if (position < Count) {
					return this.updates [position];
				} else {
					return null;
				}
			}
		}
		
		public override int Count {
			get { return (this.updates != null) ? this.updates.Count : 0; }
		}
		
		public override bool AreAllItemsEnabled ()
		{
			return false;
		}
		
		public override bool IsEnabled (int position)
		{
			return true;
		}
		
		public override int ViewTypeCount {
			// Six enum members give six recycling pools, one per UpdateViewTypes value.
			get { return Enum.GetValues (typeof (UpdateViewTypes)).Length; }
		}
		
		public override int GetItemViewType (int position)
		{
			return (int) GetUpdateViewType (position);
		}
		
		protected override UpdateItemViewBase CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			// Reviews get the review layout, and collection and playlist additions share the
			// full-width album grid layout. Every other kind, including followed-user and joined
			// rows, keeps the plain list item layout.
			Type view_type = GetViewType (position);
			
			int resource_id = Resource.Layout.activity_list_item;
			
			if (view_type == typeof (ReviewUpdateItemView)) {
				resource_id = Resource.Layout.activity_review_item;
			} else if (view_type == typeof (AddToCollectionUpdateItemView) || view_type == typeof (AddToPlaylistUpdateItemView)) {
				resource_id = Resource.Layout.activity_album_grid_item_full_width;
			}
			
			// The chosen view class must have a constructor taking a Context and an int, because
			// exactly those two arguments are passed.
			var view = (UpdateItemViewBase) Activator.CreateInstance (view_type, Context, resource_id);
			
			// Only the plain list item layout gets the dimension-based padding on all four sides;
			// the other layouts keep their own.
			if (resource_id == Resource.Layout.activity_list_item) {
				int padding = Context.Resources.GetDimensionPixelSize (Resource.Dimension.dimen_activity_list_item_padding);
				view.SetPadding (padding, padding, padding, padding);
			}
			
			return view;
		}
		
		protected override void PopulateView (Update update, UpdateItemViewBase view)
		{
			// Views are recycled between rows, so content from an earlier update is cleared before
			// this update's content is appended.
			view.ClearUpdate ();
			
			User[] people = null;
			User playlist_owner = null;
			string update_text = null;
			string possessive_text = null;
			
			// This only picks the sentence template. A kind with no case here, such as
			// AddTrackToLibraryFromMatchCollection, leaves update_text null, so its row shows just
			// the user, the age and the kind-specific content.
			switch (update.Type) {
				case UpdateType.CommentAddedToAlbum:
					update_text = Catalog.GetString ("{0} commented on an album.", "{0} is the name of a user");
					break;
					
				case UpdateType.CommentAddedToArtist:
					update_text = Catalog.GetString ("{0} commented on an artist.", "{0} is the name of a user");
					break;
					
				case UpdateType.CommentAddedToPlaylist:
					update_text = Catalog.GetString ("{0} commented on a playlist.", "{0} is the name of a user");
					break;
					
				case UpdateType.CommentAddedToTrack:
					update_text = Catalog.GetString ("{0} commented on a song.", "{0} is the name of a user");
					break;
					
				case UpdateType.AddTrackToLibrary:
					update_text = Catalog.GetGenderString (update.Owner, 
					                                       "{0} added some music to his collection.",
					                                       "{0} added some music to her collection.",
					                                       "{0} added some music to their collection.",
					                                       "{0} is the name of a user"
					                                       );
					break;
					
				case UpdateType.UserFollowed:
					// Setting people skips the generic formatting step below, which fills only
					// {0}, so FollowedUserUpdateItemView builds the two-name sentence itself.
					people = (update as UserFollowedUpdate).People;
					update_text = Catalog.GetString ("{0} started following {1}.", "{0} and {1} are the names of users");
					break;
					
				case UpdateType.UserJoined:
					update_text = Catalog.GetString ("{0} joined [product_name].", "{0} is the name of a user");
					break;
					
				case UpdateType.UserSubscribed:
					update_text = Catalog.GetString ("{0} subscribed to [product_name].", "{0} is the name of a user");
					break;
					
				case UpdateType.AddTrackToPlaylist:
					var add_track = update as AddTrackToPlaylistUpdate;
					// When the adder owns the playlist, the gendered whole sentence is used.
					// Otherwise update_text stays null, and the playlist owner is looked up by key
					// so the possessive text can be appended with that user.
					if (add_track.Owner.ObjectKey == add_track.Playlist.OwnerKey) {
						update_text = Catalog.GetGenderString (update.Owner, 
						                                       "{0} updated his playlist.", 
						                                       "{0} updated her playlist.", 
						                                       "{0} updated their playlist.", 
						                                       "{0} is the name of a user"
						                                       );
					} else {
						possessive_text = Catalog.GetGenderString (update.Owner, "updated {0}'s playlist.", "{0} is the name of a user");
						playlist_owner = ModelFactory.GetInstance<User> (add_track.Playlist.OwnerKey);
					}
					break;
					
				case UpdateType.AddTrackToMobile:
					update_text = Catalog.GetGenderString (update.Owner, 
					                                       "{0} synced some music to his [product_name] mobile app.", 
					                                       "{0} synced some music to her [product_name] mobile app.", 
					                                       "{0} synced some music to their [product_name] mobile app.", 
					                                       "{0} is the name of a user"
					                                       );
					break;
			}
			
			view.SetUser (update.Owner);
			// The age is the difference from the current UTC time. For example, an update dated 90
			// minutes earlier gives a 1 h 30 min TimeSpan to GetWhenString.
			view.SetWhen (SelbevioCatalog.GetWhenString (DateTime.UtcNow - update.Date));
		
			// This fills {0} with the owner's name, so "{0} commented on a song." becomes the name
			// followed by the rest of the sentence, and the name is linkified to the owner.
			if (update_text != null && people == null) {
				var format = Catalog.Format (update_text, update.Owner.Name);
				view.AppendStringToUpdateAndLinkifyUser (format, update.Owner);
			}
			
			if (playlist_owner != null) {
				view.AppendPossessiveUserToUpdate (playlist_owner, possessive_text);
			}

			// Kind-specific content is chosen by view class. GetViewType derived that class from
			// the same update type, so each cast below matches the update kind that selected the
			// view.
			if (view is ReviewUpdateItemView) {
				ReviewedItemUpdate review_update = update as ReviewedItemUpdate;
				ReviewUpdateItemView review_view = view as ReviewUpdateItemView;
				review_view.SetReview (review_update.Comment);
				review_view.AddSource (review_update.Item);
			
			} else if (view is AddToCollectionUpdateItemView) {
				AddTrackToCollectionUpdate collection_update = update as AddTrackToCollectionUpdate;
				AddToCollectionUpdateItemView collection_view = view as AddToCollectionUpdateItemView;
				foreach (Source album in collection_update.Albums) {
					collection_view.AddSource (album);
				}
				if (SourcesBeganScrolling != null) {
					collection_view.SourcesBeganScrolling += SourcesBeganScrolling;
				}
				if (SourcesEndedScrolling != null) {
					collection_view.SourcesEndedScrolling += SourcesEndedScrolling;
				}
				
			} else if (view is AddToPlaylistUpdateItemView) {
				AddToPlaylistUpdateItemView playlist_view = view as AddToPlaylistUpdateItemView;
				playlist_view.AddSource ((update as AddTrackToPlaylistUpdate).Playlist);
				
			} else if (view is FollowedUserUpdateItemView) {
				var follow_view = view as FollowedUserUpdateItemView;
				follow_view.BuildUpdateText (update_text, update.Owner, people);
				
			}
		}
		
		Type GetViewType (int position)
		{
			return GetViewType (GetUpdateViewType (position));
		}
		
		/// <summary>
		/// UserJoined and None share the base view class but keep different view type ids, so their
		/// rows recycle in separate pools.
		/// </summary>
		Type GetViewType (UpdateViewTypes update_view_type)
		{
			switch (update_view_type) {
			case UpdateViewTypes.AddToCollection:
				return typeof (AddToCollectionUpdateItemView);
				
			case UpdateViewTypes.AddToPlaylist:
				return typeof (AddToPlaylistUpdateItemView);
				
			case UpdateViewTypes.ReviewedItem:
				return typeof (ReviewUpdateItemView);
				
			case UpdateViewTypes.FollowedUser:
				return typeof (FollowedUserUpdateItemView);
				
			case UpdateViewTypes.None:
			case UpdateViewTypes.UserJoined:
			default:
				return typeof (UpdateItemViewBase);
			}
		}
		
		UpdateViewTypes GetUpdateViewType (int position)
		{
			// Unlike the indexer, this reads the list directly, so position must be below Count.
			var update = updates[position];
			return (update == null) ? UpdateViewTypes.None : GetUpdateViewType (update.Type);
		}
		
		/// <summary>
		/// Maps the data-layer update type to a row kind. For example, AddTrackToMobile and
		/// AddTrackToLibrary both become AddToCollection, and any type not listed becomes None.
		/// </summary>
		UpdateViewTypes GetUpdateViewType (UpdateType update_type)
		{
			switch (update_type) {
			case UpdateType.AddTrackToLibrary:
			case UpdateType.AddTrackToLibraryFromMatchCollection:
			case UpdateType.AddTrackToMobile:
				return UpdateViewTypes.AddToCollection;
						
			case UpdateType.AddTrackToPlaylist:
				return UpdateViewTypes.AddToPlaylist;
				
			case UpdateType.CommentAddedToArtist:
			case UpdateType.CommentAddedToPlaylist:
			case UpdateType.CommentAddedToAlbum:
			case UpdateType.CommentAddedToTrack:
				return UpdateViewTypes.ReviewedItem;
			
			case UpdateType.UserFollowed:
				return UpdateViewTypes.FollowedUser;
				
			case UpdateType.UserJoined:
			case UpdateType.UserSubscribed:
				return UpdateViewTypes.UserJoined;
				
			default:
				return UpdateViewTypes.None;
			}
		}
	}
}
