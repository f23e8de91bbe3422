/*
 * Parses a page of spotlight stories from JSON: the paging cursor and one story per element of the
 * "items" array, built by SpotlightStory.Create.
 */
using System.Collections.Generic;

using Hyena.Json;

namespace Syroza.Selbevio.Data {
    public class SpotlightStories {
        public string Cursor;
        public List<SpotlightStory> Stories { get; private set; }
        
        /// <summary>
        /// A null json returns at once, leaving both Cursor and Stories null rather than an empty
        /// list.
        /// </summary>
        public SpotlightStories(JsonObject json)
        {
            if (json == null) {
                return;
            }

            Cursor = json.GetValueOrDefault<string>("cursor");
            Stories = new List<SpotlightStory> ();
            // The object is cast to a dictionary to test for the key; without "items" Stories
            // stays an empty list.
            if (((Dictionary<string,object>)json).ContainsKey("items")) {
                foreach (JsonObject obj in ((Dictionary<string,object>)json) ["items"] as JsonArray) {
                    Stories.Add (SpotlightStory.Create (obj));
                }
            }
        }
    }
}
