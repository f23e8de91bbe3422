using System;

using Hyena.Json;
using Hyena;

using Syroza.Selbevio.Data.Models;


namespace Syroza.Selbevio.Data.Updates
{
    // ReviewedItemUpdate is the update received when a user reviews something
    // anything in selbevio can be reviewed: album, track, playlist (group), follows...
    
    // Carefull... this file is hard to follow... go slowly.
    /// <summary>
    /// An update about an item that the user just reviewed (album, track, playlist, artist, follow)
    /// </summary>
    public class ReviewedItemUpdate : Update
    {
		private const string TAG = "ReviewedItemUpdate";
		
        // json parse review
        // json parse new source
        public ReviewedItemUpdate(JsonObject data)
            : base (data)
        {
            object commentObject;
        
            if (data.TryGetValue ("comment", out commentObject)) {
				// A "comment" that is not a JSON object is ignored, and Item and Comment stay
				// unset.
				var comment = commentObject as JsonObject;
				if (comment != null) {
					object commentedItem;
					if (comment.TryGetValue ("commentedItem", out commentedItem)) {
						try {
							// A bad commentedItem is only logged, so the update still builds with
							// just its comment text.
							Item = ModelFactory.Load<Source>((JsonObject)commentedItem);
						} catch (System.Exception e) {
							Log.Error (TAG, "Cannot load commentedItem as source: {0}: {1}", e.Message,
					            commentedItem);
						}
					}

                	// With no "comment" text the fallback is the current value, null in a new
                	// object, so Comment stays null when the text is absent.
                	var commentText = comment.GetValueOrFallback<string>(Comment, "comment");
                	Comment = commentText != null ? commentText.Trim () : null;
				}
            }
        }

        private Source item;
        /// <summary>
        /// The item this update refers to (album, track, artist, playlist)
        /// </summary>
        public Source Item
        {
            get { return item; }
            set
            {
                if (item != value) {
                    item = value;
                    NotifyPropertyChanged ("Item");
                }
            }
        }

        private string comment;
        /// <summary>
        /// Gets the comment associated with the Item
        /// </summary>
        public string Comment
        {
            get { return comment; }
            set
            {
                if (comment != value) {
                    comment = value;
                    NotifyPropertyChanged ("Comment");
                }
            }
        }
    }
}
