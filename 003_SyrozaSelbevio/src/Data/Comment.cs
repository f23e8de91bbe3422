/*
 * Models a comment as an observable ObjectModel filled from JSON, plus per-target subclasses that
 * only forward their constructors. CopyData maps JSON keys onto properties and loads the nested
 * commenter, commented item and liking users through ModelFactory. It also takes the reply and
 * like counts from nested totals. Each property setter raises NotifyPropertyChanged only when the
 * new value differs from the stored one. The static ObjectModelProperties table extends the base
 * table with typed getter and setter delegates and a field name for each comment property.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Syroza.Data;
using Hyena.Json;
using Hyena;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.Data
{
	public class Comment : ObjectModel
	{
		const string TAG = "Comment";

		int reply_count;
		int like_count;
		string comment_message;
		DateTime date_last_edited;
		bool can_delete;
		User commenter;
		ObjectModel commented_item;
		DateTime date_posted;
		bool can_edit;
		bool liked;
		/// <summary>
		/// Filled from likes.items independently of LikeCount, which comes from likes.total, so the
		/// array length and the count need not agree.
		/// </summary>
		User [] likes;
		bool is_reply;
		
		/// <summary>
		/// Both constructors defer entirely to ObjectModel, so until CopyData or a setter runs,
		/// counts start at 0, flags at false and references at null.
		/// </summary>
		public Comment (ObjectKey key) : base (key)
		{
		}

		public Comment (JsonObject data) : base (data)
		{
		}

		/// <summary>
		/// False when CommentedItem is null or any model other than Track, because the is test
		/// fails on null.
		/// </summary>
		public bool IsTrackReview {
			get { return CommentedItem is Track; }
		}
		
		/// <summary>
		/// Has no SelbevioField attribute and no entry in ObjectModelProperties; CopyData sets it
		/// from replyCount or, failing that, from comments.total.
		/// </summary>
		public int ReplyCount {
			get { return reply_count; }
			set {
				if (reply_count != value) {
					reply_count = value;
					NotifyPropertyChanged ("ReplyCount");
				}
			}
		}

		/// <summary>
		/// Like ReplyCount, this is outside the reflection table and is set only from likes.total
		/// in CopyData or by direct assignment.
		/// </summary>
		public int LikeCount {
			get { return like_count; }
			set {
				if (like_count != value) {
					like_count = value;
					NotifyPropertyChanged ("LikeCount");
				}
			}
		}
		
		/// <summary>
		/// Calls base.CopyData first so the base fields are filled before the comment fields. Each
		/// scalar passes its current value as the fallback for a missing key.
		/// </summary>
		protected override void CopyData (JsonObject data)
		{
			base.CopyData (data);

			// The message is read from the JSON key "comment", while the attribute and reflection
			// entry for CommentMessage name "commentMessage".
			CommentMessage   = data.GetValueOrFallback (CommentMessage, "comment");
			DateLastEdited   = data.GetValueOrFallback (DateLastEdited, "dateLastEdited");
			CanDelete        = data.GetValueOrFallback (CanDelete, "canDelete");
			DatePosted       = data.GetValueOrFallback (DatePosted, "datePosted");
			CanEdit          = data.GetValueOrFallback (CanEdit, "canEdit");
			Liked            = data.GetValueOrFallback (Liked, "liked");
			IsReply          = data.GetValueOrFallback (IsReply, "isReply");
			ReplyCount       = data.GetValueOrFallback (ReplyCount, "replyCount");

			object obj;
			
			// Commenter and CommentedItem are replaced only when the key holds a JSON object; a
			// null or non-object value keeps the previous model.
			if (data.TryGetValue ("commenter", out obj)) {
				var commenter_data = obj as JsonObject;
				if (commenter_data != null) {
					Commenter = ModelFactory.Load<User> (commenter_data);
				}
			}

			if (data.TryGetValue ("commentedItem", out obj)) {
				var item_data = obj as JsonObject;
				if (item_data != null) {
					// Loaded as the base ObjectModel type, so the concrete type comes from
					// ModelFactory, and IsTrackReview is true only if it yields a Track.
					CommentedItem = ModelFactory.Load<ObjectModel> (item_data);
				}
			}

			// comments.total is used only when the top-level replyCount key is absent. For
			// example, {comments:{total:3}} gives 3, while {replyCount:5, comments:{total:3}}
			// keeps 5.
			if (!data.Keys.Contains ("replyCount") && data.TryGetValue ("comments", out obj)) {
				var comments_data = obj as JsonObject;
				if (comments_data != null) {
					int r = 0;
					if (comments_data.TryGetValue ("total", out r)) {
						ReplyCount = r;
					}
				}
			}

			// Each part of likes is applied only when present: total updates LikeCount, and items
			// rebuilds Likes as a new array.
			if (data.TryGetValue ("likes", out obj)) {
				var likes_data = obj as JsonObject;
				if (likes_data != null) {
					int l = 0;
					if (likes_data.TryGetValue ("total", out l)) {
						LikeCount = l;
					}

					if (likes_data.TryGetValue ("items", out obj)) {
						var likes_array = obj as JsonArray;
						if (likes_array != null) {
							// Each element is cast directly to JsonObject, so a non-object entry
							// throws InvalidCastException out of CopyData and Likes keeps its old
							// value.
							Likes = likes_array.Select (user => ModelFactory.Load<User> ((JsonObject) user)).ToArray ();
						}
					}
				}
			}
		}
		
		#region General Comment Properties

		[SelbevioField ("commentMessage")]		
		public virtual string CommentMessage {
			get { return comment_message; }
			set {
				if (value != comment_message) {
					comment_message = value;
					NotifyPropertyChanged ("CommentMessage");
				}
			}
		}
		
		[SelbevioField ("dateLastEdited")]		
		public virtual DateTime DateLastEdited {
			get { return date_last_edited; }
			set {
				if (value != date_last_edited) {
					date_last_edited = value;
					NotifyPropertyChanged ("DateLastEdited");
				}
			}
		}

		[SelbevioField ("canDelete")]		
		public virtual bool CanDelete {
			get { return can_delete; }
			set {
				if (value != can_delete) {
					can_delete = value;
					NotifyPropertyChanged ("CanDelete");
				}
			}
		}

		[SelbevioField ("commenter")]		
		public virtual User Commenter {
			get { return commenter; }
			set {
				if (value != commenter) {
					commenter = value;
					NotifyPropertyChanged ("Commenter");
				}
			}
		}		

		[SelbevioField ("commentedItem")]
		public virtual ObjectModel CommentedItem {
			get { return commented_item; }
			set {
				if (value != commented_item) {
					commented_item = value;
					NotifyPropertyChanged ("CommentedItem");
				}
			}
		}	

		[SelbevioField ("datePosted")]		
		public virtual DateTime DatePosted {
			get { return date_posted; }
			set {
				if (value != date_posted) {
					date_posted = value;
					NotifyPropertyChanged ("DatePosted");
				}
			}
		}	

		[SelbevioField ("canEdit")]		
		public virtual bool CanEdit {
			get { return can_edit; }
			set {
				if (value != can_edit) {
					can_edit = value;
					NotifyPropertyChanged ("CanEdit");
				}
			}
		}	

		[SelbevioField ("liked")]		
		public virtual bool Liked {
			get { return liked; }
			set {
				if (value != liked) {
					liked = value;
					NotifyPropertyChanged ("Liked");
				}
			}
		}	
		
		[SelbevioField ("likes")]		
		public virtual User [] Likes {
			get { return likes; }
			set {
				if (value != likes) {
					likes = value;
					NotifyPropertyChanged ("Likes");
				}
			}
		}	
		
		[SelbevioField ("isReply")]		
		public virtual bool IsReply {
			get { return is_reply; }
			set {
				if (value != is_reply) {
					is_reply = value;
					NotifyPropertyChanged ("IsReply");
				}
			}
		}
		
		#endregion	
		
		/// <summary>
		/// The new modifier hides the base static cache, so Comment keeps its own table, separate
		/// from ObjectModel's.
		/// </summary>
		static new Dictionary<string, ObjectModelReflectionProperty> object_model_properties;
		
		public new static Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties {
			get {
				if (object_model_properties == null) {
					// Built on first access by copying the base table and then adding the comment
					// entries. A name already in the base table would make the initializer's Add
					// throw ArgumentException. The setter delegates cast their value and throw on
					// a value of another type.
					object_model_properties = new Dictionary<string, ObjectModelReflectionProperty> (ObjectModel.ObjectModelProperties) {
						{ "CommentMessage", new ObjectModelReflectionProperty ("CommentMessage", typeof (Comment),
							typeof (string), 
							(o, v) => ((Comment)o).CommentMessage = (string) v, 
							o => ((Comment)o).CommentMessage,
							"commentMessage") },
						{ "DateLastEdited", new ObjectModelReflectionProperty ("DateLastEdited", typeof (Comment), 
							typeof (DateTime), 
							(o, v) => ((Comment)o).DateLastEdited = (DateTime) v, 
							o => ((Comment)o).DateLastEdited, 
							"dateLastEdited") },
						{ "CanDelete", new ObjectModelReflectionProperty ("CanDelete", typeof (Comment), 
							typeof (bool), 
							(o, v) => ((Comment)o).CanDelete = (bool) v, 
							o => ((Comment)o).CanDelete, 
							"canDelete") },
						{ "Commenter", new ObjectModelReflectionProperty ("Commenter", typeof (Comment), 
							typeof (User), 
							(o, v) => ((Comment)o).Commenter = (User) v, 
							o => ((Comment)o).Commenter, 
							"commenter") },
						{ "CommentedItem", new ObjectModelReflectionProperty ("CommentedItem", typeof (Comment), 
							typeof (ObjectModel), 
							(o, v) => ((Comment)o).CommentedItem = (ObjectModel) v, 
							o => ((Comment)o).CommentedItem, 
							"commentedItem") },
						{ "DatePosted", new ObjectModelReflectionProperty ("DatePosted", typeof (Comment), 
							typeof (DateTime), 
							(o, v) => ((Comment)o).DatePosted = (DateTime) v, 
							o => ((Comment)o).DatePosted, 
							"datePosted") },
						{ "CanEdit", new ObjectModelReflectionProperty ("CanEdit", typeof (Comment), 
							typeof (bool), 
							(o, v) => ((Comment)o).CanEdit = (bool) v, 
							o => ((Comment)o).CanEdit, 
							"canEdit") },
						{ "Liked", new ObjectModelReflectionProperty ("Liked", typeof (Comment), 
							typeof (bool), 
							(o, v) => ((Comment)o).Liked = (bool) v, 
							o => ((Comment)o).Liked, 
							"liked") },
						{ "Likes", new ObjectModelReflectionProperty ("Likes", typeof (Comment), 
							typeof (User[]), 
							(o, v) => ((Comment)o).Likes = (User[]) v, 
							o => ((Comment)o).Likes, 
							"likes") },
						{ "IsReply", new ObjectModelReflectionProperty ("IsReply", typeof (Comment), 
							typeof (bool), 
							(o, v) => ((Comment)o).IsReply = (bool) v, 
							o => ((Comment)o).IsReply, 
							"isReply") },
					};
				}
				// Later calls return the same cached dictionary instance, so changes made to it
				// are seen by every caller.
				return object_model_properties;
			}
		}
	}

    /// <summary>
    /// This class and the ones below add no members; they differ from Comment only in their runtime
    /// type.
    /// </summary>
    public class AlbumComment : Comment
    {
        public AlbumComment(ObjectKey key) : base (key)
        {
        }

        public AlbumComment(JsonObject data) : base (data)
        {
        }
    }

    public class CollectionSetComment : Comment
    {
        public CollectionSetComment(ObjectKey key) : base (key)
        {
        }

        public CollectionSetComment(JsonObject data) : base (data)
        {
        }
    }
    
    public class LabelComment : Comment
    {
        public LabelComment(ObjectKey key) : base (key)
        {
        }

        public LabelComment(JsonObject data) : base (data)
        {
        }
    }

    public class PlaylistComment : Comment
    {
        public PlaylistComment(ObjectKey key) : base (key)
        {
        }

        public PlaylistComment(JsonObject data) : base (data)
        {
        }
    }

    public class ArtistComment : Comment
    {
        public ArtistComment(ObjectKey key) : base (key)
        {
        }

        public ArtistComment(JsonObject data) : base (data)
        {
        }
    }
    
    public class TrackComment : Comment
    {
        public TrackComment(ObjectKey key) : base (key)
        {
        }

        public TrackComment(JsonObject data) : base (data)
        {
        }
    }
}
